using Bang.Components;


namespace Road.Components.Effects;

/// <summary>
/// This not only controls that only this object flickers from time to time, but also
/// any children. Currently, the system is only dealing with the sprite renderer
/// component of the Entity.
/// </summary>
public readonly struct FlickerComponent(float minTime, float maxTime, float maxAlpha, float flickerDuration) : IComponent
{
    /// <summary>
    /// MinTime and MaxTime bound the time between flickers; keep MinTime no greater than MaxTime.
    /// </summary>
    public readonly float MinTime = minTime;
    public readonly float MaxTime = maxTime;
    public readonly float MaxAlpha = maxAlpha;
    public readonly float FlickerDuration = flickerDuration;
}
