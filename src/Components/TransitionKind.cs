namespace Road.Components;

/// <summary>
/// None (0) is the normal fade-out then fade-in transition.
/// </summary>
[Flags]
public enum TransitionKind
{
    /// <summary>
    /// This is a normal transition. It'll fade out when the player enters and then fade in on the
    /// target area.
    /// </summary>
    None = 0,

    /// <summary>
    /// Do not fade in when this is execute for the new map. This will not make the AgentSprite visible.
    /// </summary>
    NoFadeIn = 1 << 0,
}
