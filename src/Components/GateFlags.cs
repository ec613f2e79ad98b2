namespace Road.Components;

/// <summary>
/// All is 0, so HasFlag(All) is always true; test for PlayerOnly instead.
/// </summary>
[Flags]
public enum GateFlags
{
    /// <summary>
    /// All entities will just be stopped by this.
    /// </summary>
    All = 0,

    /// <summary>
    /// Player goes through, all other entities will be stopped.
    /// </summary>
    PlayerOnly = 1 << 0,

    /// <summary>
    /// Skip the collision check with the gate if my collider is of IsTrigger type.
    /// </summary>
    SkipNormalTriggerForActors = 1 << 1,
}
