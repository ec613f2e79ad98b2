/*
 * Supplies a GenericShop with its serialized settings: each of the three overridden properties
 * returns one editor-set field, namely the full-body portrait sprite id, the chest asset reference
 * and the localized title.
 */
using Bang.Contexts;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Road.Assets.Inventory;
using Road.Components;
using Road.Core;
using Road.Core.Inventory;
using Road.Messages;
using Road.Services;
using System;

namespace Road.StateMachines;

public class BaristaJob : GenericShop
{
    /// <summary>
    /// Stays Guid.Empty until a sprite is picked in the editor; the attribute limits the choice to
    /// sprite assets.
    /// </summary>
    [GameAssetId<SpriteAsset>]
    [Bang.Serialize]
    private readonly Guid _fullBodyPortrait = Guid.Empty;   
    protected override System.Guid FullPortrait => _fullBodyPortrait;

    [Bang.Serialize] readonly AssetRef<ChestAsset> _mugsItems;
    protected override AssetRef<ChestAsset> Chest => _mugsItems;

    [Bang.Serialize]
    private readonly LocalizedString _localizedTitle = new();
    protected override LocalizedString Title => _localizedTitle;

}
