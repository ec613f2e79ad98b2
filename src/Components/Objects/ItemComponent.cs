using Bang.Components;
using Murder.Utilities.Attributes;

namespace Road.Components.Objects;

/// <summary>
/// Declares the "drop" and "bounce" messages this component can receive.
/// </summary>
[EventMessages("drop", "bounce")]
public readonly struct ItemComponent : IComponent
{
    /// <summary>
    /// How far it can be picked up.
    /// </summary>
    public readonly float PickUpRange = 8;

    /// <summary>
    /// What does radius multiply to. 
    /// <seealso cref="Road.Systems.Physics.ItemMagnetizeSystem"/>.
    /// </summary>
    public readonly float RadiusMultiplier = 1;

    /// <summary>
    /// Should we try to pick up the item if a collision is detected?
    /// </summary>
    public bool AutoPickup { get; init; } = true;

    /// <summary>
    /// Can it be magnetized towards the player?
    /// </summary>
    public bool Magnectic { get; init; } = true;

    /// <summary>
    /// Parameterless constructor keeps the field defaults: range 8, multiplier 1, auto pickup and
    /// magnet on.
    /// </summary>
    public ItemComponent()
    {
    }

    public ItemComponent(float pickUpRange, float radiusMultiplier)
    {
        PickUpRange = pickUpRange;
        RadiusMultiplier = radiusMultiplier;
    }

    /// <summary>
    /// Sets only the multiplier; PickUpRange keeps its default of 8.
    /// </summary>
    public ItemComponent(float radiusMultiplier)
    {
        RadiusMultiplier = radiusMultiplier;
    }
}
