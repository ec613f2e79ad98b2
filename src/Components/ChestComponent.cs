using Bang.Components;
using Murder.Assets;
using Murder.Attributes;
using Road.Assets.Inventory;

namespace Road.Components;

/// <summary>
/// A null ChestGuid means no chest asset is linked.
/// </summary>
public readonly struct ChestComponent : IComponent
{
    [GameAssetId<ChestAsset>]
    public readonly Guid? ChestGuid = null;

    /// <summary>
    /// Use this parameter to override the chest capacity defined on its asset.
    /// </summary>
    public readonly int? OverrideCapacity { get; init; } = null;
    public ChestComponent()
    {

    }
}
