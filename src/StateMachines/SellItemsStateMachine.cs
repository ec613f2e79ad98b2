/*
 * Runs a two-panel screen inside a coroutine state machine that moves items between the player's
 * inventory and a chest. Open loads both item lists from the save, builds a menu for each list and
 * installs Draw as the entity's custom draw. It then polls input each frame while the world is
 * frozen. A move takes part of a stack, or the last one, out of the list being browsed, merges it
 * into the other list by asset id and changes the save's sell coins by its price. On cancel or
 * interact the coroutine removes the draw and context, then writes the inventory, chest contents
 * and pending sell items back to the save.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Numerics;
using System.Runtime.InteropServices;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Assets;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Murder.Attributes;
using Murder.Assets.Graphics;
using Road;
using Road.Assets;
using Road.Assets.Inventory;
using Road.Components;
using Road.Core;
using Road.Core.Inventory;
using Road.Interactions;
using Road.Messages;
using Road.Services;

using System.Runtime.CompilerServices;

using Murder;
using Murder.Utilities.Attributes;
using Murder.Core.Dialogs;
using Murder.Messages;
using Bang;
using Road.Core.Input;

namespace Road.StateMachines;

/// <summary>
/// Depending on the constructor used, the machine either waits for an interaction or opens at once.
/// </summary>
[EventMessages("open", "close")]
public class SellItemsStateMachine : StateMachine
{
    /// <summary>
    /// Chest asset whose contents are loaded when the screen opens and written back when it closes.
    /// </summary>
    [GameAssetId<ChestAsset>, Serialize]
    readonly Guid _chest = Guid.Empty;

    /// <summary>
    /// Portrait drawn beside the inventory panel; it slides with the open and close offset.
    /// </summary>
    [Serialize]
    readonly Portrait _fionaPortrait = new();
    
    /// <summary>
    /// Sprite drawn above the chest panel; its "item" animation restarts from _sellItemAt after
    /// each move.
    /// </summary>
    [Serialize, GameAssetId<SpriteAsset>]
    readonly Guid _tube = Guid.Empty;
    
    /// <summary>
    /// Title text drawn over the chest panel.
    /// </summary>
    [Serialize]
    readonly LocalizedString _sell = new();

    /// <summary>
    /// Selection and scroll for the inventory grid (_playerMenu) and the chest grid (_sellMenu);
    /// their option counts must track _playerItems and _sellItems, which is why both are resized
    /// after every move.
    /// </summary>
    MenuInfo _playerMenu;
    MenuInfo _sellMenu;

    /// <summary>
    /// Chest size of 25 slots, a 5 by 5 grid, used as the chest menu's visible count and UI
    /// capacity.
    /// </summary>
    readonly int _capacity = 25;
    
    
    /// <summary>
    /// Working copies of the inventory and chest contents. An entry whose quantity drops to zero
    /// stays in the list so indices keep matching the menu options; such entries are filtered out
    /// only when saving.
    /// </summary>
    readonly List<RuntimeItem> _playerItems = new();
    readonly List<RuntimeItem> _sellItems = new();
    
    /// <summary>
    /// Set by CheckPlayerMenuAvailability when no inventory item can be moved; the Submit branch
    /// then rejects presses on the inventory side.
    /// </summary>
    bool _allPlayerItemsDisabled;
    /// <summary>
    /// Game.Now at the last move; Draw uses it as the start of the tube animation, so the animation
    /// replays on each move.
    /// </summary>
    float _sellItemAt = 0;

    /// <summary>
    /// _open is the unscaled time the opening animation counts from. _close stays at float.MaxValue
    /// until the player closes the screen, then holds the unscaled close time that drives the
    /// slide-out in Draw.
    /// </summary>
    float _open;
    float _close = float.MaxValue;

    /// <summary>
    /// Button hints drawn at the bottom of the screen, scaled by the opening ease value.
    /// </summary>
    readonly ImmutableArray<ButtonTutorialInfo> _buttons =
        [
            new (105, "Move Item", InputType.Button),
            new (11, "Move One", InputType.Button),
            new (102, "Select Location", InputType.AxisX),
            new (106, "Close", InputType.Button),
        ];
    
    /// <summary>
    /// A default-constructed machine waits for an InteractMessage before opening.
    /// </summary>
    public SellItemsStateMachine()
    {
        State(WaitUntilInteract);
    }

    /// <summary>
    /// A session that an interaction (<see cref="SellItemsInteraction"/>) started: it opens at once.
    /// </summary>
    public SellItemsStateMachine(Guid chest, Portrait fionaPortrait, Guid tube, LocalizedString sell)
    {
        (_chest, _fionaPortrait, _tube, _sell) = (chest, fionaPortrait, tube, sell);
        // Starting in Open skips WaitUntilInteract, so the screen opens on the first tick.
        State(Open);
    }

    public IEnumerator<Wait> WaitUntilInteract()
    {
        yield return Wait.ForMessage<InteractMessage>();
        
        yield return GoTo(Open);
    }

    public IEnumerator<Wait> Open()
    {
        // The save is fetched once and kept for the whole session; the coin changes and the final
        // write-back all go to this object.
        RoadSaveData save = SaveServices.GetOrCreateSave();

        // Initialize runs before SetCustomDraw because Draw reads both lists and both menus on its
        // first call.
        Initialize();
        
        Entity.SetCustomDraw(Draw);
        // Input is held back until unscaled time passes _open.
        while (Game.NowUnscaled <= _open)
        {
            yield return Wait.NextFrame;
        }

        var data = LibraryServices.GetUiSoundDatabase();

        // The world stays frozen for as long as this scope lasts, which covers the whole input
        // loop up to the close break.
        using var _ = new FreezeForCutscene(World);
        // Browsing starts on the inventory side; ToggleBrowsingModeIfNeeded flips it on any frame
        // where the current side has no enabled option.
        bool browsingPlayer = true;
        while (true)
        {
            yield return Wait.NextFrame;
            
            // See if we switch menus based on availability
            browsingPlayer = ToggleBrowsingModeIfNeeded(browsingPlayer);
            
            // Navigation and moving are exclusive within a frame: a Submit press moves an item and
            // skips all navigation.
            if (!Game.Input.Pressed(InputButtons.Submit))
            {
                // menu is a copy of the struct field; its Select and Scroll changes are written back
                // to _playerMenu or _sellMenu at the end of this block.
                var (len, menu) = browsingPlayer ? (_playerItems.Count, _playerMenu) : (_sellItems.Count, _sellMenu);
                var horizontalSpeed = Game.Input.GetAxis(InputAxis.Ui).Tick.X; /* on the press, then again every TickDelay while held */
                int playerSelectionMovement = horizontalSpeed;
                
                // modX is the column, 0 to 4, in the five-wide grid.
                int modX = menu.Index % 5;
                if (modX >= 4 && horizontalSpeed > 0)
                {
                    playerSelectionMovement = 1;
                }

                if (modX <= 0 && horizontalSpeed < 0)
                {
                    playerSelectionMovement = -1;
                }

                if (horizontalSpeed > 0 && (menu.Index + 1) == 5)
                {
                    playerSelectionMovement = 1;
                }

                // verticalSpeed stays 0 unless the branch below reads it; a vertical tick is
                // scaled to a whole row of 5 items.
                int verticalSpeed = 0;
                if (playerSelectionMovement != 0)
                {
                    verticalSpeed = 5 * Game.Input.GetAxis(InputAxis.Ui).Tick.Y;
                    if (verticalSpeed != 0)
                    {
                        // Highest scroll value, keeping 4 rows visible. With 23 items, ceil(23 /
                        // 5) - 4 = 1, so the partial last row can be shown; with 4 rows or fewer it is 0.
                        int nextScrollIndex = Math.Max(0, Calculator.CeilToInt(len / 5f) - 4);
                        int newVerticalMenu = Math.Clamp(menu.Scroll + Math.Sign(verticalSpeed), 0, nextScrollIndex);
                        if (newVerticalMenu != menu.Scroll)
                        {
                            // We only move the item index if we moved the scroll index
                            // Calc how much
                            int indexMovement = 5 * Calculator.CeilToInt((float)(menu.Scroll - newVerticalMenu) / 5f);

                            // The index is clamped to [0, len] and selected without sound; the
                            // scroll sound plays below instead.
                            var newIndex = Math.Clamp(menu.Index - indexMovement, 0, len);
                            menu.Select(newIndex, Game.Now, sound: false); // Move the selection

                            menu.Scroll = newVerticalMenu; // Scroll
                            SoundServices.Play(data.BaseMenu.SelectionChange);
                        }
                    }
                    else
                    {
                        // A plain horizontal step; Select plays its own sound here.
                        menu.Select(menu.Index + playerSelectionMovement, Game.Now, sound: true);
                    }
                }
                
                // Check if the current option selected is disabled
                var currentOptions = browsingPlayer ? _playerMenu.Options : _sellMenu.Options;
                if (currentOptions.Length > 0 && !currentOptions[menu.Index].Enabled)
                {
                    // Move stick direction
                    int direction = Math.Sign(horizontalSpeed + verticalSpeed);
                    
                    // did not move selection with sticks
                    if (direction == 0)
                    {
                        // Check if the player pressed any directional info on the dpad
                        if (Game.Input.GetAxis(InputAxis.Ui).PressedValue.X > 0)
                        {
                            // if it did, then go to the right by one
                            direction = 1;
                        }
                        
                        if (Game.Input.GetAxis(InputAxis.Ui).PressedValue.X < 0)
                        {
                            // if it did, then go to the left by one
                            direction = -1;
                        }
                        
                        if (Game.Input.GetAxis(InputAxis.Ui).PressedValue.Y < 0)
                        {
                            direction = -5;
                        }
                        
                        if (Game.Input.GetAxis(InputAxis.Ui).PressedValue.Y > 0)
                        {
                            direction = 5;
                        }
                    } 

                    // Actual offset
                    int sign = Math.Sign(direction);
                    // NextAvailableOption returning -1 leaves the selection where it is.
                    int index = menu.NextAvailableOption(sign, 5);

                    if (index != -1)
                    {
                        menu.Select(index, Game.Now);
                        // tier is the 1-based row of the new index, and rows startRow through
                        // startRow + 3 are visible. Example: index 22 gives visualIndex 23 and
                        // tier 5. With Scroll 0, startRow is 1 and 5 > 4, so Scroll becomes 1 and
                        // row 5 is the bottom visible row.
                        int visualIndex = index + 1;
                        
                        // See if we are going down and if we should move the scroll.
                        int tier = Calculator.RoundToInt(Math.Ceiling(visualIndex / 5f));
                        int startRow = menu.Scroll + 1;
                        if (tier > startRow + 3)
                        {
                            menu.Scroll = tier - 4;
                            SoundServices.Play(data.BaseMenu.SelectionChange);
                        }
                        
                        // Moving above the top visible row scrolls so that the new row becomes the
                        // first visible one.
                        if (tier < startRow)
                        {
                            menu.Scroll = tier - 1;
                            SoundServices.Play(data.BaseMenu.SelectionChange);
                        }
                    }
                }

                if (browsingPlayer) _playerMenu = menu; else _sellMenu = menu;
            }
            else
            {
                // The names are swapped here: sellItems and playerMenu hold the list and menu of the
                // side being browsed, sellMenu holds the destination menu, and cap is not read.
                var (cap, sellItems, playerMenu, sellMenu) = browsingPlayer == true ? 
                    (save.InventoryLimit, _playerItems, _playerMenu, _sellMenu) : 
                    (_capacity, _sellItems, _sellMenu, _playerMenu);

                // in this case it means we can press randomly
                if (browsingPlayer ? _allPlayerItemsDisabled : _sellItems.Count == 0)
                {
                    SoundServices.Play(data.BaseMenu.MenuCancel);
                    yield return Wait.ForSeconds(0.1f);
                    continue;
                }

                var menu = playerMenu;

                var index = menu.Index;
                var activated = false;
                
                // index comes from the browsed menu; the list and its menu share indices.
                var item = sellItems[index];
                int amount = item.Quantity;
                // A stack of one moves whole. Before the move, both menus' Index are pushed to
                // their next available option, and activated skips the re-selection further down.
                if (item.Quantity <= 1)
                {
                    // We are selling the last of the item in our inventory / location.
                    sellMenu.Index = sellMenu.NextAvailableOption(1, 5);
                    playerMenu.Index = playerMenu.NextAvailableOption(1, 5);
                    activated = true;
                }
                else
                {
                    // A larger stack moves a bit more than half, rounded up: 5 gives ceil(2.78) =
                    // 3, 2 gives ceil(1.11) = 2, and 10 gives ceil(5.56) = 6.
                    amount = Calculator.RoundToInt(Math.Ceiling(item.Quantity / 1.8f));
                }

                {
                    // Each list entry is read, changed and stored back by index. The destination
                    // is merged by AssetGuid so one asset keeps one entry, and a new entry is
                    // appended only when none matches.
                    var selection = item;
                    if (browsingPlayer)
                    {
                        var playerItem = _playerItems[index];
                        // The source entry stays in the list even at quantity 0, which keeps menu
                        // indices aligned.
                        playerItem.Quantity -= amount;
                        _playerItems[index] = playerItem;
                        
                        bool inserted = false;
                        for (int i = 0; i < _sellItems.Count; ++i)
                        {
                            var sellItem = _sellItems[i];
                            if (sellItem.AssetGuid == selection.AssetGuid)
                            {
                                sellItem.Quantity += amount;
                                _sellItems[i] = sellItem;
                                inserted = true;
                                break;
                            }
                        }
                        
                        if (!inserted)
                        {
                            // Appending grows the destination list, which is why both menus are
                            // resized after the move.
                            _sellItems.Add(selection with { Quantity = amount });
                        }
                    }
                    else
                    {
                        var sellItem = _sellItems[index];
                        sellItem.Quantity -= amount;
                        _sellItems[index] = sellItem;
                        
                        // Find the player one
                        bool inserted = false;
                        
                        for (int i = 0; i < _playerItems.Count; ++i)
                        {
                            var playerItem = _playerItems[i];
                            if (playerItem.AssetGuid == selection.AssetGuid)
                            {
                                playerItem.Quantity += amount;
                                _playerItems[i] = playerItem;
                                inserted = true;
                                break;
                            }
                        }
                        
                        if (!inserted)
                        {
                            _playerItems.Add(selection with { Quantity = amount });
                        }
                    }
                }

                // Coins are added for items put in the chest and taken off for items moved back.
                save.Sellcoins += (browsingPlayer ? 1 : -1) * item.Item.SellPrice * amount;
                // The copies are written back, both menus grow with their lists, and the copies are taken again.
                (_playerMenu, _sellMenu) = browsingPlayer ? (playerMenu, sellMenu) : (sellMenu, playerMenu);
                // Resize keeps each option count equal to its list length;
                // CheckPlayerMenuAvailability indexes _playerItems by the option count and depends
                // on this.
                _playerMenu.Resize(_playerItems.Count);
                _sellMenu.Resize(_sellItems.Count);
                CheckPlayerMenuAvailability();
                (playerMenu, sellMenu) = browsingPlayer ? (_playerMenu, _sellMenu) : (_sellMenu, _playerMenu);
                
                    
                // Only after a partial move: if the selection in either menu now sits on a
                // disabled option, it steps to the next enabled one.
                if (!activated)
                {
                    // There were more than 1 of that element
                    // but the menu is still usable . 
                    if (!sellMenu.Options[sellMenu.Index].Enabled)
                    {
                        int nextOption = sellMenu.NextAvailableOption(1, 5);
                        sellMenu.Select(nextOption, Game.Now);
                    }
                    
                    // There were more than 1 of that element
                    // but the menu is still usable . 
                    if (!playerMenu.Options[playerMenu.Index].Enabled)
                    {
                        int nextOption = playerMenu.NextAvailableOption(1, 5);
                        playerMenu.Select(nextOption, Game.Now);
                    }
                }
                (_playerMenu, _sellMenu) = browsingPlayer ? (playerMenu, sellMenu) : (sellMenu, playerMenu);
                
                // Restarts the tube animation in Draw.
                _sellItemAt = Game.Now;
                SoundServices.Play(data.ShopSell);
                // There is a short pause after each move before input is read again.
                yield return Wait.ForSeconds(0.1f);
            }

            // Cancel or Interact closes the screen; this check also runs after a move or a
            // navigation frame.
            if (Game.Input.Pressed(InputButtons.Cancel) || Game.Input.Pressed(InputButtons.Interact))
            {
                SoundServices.Play(data.BaseMenu.MenuCancel);
                // prevent exploits
                yield return Wait.ForSeconds(0.1f);

                // closes the inventory
                _close = Game.NowUnscaled;
                // This second wait gives Draw its 0.1 s of close slide before the custom draw is
                // removed.
                yield return Wait.ForSeconds(0.1f);

                // Removes the context and the custom draw, then puts the entity's sprite in its
                // "opened" animation.
                Entity.RemoveContext<SellItemsInteraction.SellItemsContext>();
                Entity.RemoveCustomDraw();
                
                Entity.PlaySpriteAnimation("opened");
                // Leaving the loop ends the freeze scope and falls through to the save write-back.
                break;
            }
        }

        // Writes the moved items back: the inventory, the chest, and the chest's items left in it as
        // the ones sold at the end of the day.
        save.ReplaceInventory(World, World.GetUniqueEntityPlayer(), [.. _playerItems.Where(i => i.Quantity > 0)]);
        save.SetChestItems(null, _chest, _sellItems);
        save.SetPendingSellItems([.. _sellItems.Where(i => i.Quantity > 0)]);
    }

    /// <summary>
    /// Switches to the other side when the current side has no enabled option. The other side is
    /// not checked, so if neither side has one the value flips on every call.
    /// </summary>
    private bool ToggleBrowsingModeIfNeeded(bool browsingPlayer)
    {
        if (browsingPlayer)
        {
            bool hasOptions = _playerMenu.Options.Any(o => o.Enabled);
            if (!hasOptions)
            {
                browsingPlayer = false;
            }
        }
        else 
        {
            bool hasOptions = _sellMenu.Options.Any(o => o.Enabled);
            if (!hasOptions)
            {
                browsingPlayer = true;
            }
        }

        return browsingPlayer;
    }
    
    int GetPlayerInventorySize(RoadSaveData save) => Math.Max(save.InventoryLimit, _playerItems.Count);

    /// <summary>
    /// Called every frame as the entity's custom draw, it only reads the shared state. All
    /// animation is derived from _open, _close and _sellItemAt against the clock.
    /// </summary>
    void Draw(RenderContext render)
    {
        // Progress values for the slide-in over 0.5 s, the slide-out over 0.1 s and the background
        // fade over 0.2 s.
        float elapsed = Calculator.ClampTime(_open, Game.NowUnscaled, 0.5f);
        float elapsedClose = Calculator.ClampTime(_close, Game.NowUnscaled, 0.1f);

        float fade = Calculator.ClampTime(_open, Game.NowUnscaled, 0.2f);
        UiServices.DrawUiBackgroundFade(render, fade);

        // move is the vertical slide offset: 25 px at the start of opening, easing to 0, then
        // growing again by up to 25 as the close progresses.
        float moveAmount = 25;
        float move = moveAmount - Ease.BackOut(elapsed) * moveAmount;
        if (Game.NowUnscaled - _close < 1)
        {
            move += elapsedClose * moveAmount;
        }

        int fontHeight = RoadFontServices.GetFontHeight(RoadFonts.PixelFont);
        var assets = LibraryServices.GetUiSkin();
        var save = SaveServices.GetOrCreateSave();

        int padding = 2;
        // A 310 by 170 panel centred on the camera and shifted down by move. The left half holds
        // the inventory, and the right half, offset by padding, holds the chest.
        var sizeUi = new Point(310, 170);
        var rectUi = new IntRectangle(render.Camera.Width / 2f - sizeUi.X / 2f, render.Camera.Height / 2f - sizeUi.Y / 2f + move, sizeUi.X, sizeUi.Y);

        var shopRect = new Murder.Core.Geometry.Rectangle(rectUi.X + rectUi.Width / 2 + padding, rectUi.Y, rectUi.Width / 2, rectUi.Height);
        var rect = new Murder.Core.Geometry.Rectangle(rectUi.X, rectUi.Y, rectUi.Width / 2, rectUi.Height);

        // Portrait
        var offset = rect.TopLeft + new Vector2(-37 + move, 96 - move);
        RenderServices.DrawPortrait(render.UiBatch, _fionaPortrait, offset, new DrawInfo(0.9f));

        // The tube drops in from 42 px above the chest panel as the opening ease completes.
        var tube = new Vector2(shopRect.Center.X, shopRect.Top - 5 - 42 * (1 - Ease.BackOut(elapsed)));
        RenderServices.DrawSprite(render.UiBatch, _tube, tube, new DrawInfo(0.9f), new AnimationInfo("item")
        {
            Loop = false,
            UseScaledTime = false,
            Start = _sellItemAt
        });
        
        // Inventory
        string title = (string)(save.InventoryLimit < 5 ? RoadGame.Resources.Menu.Pocket : RoadGame.Resources.Menu.Backpack);
        // Inventory main background
        RenderServices.Draw9Slice(render.UiBatch, assets.Box.Simple, new Murder.Core.Geometry.Rectangle(rect.X, rect.Y, rect.Width, 22), new DrawInfo(0.68f));
        RenderServices.Draw9Slice(render.UiBatch, assets.Box.Ornate, rect.AddPadding(top: -20), new DrawInfo(0.66f));
        // Inventory
        RenderServices.DrawText(render.UiBatch, 12, title, rect.TopCenter + (Vector2)new Point(0, fontHeight > 8 ? 5 : 4), new DrawInfo(0.5f) 
        {
            Origin = new Vector2(0.5f, 0f),
            Outline = Road.Core.Palette.Colors[1],
            Color = Road.Core.Palette.Colors[5] 
        });
        
        // Both grids share these flags, so disabled items are drawn faded together with their
        // names and sell prices.
        var flags = ViewFlags.DrawItemName | ViewFlags.ShowItemSellPrice | ViewFlags.ShowFadedIfDisabled;

        // Inventory grid, 5 by 5 visible; its slot count is at least InventoryLimit and grows with
        // the item list.
        UiServices.DrawGridView(render, rect.AddPadding(top: -20), 5, 5, save.InventoryLimit, PlayerInventorySize(save), _playerItems, in _playerMenu, flags);


        // The up arrow shows once scrolled; the down arrow shows while more rows lie beyond the
        // four visible. With 23 items there are ceil(4.6) = 5 rows, so the down arrow shows at
        // Scroll 0 and not at Scroll 1.
        if (_playerMenu.Scroll > 0)
        {
            var arrowUp = new Vector2(rect.X + rect.Width -4, rect.Y - 1);
            RenderServices.DrawSprite(render.UiBatch, assets.ArrowUp, arrowUp, new DrawInfo(0.65f));
        }
        
        if (_playerMenu.Scroll + 4 < Calculator.CeilToInt(_playerItems.Count / 5f))
        {
            var arrowDown = new Vector2(rect.X + rect.Width -4, rect.Y + rect.Height - 12);
            RenderServices.DrawSprite(render.UiBatch, assets.ArrowDown, arrowDown, new DrawInfo(0.65f));
        }

        // Side shop
        // Inventory main background
        RenderServices.Draw9Slice(render.UiBatch, assets.Box.Simple, new Murder.Core.Geometry.Rectangle(shopRect.X, shopRect.Y, shopRect.Width, 22), new DrawInfo(0.68f));
        RenderServices.Draw9Slice(render.UiBatch, assets.Box.Plaque, shopRect.AddPadding(top: -20), new DrawInfo(0.66f));
        // Inventory
        RenderServices.DrawText(render.UiBatch, 12, (string)_sell, shopRect.TopCenter + (Vector2)new Point(0, fontHeight > 8 ? 5 : 4), new DrawInfo(0.5f) 
        {
            Origin = new Vector2(0.5f, 0f),
            Outline = Road.Core.Palette.Colors[1],
            Color = Road.Core.Palette.Colors[5]
        });

        // The chest grid passes the chest menu's visible count (25) for both capacity arguments.
        UiServices.DrawGridView(render, shopRect.AddPadding(top: -20), 5, 5, _sellMenu.VisibleItems, _sellMenu.VisibleItems, _sellItems, in _sellMenu, flags);

        UiServices.DrawButtonsTutorial(render, _buttons, Ease.BackOut(elapsed));
    }

    /// <summary>
    /// Disables the options of items that sell for zero, or that are all gone. Options are only ever turned off here,
    /// never turned back on. The loop indexes _playerItems by option count, so the two must have
    /// the same length.
    /// </summary>
    void CheckPlayerMenuAvailability()
    {
        bool hasOptions = false;
        for (int i = 0; i < _playerMenu.Options.Length; i++)
        {
            var item = _playerItems[i];

            if (item.Item.SellPrice == 0 || item.Quantity == 0)
            {
                _playerMenu.Options[i] = new MenuOption(false);
            }
            else
            {
                hasOptions = true;
            }
        }

        _allPlayerItemsDisabled = !hasOptions;
    }

    /// <summary>
    /// Reloads both lists from the save so each opening starts from saved data. It then builds both
    /// menus, disables unsellable inventory items and selects an enabled inventory slot.
    /// </summary>
    void Initialize()
    {

        RoadSaveData save = SaveServices.GetOrCreateSave();

        // The lists are cleared first because they are reused across openings.
        _playerItems.Clear();
        _sellItems.Clear();

        _playerItems.AddRange(save.FetchItems());
        _sellItems.AddRange(save.FetchAndInitializeChestItems(_chest));

        // The inventory menu shows InventoryLimit slots and the chest menu shows _capacity slots,
        // whatever the list lengths.
        _playerMenu = MenuServices.CreateMenuInfo(_playerItems.Count) with
        {
            VisibleItems = save.InventoryLimit,
            CapacityToShowUi = save.InventoryLimit
        };
        
        _sellMenu = MenuServices.CreateMenuInfo(_sellItems.Count) with
        {
            VisibleItems = _capacity,
            CapacityToShowUi = _capacity
        };
        
        CheckPlayerMenuAvailability();

        int index = _playerMenu.NextAvailableOption(0, 1);
        _playerMenu.Select(index, Game.Now, false);
    }

    /// <summary>
    /// Gives at least InventoryLimit slots; with a limit of 10 and 12 items it gives 12.
    /// </summary>
    int PlayerInventorySize(RoadSaveData save) => Math.Max(save.InventoryLimit, _playerItems.Count);
}
