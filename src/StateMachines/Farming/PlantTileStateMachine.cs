/*
 * Drives a planting tile. Idle resets _exit, waits for an InteractMessage and then transitions to
 * Show. Draw renders a masked horizontal strip of seed-recipe icons above _position, shows the
 * selected recipe's name in a rounded label, and scrolls the strip toward the selection using
 * eases timed by _open and _close. RefreshSeeds builds _recipes from the save, optionally filtered
 * by OnlyAllowPlanting, and rebuilds _menu from the same sequence, so menu selection indexes line
 * up with _recipes. The static AddCropAsChild creates a crop under a tile, moves the crop's event
 * listeners onto the tile and gives the crop its planted sprite.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Murder.Attributes;
using Murder.Components;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Services;
using Murder.Core.Input;
using Murder.Messages;
using Murder.Utilities;
using Murder;
using Road.Assets;
using Road.Assets.Inventory;
using Road.Components;
using Road.Core;
using Road.Messages;
using Road.Services;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Numerics;
using System.Runtime.InteropServices;
using Bang.StateMachines;
using Murder.Core.Sounds;
using Murder.Assets;
    
namespace Road.StateMachines.Farming;

public partial class PlantTileStateMachine : StateMachine
{
    /// <summary>
    /// Selection indexes into _recipes, because RefreshSeeds builds both from one list.
    /// </summary>
    private MenuInfo _menu = new();

    [Tooltip("Prefab used when processing the work")]
    public AssetRef<PrefabAsset> ProcessingPrefab;

    [Tooltip("Current prefab, will be replaced once the processing is done")]
    public AssetRef<PrefabAsset> IdlePrefab;

    /// <summary>
    /// Unscaled-time stamps for the open and close eases. _close starts at float.MaxValue so that
    /// closing has not begun.
    /// </summary>
    float _open;
    float _close = float.MaxValue;

    /// <summary>
    /// Created lazily on the first Draw. A null value marks that first frame.
    /// </summary>
    private Mask2D? _itemsGridMask;

    /// <summary>
    /// Current scroll offset of the icon strip, smoothed toward the selection each frame.
    /// </summary>
    Vector2 _itemGridPosition = new(0, 0);
    Vector2 _position = Vector2.Zero;

    protected override bool PersistStateOnSave => false;

    bool _exit = false;

    private ImmutableArray<RecipeInfo> _recipes = [];

    public PlantTileStateMachine()
    {
        State(Idle);
    }

    public IEnumerator<Wait> Idle()
    {
        _exit = false;
        yield return Wait.ForMessage<InteractMessage>();
        yield return GoTo(Show);
    }

    void Draw(RenderContext render)
    {
        // Opening eases over 0.15 s and closing over 0.10 s. Opening lifts the panel by up to 16
        // px, and closing pushes it down by up to 10 px.
        var openTime = Calculator.ClampTime(_open, Game.NowUnscaled, 0.15f);
        float open = Ease.CubeOut(openTime);

        var closeTime = Calculator.ClampTime(_close, Game.NowUnscaled, 0.10f);
        float close = Ease.CubeIn(closeTime);

        float delta = 0;
        // The closing offset applies only within one second of _close.
        if (Game.NowUnscaled - _close < 1)
        {
            // Play the delta of the closing only for ~1 second
            delta = close * 10;
        }

        var skin = LibraryServices.GetUiSkin();

        // Draw options

        var radius = new Point(25 * 5, 100);

        var isFirstFrame = false;

        if (_itemsGridMask is null)
        {
            // 125 − 44 gives a mask 81 px wide and 80 px tall.
            _itemsGridMask = new Mask2D(radius.X - 44, 80);
            isFirstFrame = true;
        }

        // Vertical offset is −65 − 16·open + delta. Fully open and not closing, that is −81.
        Vector2 myPosition = _position + new Point(0, -65 - 16 * open + delta);

        var batch = render.GameUiBatch;

        var rectangle = new Murder.Core.Geometry.Rectangle(myPosition.X - radius.X / 2f, myPosition.Y - radius.Y / 2f, radius.X, radius.Y);

        // Top white line (hide the outside border)
        var fontHeight = RoadFontServices.GetFontHeight(RoadFonts.PixelFont);
        int whiteLine = fontHeight > 8 ? 1 : 0;
        rectangle.Y += Calculator.RoundToInt(whiteLine);

        int optionSize = 0;

        int diff = 25;
        float middle = diff / 2f;
        var batchToBeUsed = _itemsGridMask.Begin();
        // Each icon is 25 px with a 2 px gap, so recipe i sits at x = 27·i in mask space.
        for (int i = 0; i < _recipes.Length; ++i)
        {
            bool isSelected = _menu.Selection == i;

            RecipeInfo item = _recipes[i];
            CraftingRecipeAsset ingredientAsset = item.Asset();
            float moveTime = 0;
            float moveOffset = 0;

            if (isSelected)
            {
                // The selected icon bounces. A BackOut ease over 0.5 s since the last move or
                // press, times 2 minus 2, settles at 0.
                moveTime = float.Max(_menu.LastMoved, _menu.LastPressed);
                moveOffset = Ease.BackOut(Calculator.ClampTime(Game.NowUnscaled - moveTime, 0.5f)) * 2 - 2;

                // Draw the name of the item
                var title = (string)ingredientAsset.LocalizedRecipeName;
                // The name is centered over the icon, with the text and label offsets adjusted for
                // fonts taller than 8 px.
                float nameHeight = middle + 16;
                var size = batchToBeUsed.DrawText(11, title, new Vector2(optionSize + middle, nameHeight - (fontHeight > 8 ? 8 : 5)), _itemsGridMask.Size.X - 20, new DrawInfo(0.8f)
                {
                    Origin = new(0.5f, 0),
                    Color = Palette.Colors[4],
                    Outline = Palette.Colors[1],
                });

                // The label spans half the measured text width plus 6 px on each side of center.
                float width = size.X / 2f + 6;

                batchToBeUsed.Draw9Slice(skin.RectRoundedSmall, new Murder.Core.Geometry.Rectangle(optionSize + middle - width - 1, nameHeight - (fontHeight > 8 ? 9 : 7), width * 2, size.Y + 3), new DrawInfo(0.83f)
                {
                    Outline = Palette.Colors[1],
                    OutlineStyle = OutlineStyle.NineSlice,
                });
            }

            // Draw the recipe's icon
            var itemIconRect = new IntRectangle(optionSize + moveOffset, 0, diff, diff);
            batchToBeUsed.Draw9Slice(skin.Box.Selectable, itemIconRect, new DrawInfo(0.92f), new AnimationInfo(isSelected ? "on" : "off"));

            var icon = ingredientAsset.GetRecipeIcon();

            batchToBeUsed.DrawPortrait(icon, itemIconRect.TopLeft + new Vector2(diff / 2f, diff / 2f), new(0.91f));

            // The required-item count sits bottom-right and is highlighted when selected.
            var text = $"{item.TotalOfRequiredItems}";
            batchToBeUsed.DrawText(11, text, itemIconRect.BottomRight + new Vector2(-3, -2), new DrawInfo(0.8f)
            {
                Origin = new(1, 1),
                Color = isSelected ? Palette.Colors[4] : Palette.Colors[2],
                Outline = Palette.Colors[1],
                CultureInvariant = true
            });

            optionSize += (diff + 2);
        }

        // Target scroll is 27 − 27·selection. Selection 0 gives 27, and selection 2 gives −27.
        var position = new Point(diff + 2 - _menu.Selection * (diff + 2), 0);

        _itemGridPosition = Calculator.LerpSmooth(_itemGridPosition, position, Game.DeltaTime, 0.12f);

        // On the first frame the offset snaps to the target instead of lerping from zero.
        if (isFirstFrame)
        {
            _itemGridPosition = position;
        }

        // The mask is centered horizontally on myPosition, 18 px below it.
        Point showUpPosition = (myPosition + new Vector2(-_itemsGridMask.Size.X / 2f, 18)).ToPoint();

        // Grid items with mask
        _itemsGridMask.End(batch, showUpPosition, _itemGridPosition, new DrawInfo(0.95f) { Color = Murder.Core.Graphics.Color.White });

        // GRID BACKGROUND
        batch.Draw9Slice(skin.Box.Simple, new IntRectangle(showUpPosition.X, showUpPosition.Y + 4, _itemsGridMask.Size.X, 18), new(0.96f));
    }

    private void RefreshSeeds(RoadSaveData save)
    {
        IEnumerable<RecipeInfo> recipes = ItemServices.GetAvailableSeedRecipes(save);

        if (Entity.TryGetOnlyAllowPlanting() is OnlyAllowPlantingComponent onlyAllowPlanting)
        {
            // Keeps only recipes whose Guid is in the component's Allowed list.
            recipes = recipes.Where(p => onlyAllowPlanting.Allowed.Contains(p.Guid));
        }

        // Wraps the fresh array without copying. Nothing else holds the array.
        _recipes = ImmutableCollectionsMarshal.AsImmutableArray(recipes.ToArray());

        // One option per recipe, in the same order, so selection maps straight onto _recipes.
        _menu = new MenuInfo(_recipes.Select(r => new MenuOption(r.Name) { SoundOnClick = false })) { Sounds = LibraryServices.GetUiSoundDatabase().BaseMenu };
    }

    public static void AddCropAsChild(World world, Entity tile, CropData cropData)
    {
        var cropEntity = FarmServices.CreateCropBase(world);
        // The crop is added as the tile's "Plant" child.
        tile.AddChild(cropEntity.EntityId, "Plant");
        
        // Grow sounds has to load in order, but we're forcing an order. 
        if (cropEntity.TryGetEventListener() is EventListenerComponent cropListeners)
        {
            // Uses the crop's listeners alone unless the tile already has listeners, in which case
            // the crop's events are merged into them.
            var listener = cropListeners;
            if (tile.TryGetEventListener() is EventListenerComponent tileListeners)
            {
                listener = tileListeners.Merge(cropListeners.Events);
            }

            // This is a hack but we don't have a good enough sound system, they're too independent of each other.
            if (cropData.OverrideSounds is CropSounds overrideSound)
            {
                if(overrideSound.OnHarvestPickup is SoundEventId pickupSound)
                {
                    const string pressedReady = "pressed-ready";
                    // An override harvest-pickup sound replaces or adds the "pressed-ready" event.
                    listener = new(listener.Events.SetItem(pressedReady, new SpriteEventInfo(pressedReady, pickupSound)));
                }
            }

            // The tile carries the combined set, and the crop's own listener component is removed
            // afterward.
            tile.SetEventListener(listener);
            cropEntity.RemoveEventListener();
        }

        // Swaps the crop's sprite to cropData's sprite playing "planted".
        cropEntity.SetSprite(cropEntity.GetSprite().WithPortrait(new(cropData.CropSprite, "planted")));
    }
}
