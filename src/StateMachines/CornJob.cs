/*
 * Configures a GenericShop through three overridden properties, each returning a serialized field
 * set in the editor: the full-body portrait sprite id, the chest asset reference and the localized
 * title.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Road.Components;
using Road.Core;
using Road.Messages; 
using Road.Services;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Murder.Core.Sounds;

using Road.Assets.Inventory;
using Bang.Contexts;
using Murder;
using Road.Core.Inventory;

namespace Road.StateMachines;
public class CornJob : GenericShop
{
    /// <summary>
    /// Stays Guid.Empty unless a sprite asset is chosen in the editor.
    /// </summary>
    [GameAssetId<SpriteAsset>]
    [Bang.Serialize]
    private readonly Guid _fullBodyPortrait = Guid.Empty;   
    protected override System.Guid FullPortrait => _fullBodyPortrait;
    
    [Bang.Serialize] readonly AssetRef<ChestAsset> _items;
    protected override AssetRef<ChestAsset> Chest => _items;

    [Bang.Serialize]
    private readonly LocalizedString _localizedTitle = new();
    protected override LocalizedString Title => _localizedTitle;
}
