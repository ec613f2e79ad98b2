namespace Road.Components;

/// <summary>
/// Default is 0, so enemies are not reset each day unless set.
/// </summary>
public enum RespawnerSettings
{
    Default,

    /// <summary>
    /// Will add destroy in day at a fixed time so that the spawner can respawn the body.
    /// </summary>
    ResetLiveEnemiesOnNextDay
}
