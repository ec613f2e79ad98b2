using Bang.Components;

namespace Road.Components.Agents;

/// <summary>
/// An area that multiplies the speed of the player inside it.
/// </summary>
public readonly struct PlayerSlowdownAreaComponent : IComponent
{
    public readonly float Multiplier = 1;

    public PlayerSlowdownAreaComponent() { }

    public PlayerSlowdownAreaComponent(float multiplier)
    {
        Multiplier = multiplier;
    }
}
