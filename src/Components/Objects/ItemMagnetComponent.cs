using Bang.Components;

namespace Road.Components.Objects;

/// <summary>
/// An item that can magnetize other items, similar to the magic from Player.
/// </summary>
public readonly struct ItemMagnetComponent : IComponent
{
    /// <summary>
    /// How far it magnetizes the items.
    /// </summary>
    public readonly float Range;

    /// <summary>
    /// Magnetizing strength.
    /// </summary>
    public readonly float Strength;

    /// <summary>
    /// Range and strength have no defaults; a default-constructed struct has both at 0.
    /// </summary>
    public ItemMagnetComponent(float range, float strength)
    {
        Range = range;
        Strength = strength;
    }
}
