using Bang.Components;
using Murder.Utilities;

namespace Road.Components;

/// <summary>
/// Orbits the player by default at radius 24 and speed 2.
/// </summary>
public readonly struct IsOrbingAroundComponent : IComponent
{
    public readonly TargetEntity Target = TargetEntity.Player;
    public readonly float Radius = 24;
    public readonly float Speed = 2;

    public IsOrbingAroundComponent()
    {
    }
}
