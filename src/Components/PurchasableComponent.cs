using System.Collections.Immutable;
using Bang;
using Bang.Components;
using Murder.Attributes;
using Road.Assets;
using Road.Core.Inventory;

namespace Road.Components;

/// <summary>
/// A shop stand's exclusive stock: items sold to the player one at a time, first to last, each for
/// <see cref="SellToPlayerCost"/> gold.
/// </summary>
public class PurchasableComponent : IComponent
{
    public readonly int SellToPlayerCost = 0;

    [GameAssetId(typeof(ItemAsset))]
    public readonly ImmutableArray<Guid> ExclusiveItems = [];

    /// <summary>
    /// How many of <see cref="ExclusiveItems"/> were taken off the stand.
    /// </summary>
    [Serialize]
    private int _popped = 0;

    /// <summary>
    /// Takes the next exclusive item off the stand; null once the stock is gone.
    /// </summary>
    public RuntimeItem? PopExclusiveItem() =>
        _popped < ExclusiveItems.Length ? new RuntimeItem(ExclusiveItems[_popped++], 1) : null;

    /// <summary>
    /// The asset of an item taken off the stand, counting back from the last one taken (0).
    /// </summary>
    public Guid TakenItem(int fromLast) => ExclusiveItems[_popped - 1 - fromLast];
}
