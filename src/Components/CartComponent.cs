using Bang.Components;
using Road.Core.Inventory;
using System.Collections.Immutable;

namespace Road.Components;

/// <summary>
/// Any entity with this component acts as a "cart": Whatever happens to it will also happen to its items. Used for bags and chests.
/// </summary>
[Unique]
public readonly struct CartComponent : IComponent
{
    /// <summary>
    /// Starts empty rather than default, so Items is never an uninitialized array.
    /// </summary>
    public readonly ImmutableArray<ItemStack> Items { get; init; } = ImmutableArray<ItemStack>.Empty;
    public CartComponent()
    {

    }
    /// <summary>
    /// Items are stored as given; the caller owns their order and contents.
    /// </summary>
    public CartComponent(ImmutableArray<ItemStack> items) => Items = items;
}
