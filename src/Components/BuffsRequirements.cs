/*
 * Plain data rather than a component, naming buffs by asset id: one optional buff that is required
 * and an optional list of buffs that are forbidden.
 */
using System;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Murder;
using Murder.Core;
using Murder.Core.Dialogs;
using Murder.Services;
using System.Collections.Immutable;
using Murder.Diagnostics;
using Murder.Assets;
using Murder.Core.Geometry;
using Bang.Interactions;
using Road.Assets;
using Road.Interactions;
using Murder.Components;
using Road.Core;
using Murder.Attributes;

namespace Road.Components;

public readonly struct BuffsRequirements
{
    [GameAssetId<BuffAsset>]
    public readonly Guid? Requires = null;

    [GameAssetId<BuffAsset>]
    public readonly ImmutableArray<Guid>? ForbidsBuffs = null;

    public BuffsRequirements()
    {
    }
}
