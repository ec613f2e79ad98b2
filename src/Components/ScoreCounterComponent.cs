using Bang.Components;

namespace Road.Components;

/// <summary>
/// Points shown by a score feedback entity.
/// </summary>
public readonly struct ScoreCounterComponent : IComponent
{
    public readonly int Points;

    public ScoreCounterComponent(int points) => Points = points;
}
