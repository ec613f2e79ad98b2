/*
 * Runs a shop counter as a cutscene state machine: it sits idle until a StartMessage, then opens a
 * two-pane window listing the items stored in a chest, and lets the player buy them with gold from
 * the save. Each frame the input loop moves the selection, opens a confirmation step whose
 * quantity can be changed, and buys after Submit is held for half a second. Draw reads the same
 * fields the loop writes (open and close times, confirming flags, selection and quantity), so the
 * loop only sets state and Draw turns it into animation. After closing, the machine returns to
 * Idle and can be opened again.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Murder;
using Murder.Attributes;
using Murder.Utilities;
using Murder.Core.Input;
using Murder.Services;
using Murder.Diagnostics;
using Murder.Utilities.Attributes;
using Murder.Core.Dialogs;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Components;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Road.Core;
using Road.Assets;
using Road.Assets.Inventory;
using Road.Core.Inventory;
using Road.Services;
using Road.Messages;
using Murder.Core;
using Bang.StateMachines;
using System.Collections.Immutable;
using System.Numerics;
using Murder.Core.Sounds;

namespace Road.StateMachines
{
    public abstract partial class GenericShop : CutsceneStateMachine
    {
        #region Abstract Methods
        [GameAssetId<SpriteAsset>]
        protected abstract AssetRef<ChestAsset> Chest { get; }
        protected abstract LocalizedString Title { get; }

        [GameAssetId<SpriteAsset>]
        protected virtual Guid FullPortrait => Guid.Empty;

        #endregion

        #region Additions
        // Runs after an item has been bought.
        [Serialize]
        protected ImmutableArray<IInteractiveComponent> AfterBuying = ImmutableArray<IInteractiveComponent>.Empty;
        #endregion

        #region Required Fields
        // Fires when the player buys an item
        [Serialize]
        protected SituationComponent? OnSold;

        // Fires when the player couldn't afford the item
        [Serialize]
        protected SituationComponent? OnNotSold;
        #endregion

        #region Optional Fields
        /// <summary>
        /// Only ever assigned its initial false here.
        /// </summary>
        private bool _boughtAny = false;
        #endregion

        #region Instance Data

        #region Drawing
        /// <summary>
        /// Unscaled times at which the window began opening and closing; Draw ramps the slide and
        /// fade from them. _close stays float.MaxValue while the shop is open.
        /// </summary>
        private float _open;
        /// <summary>
        /// Y of the item list while the confirmation box was last shown, kept so the list can slide
        /// back when the box hides.
        /// </summary>
        private float _previousConfirmY = 0;
        /// <summary>
        /// _backedOut is set by Cancel during confirmation and keeps the box from reopening on its
        /// own until the selection changes or the shop reopens.
        /// </summary>
        private bool _confirming;
        private bool _backedOut;
        private float _showConfirmationStart;
        /// <summary>
        /// Start of the current Submit hold on the confirmation box; -1 means no hold is in
        /// progress.
        /// </summary>
        private float _pressedConfirmationStart = -1;
        private float _invalidConfirmationStart;
        /// <summary>
        /// Horizontal direction (-1, 0 or 1) that was taken when the axis was pressed; it is
        /// cleared only when the axis returns to zero.
        /// </summary>
        private int _lastXInput;
        #endregion

        #region Data
        private List<RuntimeItem> _runtimeItems = new();
        /// <summary>
        /// Both collections are refilled together by RefreshItems and passed by ref, so their
        /// contents are replaced rather than swapped for new objects.
        /// </summary>
        private Dictionary<Guid, int> _uniqueItemsToIndex = new();
        private MenuInfo _leftMenuInfo = new();

        // Cached string that is uppercased
        private string? _cachedUppercaseTitle = null;
        #endregion

        private float _close = float.MaxValue;
        /// <summary>
        /// Number of units the next purchase buys; it stays at least 1 and is reset whenever the
        /// selection moves.
        /// </summary>
        private int _currentQuantity = 1;
        #endregion

        public GenericShop()
        {
            // Every instance starts waiting in Idle.
            State(Idle);
        }

        private IEnumerator<Wait> Idle()
        {
            // Goes to the start coffee state when requested.
            yield return Wait.ForMessage<StartMessage>();

            yield return GoTo(StartCoffee);
        }

        /// <summary>
        /// Each pass through this state reopens the window from a clean input state, runs the frame
        /// loop until the player leaves or the chest is emptied, then waits out the close
        /// animation.
        /// </summary>
        private IEnumerator<Wait> StartCoffee()
        {
            UiSoundDatabaseAsset sounds = LibraryServices.GetUiSoundDatabase();

            // Open
            {
                _lastXInput = 0;
                _backedOut = false;
                _pressedConfirmationStart = -1;

                SoundServices.Play(sounds.ShopUiOpen);

                RoadSaveData save = SaveServices.GetOrCreateSave();

                // The open ramp in Draw is measured from this time, and resetting _close keeps a
                // previous visit's close from hiding the window.
                _open = Game.NowUnscaled;
                _close = float.MaxValue;

                RefreshItems();

                // The border lives until the end of this block, so it is removed when the loop
                // breaks, before the closing wait.
                using var _ = CinematicBorder.Create(World);
                Entity.SetCustomDraw(Draw);

                while (true)
                {
                    VirtualAxis xaxis = Game.Input.GetAxis(MurderInputAxis.Ui);
                    // While the axis is held without a new press, the old direction is kept, so
                    // the quantity below steps once per frame for as long as it is held.
                    if (xaxis.PressedX || xaxis.Value.X == 0)
                    {
                        _lastXInput = xaxis.IntValue.X;
                    }

                    VirtualAxis yaxis = Game.Input.GetAxis(MurderInputAxis.Ui);

                    if (yaxis.Tick.Y > 0)
                    {
                        SoundServices.Play(sounds.ShopMenuSound);
                        _leftMenuInfo.Select(_leftMenuInfo.Next());
                        // Moving to another item resets the quantity, because the old count may
                        // exceed what the player can afford of the new item. Its confirm box may open again.
                        _currentQuantity = 1;
                        _backedOut = false;
                    }

                    if (yaxis.Tick.Y < 0)
                    {
                        SoundServices.Play(sounds.ShopMenuSound);
                        _leftMenuInfo.Select(_leftMenuInfo.Previous());
                        _currentQuantity = 1;
                        _backedOut = false;
                    }

                    VirtualButton frameInput = Game.Input.GetOrCreateButton(MurderInputButtons.Submit);
                    // A chest that is empty when the shop opens has nothing to select, so only
                    // closing works. The loop leaves as soon as the last item is sold.
                    bool hasItems = _runtimeItems.Count > 0;
                    RuntimeItem selectedRuntimeItem = hasItems ? _runtimeItems[_leftMenuInfo.Selection] : default;
                    int price = hasItems ? selectedRuntimeItem.Item.Price : 0;
                    // Affordability is checked on the whole order. Example: 100 gold and a price
                    // of 30 allow up to 3 units (90 gold); a fourth would fail this test.
                    if (hasItems && price * _currentQuantity <= save.GoldPoints)
                    {
                        // IF we are not confirming that we want to buy an item, and the save has
                        // some money. Then we can start the confirmation, unless Cancel backed out of it.
                        if (!_confirming && !_backedOut && !frameInput.Down)
                        {
                            _confirming = true;
                            _showConfirmationStart = Game.NowUnscaled;
                        }

                        // Integer division gives the largest affordable count, 100 / 30 = 3 in the
                        // example above, so the quantity cannot rise past it.
                        if (_confirming && _lastXInput > 0 && _currentQuantity < save.GoldPoints / price)
                        {
                            SoundServices.Play(sounds.ShopQuantityChange);
                            _currentQuantity++;
                        }
                        if (_confirming && _lastXInput < 0 && _currentQuantity > 1)
                        {
                            SoundServices.Play(sounds.ShopQuantityChange);
                            _currentQuantity--;
                        }

                        // The purchase happens only once Submit has stayed down for more than 0.5
                        // seconds after it was pressed on an open box.
                        if (_pressedConfirmationStart >= 0 && 
                            Game.NowUnscaled - _pressedConfirmationStart > 0.5f)
                        {
                            RoadInputServices.ConsumeAccept();
                            if (Buy(save, selectedRuntimeItem))
                            {
                                // We have bought the item, so we can cancel the confirm menu.
                                SoundServices.Play(sounds.ShopBuy);

                                if (_runtimeItems.Count == 0)
                                {
                                    _confirming = false;
                                    // wait for the context to change.
                                    _close = Game.NowUnscaled;
                                    break;
                                }
                                else
                                {
                                    // Keeps the selection inside the list after the purchase.
                                    // Example: index 2 of three items becomes index 1 when two
                                    // remain.
                                    _leftMenuInfo.Select(Math.Clamp(_leftMenuInfo.Selection, 0, _runtimeItems.Count - 1));
                                }
                            }
                            else
                            {
                                _invalidConfirmationStart = Game.NowUnscaled;
                                SoundServices.Play(sounds.ShopError);
                            }

                            _pressedConfirmationStart = -1;
                            _confirming = false;
                        }
                        else if (_confirming && frameInput.Pressed)
                        {
                            _pressedConfirmationStart = Game.NowUnscaled;
                            SoundServices.Play(sounds.ShopConfirmSelected);
                        }
                        else if (_pressedConfirmationStart > 0 && frameInput.Released)
                        {
                            _pressedConfirmationStart = -1;
                        }
                    }

                    // Pressed to go back?
                    VirtualButton closeInput = Game.Input.GetOrCreateButton(MurderInputButtons.Cancel);
                    VirtualButton submitInput = Game.Input.GetOrCreateButton(MurderInputButtons.Submit);
                    // Cancel always acts. Submit closes the shop only when no confirmation is
                    // open, for example when the selected item is unaffordable or the player has
                    // backed out.
                    if (closeInput.Pressed || (!_confirming && submitInput.Pressed))
                    {
                        // The first Cancel leaves the confirmation only, and a second one closes
                        // the shop.
                        if (_confirming)
                        {
                            _confirming = false;
                            _backedOut = true;
                            _pressedConfirmationStart = -1;
                            SoundServices.Play(sounds.ShopCancel);
                        }
                        else
                        {
                            SoundServices.Play(sounds.ShopUiClose);

                            // Just leave. The Cancel press is spent here, so it doesn't also pause.
                            Game.Input.Consume(MurderInputButtons.Cancel);
                            _close = Game.NowUnscaled;
                            break;
                        }
                    }

                    yield return Wait.NextFrame;
                }
            }

            // The window slides out over its close ramp, then goes; the counter waits for the next visit.
            yield return Wait.ForSecondsRealtime(0.1f);
            Entity.RemoveCustomDraw();
            yield return GoTo(Idle);
        }

        /// <summary>
        /// Charges the save for _currentQuantity units and returns whether it went through. The
        /// chest is emptied by the same quantity only on success, and AfterBuying interactions run
        /// only when a player entity exists, with the shop entity passed as the interacted one.
        /// </summary>
        private bool Buy(RoadSaveData save, RuntimeItem item)
        {
            Entity? player = World.TryGetUniqueEntityPlayer();

            if (save.BuyItem(World, item.AssetGuid, item.Item, _currentQuantity, player))
            {
                if (player is not null)
                {
                    foreach (var gift in AfterBuying)
                    {
                        gift?.Interact(World, player, Entity);
                    }
                }

                // If we successfully bought the item, then we'll remove it from the chest.
                save.RemoveItemFromChest(null, Chest.Guid, item.AssetGuid, _currentQuantity, false);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds the shop UI from state written by the input loop. The whole window slides up 25
        /// pixels into place with a BackOut ease as it opens and slides back down while closing,
        /// and the background fade scales by open × (1 − close).
        /// </summary>
        private void Draw(RenderContext render)
        {
            float open = Calculator.ClampTime(_open, Game.NowUnscaled, 0.25f);
            float close = Calculator.ClampTime(_close, Game.NowUnscaled, 0.10f);

            UiServices.DrawUiBackgroundFade(render, open * (1 - close));

            int font = RoadFontServices.GetFontHeight(RoadFonts.PixelFont);

            Point uiSize = new(340, 200);

            // At open = 0 the window sits 25 pixels low, and at open = 1 it is in place.
            float yOffset = 25 - Ease.BackOut(open) * 25;
            if (Game.NowUnscaled - _close < 1.0f)
            {
                yOffset += close * 25;
            }

            // The 340×200 window is centred on the camera. The left list takes the left half (170
            // wide) starting 20 pixels below the top, and the description pane starts 2 pixels
            // past the middle.
            IntRectangle window = new(
                    render.Camera.Width / 2f - uiSize.X / 2f,
                    render.Camera.Height / 2f - uiSize.Y / 2f + yOffset,
                    uiSize.X,
                    uiSize.Y
                );

            Rectangle leftWindow = new(
                window.X, window.Y + 20,
                window.Width / 2, 200
            );

            Rectangle rightWindow = new(
                window.X + window.Width / 2 + 2, window.Y + 20,
                window.Width / 2, window.Height
            );

            UiSkinAsset skin = LibraryServices.GetUiSkin();

            // Draw backgrounds
            RenderServices.DrawSprite(render.UiBatch, FullPortrait, leftWindow.TopLeft - new Point(44.0f + yOffset, 60.0f + yOffset), new()
            {
                Sort = 0.85f,
                Outline = Palette.Colors[4],
                Origin = new System.Numerics.Vector2(0.5f, 0.0f),
            });

            // The box eases in over 0.3 seconds while confirming and eases out over 0.5 seconds
            // otherwise, with both ramps measured from when the box was last opened.
            float confirmEasing = _confirming ? Ease.BackOut(Calculator.ClampTime(_showConfirmationStart, Game.NowUnscaled, 0.3f)) :
                1.0f - Ease.BackIn(Calculator.ClampTime(_showConfirmationStart, Game.NowUnscaled, 0.5f));

            float confirmYOffset = 0;
            RuntimeItem? item = _runtimeItems.TryGet(_leftMenuInfo.Selection);
            if (_confirming || confirmEasing > 0)
            {
                if (item.HasValue)
                {
                    confirmYOffset = DrawConfirmationBox(render, leftWindow, item!.Value, confirmEasing);
                }
            }

            // While the box shows, the list is pushed down by the height DrawConfirmationBox
            // returns, and that Y is remembered for the slide back.
            if (_confirming)
            {
                leftWindow.Y += confirmYOffset;
                _previousConfirmY = leftWindow.Y;
            }

            
            // Interpolates the list between the remembered Y and its resting Y. With easing 1 it
            // stays at _previousConfirmY, and with easing 0 it is back at rest. A faint dark copy
            // of the box is drawn behind it at a lower sort.
            if (confirmEasing != 0)
            {
                float difY = leftWindow.Y - _previousConfirmY;
                leftWindow.Y = _previousConfirmY;
                leftWindow.Y += difY * (1 - confirmEasing);

                RenderServices.Draw9Slice(render.UiBatch, skin.Box.Ornate, leftWindow, new()
                {
                    Sort = 0.5f,
                    Color = Color.Black * 0.2f,
                });
            }

            // Top display
            _cachedUppercaseTitle ??= Title.ToString().ToUpperInvariant();

            // The title is upper-cased once per instance and reused every frame.
            Point textSize = RenderServices.DrawText(render.UiBatch, 12, _cachedUppercaseTitle, new Vector2(window.Center.X, window.Y + 5),
                new()
                {
                    Sort = 0.6f,
                    Origin = Vector2Helper.Center,
                    Color = Palette.Colors[5],
                    Outline = Palette.Colors[1],
                    Shadow = Palette.Colors[1],
                });

            float w = textSize.X + 60;

            // The title scroll is 60 pixels wider than the text and is padded more for fonts
            // taller than 8 pixels.
            Rectangle menuWindow = new(
                    window.X + window.Width / 2f - w / 2f,
                    window.Y - (font > 8 ? 7 : 4),
                    w,
                    textSize.Y + (font > 8 ? 16 : 12)
                );

            // Draw background above ui
            RenderServices.Draw9Slice(render.UiBatch, skin.ScrollHorizontalTitle, menuWindow, new()
            {
                Sort = 0.66f
            });

            // Draws the list frame at its final, eased position.
            RenderServices.Draw9Slice(render.UiBatch, skin.Box.Ornate, leftWindow, new()
            {
                Sort = 0.66f,
            });

            // Left Shop
            UiServices.DrawListView(render, leftWindow, _runtimeItems, in _leftMenuInfo, 
                ViewFlags.ShowItemPrice | ViewFlags.ShowItemPlayerCount | ViewFlags.ShowFadedIfCantAfford);

            if (item.HasValue)
            {
                Vector2 offset = Vector2.Zero;

                // Draw Item Information in the right tab.
                UiServices.DrawItemDescription(render.UiBatch, (IntRectangle)rightWindow, 
                    item.Value, offset, 
                    ItemDescriptionFlags.ShowInventoryCount | ItemDescriptionFlags.ShowCanBeGifted);
            }
        }

        /// <summary>
        /// Reloads the chest contents and rebuilds the menu from the items' upper-case names. The
        /// previous selection index is re-applied so reopening the shop keeps the cursor where it
        /// was.
        /// </summary>
        private void RefreshItems()
        {
            ItemServices.FetchChestItems(Chest.Guid, ref _runtimeItems, ref _uniqueItemsToIndex);
            int memory = _leftMenuInfo.Selection;
            _leftMenuInfo = MenuServices.CreateMenuInfo(_runtimeItems.Select(i => i.UpperCaseName), 8);
            _leftMenuInfo.Select(memory);
        }

    }
}
