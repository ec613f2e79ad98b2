using System;
using Bang.Components;
using Murder.Attributes;
using Murder.Utilities.Attributes;
using Road.Assets;

namespace Road.Components;

/// <summary>
/// This component is to mark when this entity had been created from a specific buff.
/// </summary>
[DoNotPersistEntityOnSave]
public readonly struct CreatedFromBuffComponent : IComponent
{
    /// <summary>
    /// Guid.Empty means no buff was recorded. The entity carrying this is not saved.
    /// </summary>
    [GameAssetId<BuffAsset>]
    public readonly Guid FromBuff = Guid.Empty;

    public CreatedFromBuffComponent() { }

    public CreatedFromBuffComponent(Guid fromBuff) => FromBuff = fromBuff;
}
