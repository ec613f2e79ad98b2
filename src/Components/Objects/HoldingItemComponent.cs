using Bang.Components;
using Murder.Attributes;
using Murder.Utilities.Attributes;

namespace Road.Components.Objects;

/// <summary>
/// Runtime-only and not saved, so a held item is lost across save and load.
/// </summary>
[DoNotPersistOnSave, RuntimeOnly]
public readonly struct HoldingItemComponent : IComponent
{
    public readonly int Item;

    /// <summary>
    /// This is true after D is pressed once and forces the <see cref="Road.Systems.Objects.RenderHeldItemSystem"/>
    /// to render the item perpendicular to his rotation.
    /// </summary>
    public readonly bool Dropping = false;

    public HoldingItemComponent(int item, bool dropping)
    {
        Item = item;
        Dropping = dropping;
    }

    public HoldingItemComponent(int item) : this(item, false)
    {

    }

    /// <summary>
    /// Returns a copy with the same item and Dropping set; the original value is unchanged.
    /// </summary>
    public HoldingItemComponent Drop() => new(Item, dropping: true);
}
