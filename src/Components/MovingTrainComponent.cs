using Bang.Components;

namespace Road.Components;

/// <summary>
/// A train that moves; <see cref="StopAnimation"/> is played when it stops, if set.
/// </summary>
public readonly struct MovingTrainComponent : IComponent
{
    public readonly string? StopAnimation = null;

    public MovingTrainComponent() { }

    public MovingTrainComponent(string? stopAnimation)
    {
        StopAnimation = stopAnimation;
    }
}
