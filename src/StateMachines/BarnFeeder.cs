/*
 * Runs a pet feeder's interaction. After an InteractMessage it loads the player's inventory and
 * the feeder chest from the save into two working lists and shows each as a menu. The player then
 * moves items between the two sides while a days-of-food counter updates. Open owns the per-frame
 * input loop. MoveSelected edits the lists, and RefreshMenuStatus then resizes the menus, enables
 * only food in the player's menu and recalculates _daysOfFood. Confirming writes both lists back
 * to the save, while cancelling does not. Separately, a time slot change re-reads the feeder chest
 * and switches its sprite between the empty and full animations.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Messages;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Components;
using Road.Core.Inventory;
using Road.Messages;
using Road.Services;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Murder.Components;
using Murder.Core.Input;
using Murder.Assets.Graphics;
using Road.Interactions;
using Road.Core.Input;
using LibraryServices = Road.Services.LibraryServices;
using SaveServices = Road.Services.SaveServices;
using MenuServices = Road.Services.MenuServices;

namespace Road.StateMachines
{
    /// <summary>
    /// Declares "open" and "close" as event messages for this state machine.
    /// </summary>
    [EventMessages(EventMessageAttributeFlags.CheckStateMachines, "open", "close")]
    public class BarnFeeder : StateMachine
    {
        /// <summary>
        /// Starts idle in WaitUntilInteract. Open goes back to it whether the player confirms or
        /// cancels, so the feeder can be used again.
        /// </summary>
        public BarnFeeder()
        {
            State(WaitUntilInteract);
        }

        /// <summary>
        /// Each menu has one option per item of its list (option i is item i). RefreshMenuStatus
        /// keeps this true by resizing both menus after every move.
        /// </summary>
        MenuInfo _playerMenu;
        MenuInfo _feederMenu;

        /// <summary>
        /// Working copies of the saved items. MoveSelected edits them, and they are written back
        /// only when Open ends without a cancel.
        /// </summary>
        readonly List<RuntimeItem> _playerItems = [];
        readonly List<RuntimeItem> _feederItems = [];

        /// <summary>
        /// The two ends of the button bar's slide after the loop: _open is set to 2 on every pass
        /// of the loop, and _close becomes the view height once the loop ends.
        /// </summary>
        float _open;
        float _close = float.MaxValue;

        /// <summary>
        /// Only compared with zero when deciding each frame whether the feeder menu is selectable.
        /// </summary>
        private readonly int _feederCapacity = 10;
        /// <summary>
        /// True while the player's inventory is the side being browsed, false for the feeder. It
        /// decides which menu up/down moves and which list MoveSelected takes from.
        /// </summary>
        private bool _selectedInventory = true;

        /// <summary>
        /// Button prompts for the tutorial bar. Initialize rebuilds them every time Open starts.
        /// </summary>
        ImmutableArray<ButtonTutorialInfo> _buttons;

        /// <summary>
        /// Whole days the feeder's contents last across all pets, or -1 when the save has no pets.
        /// It drives both the counter text and the sprite choice.
        /// </summary>
        int _daysOfFood;

        /// <summary>
        /// Idle state: it keeps the entity running while the game is paused, enables time slot
        /// tracking so OnMessage gets slot changes, and waits for an InteractMessage before
        /// switching to Open.
        /// </summary>
        public IEnumerator<Wait> WaitUntilInteract()
        {
            Entity.SetDoNotPause();
            Entity.SetTimeSlotChangeTracker();

            yield return Wait.ForMessage<InteractMessage>();
            yield return GoTo(Open);
        }

        /// <summary>
        /// Main feeder state. It reloads both lists, stops the player for as long as the routine
        /// runs, then runs selectFromMenus until Submit or Cancel. Afterwards it removes the action
        /// text, slides the button bar for half a second and, unless cancelled, saves both lists.
        /// </summary>
        public IEnumerator<Wait> Open()
        {
            var sfx = LibraryServices.GetUiSoundDatabase();

            // Must come first: it rebuilds the lists, both menus and _buttons from the save, and
            // everything below reads them.
            Initialize();

            _buttons = [.. _buttons,
                new ButtonTutorialInfo(6, "Select", Services.InputType.Button)
            ];

            // Create a freeze

            bool cancel = false;

            // The using declaration disposes the freeze when this enumerator finishes, which
            // happens after the save at the end of the routine.
            using var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);

            // The feeder's root entity. Its ActionText child shows the days counter, and the same
            // root is searched again each frame.
            Entity feeder = EntityServices.FindRootEntity(Entity);

            var buttons = RoadServices.FetchButtonTutorial();

            buttons.SetPosition(new(WorldServices.ViewSize.X, 0));

            // Keeps _selectedInventory on a side that can be selected. If the player menu is not
            // selectable the feeder side is chosen, and the reverse for the feeder menu. Prompts 5
            // and 6 are renamed only while their menu is selectable.
            void resetFromNewMenu()
            {
                _playerMenu.Clamp();

                if (_playerMenu.IsSelectable)
                {
                    buttons.ChangeText(5, "Move All");
                }
                else
                {
                    _selectedInventory = false;
                }

                if (_feederMenu.IsSelectable)
                {
                    buttons.ChangeText(6, "Move One");
                }
                else
                {
                    _selectedInventory = true;
                }

                if (!_playerMenu.IsSelectable && !_feederMenu.IsSelectable)
                {
                    _buttons = [.. _buttons.Take(_buttons.Length - 1)];
                }

                // this prevents navigating the menu by mistake
                if (_selectedInventory && !_playerMenu.IsSelectable)
                {
                    _selectedInventory = false;
                }
                else if (!_selectedInventory && !_feederMenu.IsSelectable)
                {
                    _selectedInventory = true;
                }
            }

            // Run once before the loop so the starting side and prompts match the menus just
            // loaded.
            resetFromNewMenu();

            // Per-frame loop. Each pass updates the counter text and handles Submit, Cancel, Move
            // All/One, up/down inside the active menu and left/right between menus. It then waits
            // a frame, clamps both indexes, resizes the visible rows and looks up the action text
            // again.
            IEnumerator<Wait> selectFromMenus()
            {
                // Input is not read until the button bar has finished appearing.
                yield return buttons.WaitUntilUp(_buttons, placeOnTheRight: true);
                // May not exist, so every use below is guarded by EntityServices.Exists.
                var actionText = EntityServices.FindChild(feeder, RoadCustomProperty.ActionText);

                //track what was selected before
                bool initialSelectedWasResource = _selectedInventory;
                RuntimeItem? initialSelectedItem = null;

                // The chosen side may be empty, and then nothing was selected.
                if (_selectedInventory)
                {
                    initialSelectedItem = _playerItems.TryGet(_playerMenu.Index);
                }
                else
                {
                    initialSelectedItem = _feederItems.TryGet(_feederMenu.Index);
                }

                while (true)
                {
                    // set main text
                    if (EntityServices.Exists(actionText))
                    {
                        actionText.SetText($"{_daysOfFood} {LibraryServices.GetRoadLibrary().Pets.DayTextWord.GetWord(_daysOfFood)}");
                        // The happy color is used only for at least one day. Zero days and the
                        // no-pets value -1 both use the mad color.
                        actionText.SetTint(_daysOfFood > 0 ? LibraryServices.GetRoadLibrary().Pets.ActionTextColorHappy : LibraryServices.GetRoadLibrary().Pets.ActionTextColorMad);
                    }

                    if (Game.Input.Pressed(InputButtons.Submit))
                    {
                        // Submit waits one frame before leaving the loop, while Cancel breaks at
                        // once and sets cancel, which later skips the save.
                        yield return Wait.NextFrame;
                        break;
                    }
                    else if (Game.Input.Pressed(InputButtons.Cancel))
                    {
                        cancel = true;
                        break;
                    }
                    else if (Game.Input.Pressed(InputButtons.Erase) || Game.Input.Pressed(InputButtons.OpenThirdMenu))
                    {
                        // Move All (Erase) or Move One (OpenThirdMenu) of the selection to the other side.
                        MoveSelected(all: Game.Input.Pressed(InputButtons.Erase));
                        sfx.BaseMenu.Play();
                    }

                    // Up and down only move the cursor inside the side currently being browsed.
                    // Every move plays the menu sound.
                    if (Game.Input.GetAxis(InputAxis.Ui).Tick.Y < 0)
                    {
                        if (_selectedInventory)
                        {
                            _playerMenu.MoveY(-1);
                        }
                        else
                        {
                            _feederMenu.MoveY(-1);
                        }
                        sfx.BaseMenu.Play();
                    }
                    else if (Game.Input.GetAxis(InputAxis.Ui).Tick.Y > 0)
                    {
                        if (_selectedInventory)
                        {
                            _playerMenu.MoveY(1);
                        }
                        else
                        {
                            _feederMenu.MoveY(1);
                        }
                        sfx.BaseMenu.Play();
                    }
                    else if (Game.Input.GetAxis(InputAxis.Ui).PressedValue.X > 0)
                    {
                        // The assignment inside the call switches to the feeder side first. The
                        // result is true when the feeder has no enabled option, and the block
                        // below is then skipped. _selectedInventory still holds false until
                        // resetFromNewMenu corrects it after the frame.
                        bool toggled = ToggleBrowsingModeIfNeeded(_selectedInventory = false);
                        // Needs at least one feeder row, because it indexes _feederItems at the
                        // menu index.
                        if (_feederMenu.Options.Length > 0 && !toggled)
                        {
                            RuntimeItem selectedItem = _feederItems[_feederMenu.Index];

                            // On a food row the feeder cursor steps down one row. On any other
                            // row, if the loop began on the feeder side, it jumps to the first
                            // enabled option instead.
                            if (selectedItem.Item.PetFood is not null)
                            {
                                _feederMenu.MoveY(1);
                                sfx.BaseMenu.Play();

                                RuntimeItem next = _feederItems[_feederMenu.Index];

                                //set invisible items that we can't move
                                if (initialSelectedWasResource == false && initialSelectedItem.Equals(next))
                                {
                                    _feederMenu.SetDisabled(_feederMenu.Index);
                                }
                            }
                            else if (initialSelectedWasResource == false)
                            {
                                _feederMenu.SelectFirstEnabledOption(true);
                            }
                        }
                    }
                    else if (Game.Input.GetAxis(InputAxis.Ui).PressedValue.X < 0)
                    {
                        // Mirror of the right-hand branch for the player's inventory: this side is
                        // chosen first, and the block is skipped when the inventory has no enabled
                        // option.
                        bool toggled = ToggleBrowsingModeIfNeeded(_selectedInventory = true);
                        if (_playerMenu.Options.Length > 0 && !toggled)
                        {
                            RuntimeItem selectedItem = _playerItems[_playerMenu.Index];
                            if (selectedItem.Item.PetFood is not null)
                            {
                                _playerMenu.MoveY(1);
                                sfx.BaseMenu.Play();
                                RuntimeItem next = _playerItems[_playerMenu.Index];
                                //set invisible items that we can't move
                                if (initialSelectedWasResource == true && initialSelectedItem.Equals(next))
                                {
                                    _playerMenu.SetDisabled(_playerMenu.Index);
                                }
                            }
                            else if (initialSelectedWasResource == true)
                            {
                                _playerMenu.SelectFirstEnabledOption(true);
                            }
                        }
                    }

                    // Rewritten on every pass, so the slide after the loop always ends at 2. The
                    // bar is pinned to the origin each frame while the menu is open.
                    _open = 2;
                    buttons.SetPosition(new(0, 0));

                    yield return Wait.NextFrame;

                    resetFromNewMenu(); // this should happen before reading selection

                    // Keeps each index between 0 and Count - 1, and at 0 when a list is empty. For
                    // example, after the last of 3 feeder rows moves away, index 2 becomes 1.
                    _feederMenu.Index = Math.Clamp(_feederMenu.Index, 0, Math.Max(0, _feederMenu.Options.Length - 1));
                    _playerMenu.Index = Math.Clamp(_playerMenu.Index, 0, Math.Max(0, _playerMenu.Options.Length - 1));

                    _playerMenu.Clamp();

                    // Example: a view height of 180 gives (int)(180 / 12) - 4 = 11 visible rows
                    // for both menus.
                    int maxVisibleItems = (int)(WorldServices.ViewSize.Y / 12.0f) - 4;
                    
                    _playerMenu.VisibleItems = _feederMenu.VisibleItems = maxVisibleItems;

                    // _feederCapacity is 10, so this sets the feeder menu selectable on every
                    // pass.
                    _feederMenu.IsSelectable = _feederCapacity > 0;

                    // Fetched again so the existence check at the top of the next pass tests the
                    // current child.
                    actionText = EntityServices.FindChild(feeder, RoadCustomProperty.ActionText);
                }
            }

            // This state does not go on until the loop breaks on Submit or Cancel.
            yield return Wait.ForRoutine(selectFromMenus());

            // The slide below starts from the view height.
            _close = WorldServices.ViewSize.Y;

            yield return Wait.NextFrame;

            // The confirm sound plays only on Submit. Cancel is silent here.
            if (!cancel)
            {
                sfx.BaseMenu.Play();
            }

            // The days counter is removed on both exits.
            if (EntityServices.FindChild(feeder, RoadCustomProperty.ActionText) is Entity actionText)
            {
                actionText.Destroy();
            }

            // Move everything back down
            Func<float, bool> moveDown = delegate (float x)
            {
                // x goes from 0 to 1 over half a second. The bar stays centred horizontally while
                // y is eased with QuadIn between _close and _open.
                buttons.SetPosition(new(WorldServices.ViewSize.X * 0.5f - (float)buttons.GetFullSize().X / 2f, Calculator.Lerp(_close, _open, Ease.QuadIn(x))));
                return x < 1;
            };
            // The loop ends on the frame where (Game.Now - start) / 0.5 reaches 1, so the slide
            // lasts about half a second.
            for (float start = Game.Now; moveDown((Game.Now - start) / 0.5f);)
            {
                yield return Wait.NextFrame;
            }

            // Cancel goes back to waiting before anything is saved, so the item lists on the save
            // stay as they were.
            if (cancel)
            {
                yield return GoTo(WaitUntilInteract);
            }

            // Confirm path only: the feeder chest receives the feeder list and the player's
            // inventory is replaced by the player list. Both are passed as new collections built
            // from the lists.
            var save = SaveServices.GetOrCreateSave();
            var library = LibraryServices.GetRoadLibrary();

            save.SetChestItems(null, library.Pets.FeederChest, [.. _feederItems]);
            save.ReplaceInventory(World, World.GetUniqueEntityPlayer(), [.._playerItems]);

            yield return GoTo(WaitUntilInteract);
        }

        /// <summary>
        /// Rebuilds all menu state from the save so nothing carries over from an earlier visit. The
        /// move and select-location prompts are added only when either side has an available
        /// option, and the close prompt is always added.
        /// </summary>
        private void Initialize()
        {
            var save = SaveServices.GetOrCreateSave();
            var library = LibraryServices.GetRoadLibrary();

            // Cleared before filling, otherwise a second Open would add the saved items to the
            // ones left from last time.
            _playerItems.Clear();
            _feederItems.Clear();

            _playerItems.AddRange(save.FetchItems());
            _feederItems.AddRange(save.FetchAndInitializeChestItems(library.Pets.FeederChest));

            // The player menu shows as many rows as the save's inventory limit allows. The feeder
            // menu keeps the default size.
            _playerMenu = MenuServices.CreateMenuInfo(_playerItems.Count) with
            {
                VisibleItems = save.InventoryLimit,
                CapacityToShowUi = save.InventoryLimit
            };

            _feederMenu = MenuServices.CreateMenuInfo(_feederItems.Count);
            // Must run before the prompts are chosen, because HasAvailableOptions depends on the
            // enabled flags it sets.
            RefreshMenuStatus(save);
            _playerMenu.Clamp();

            var builder = ImmutableArray.CreateBuilder<ButtonTutorialInfo>();

            if (_playerMenu.HasAvailableOptions || _feederMenu.HasAvailableOptions)
            {
                builder.Add(new(InputButtons.Erase, RoadGame.Resources.Buttons.MoveStack, InputType.Button));
                builder.Add(new(InputButtons.OpenThirdMenu, RoadGame.Resources.Buttons.MoveOne, InputType.Button));
                builder.Add(new(102, RoadGame.Resources.Buttons.SelectLocation, InputType.AxisX));
            }

            builder.Add(new(106, RoadGame.Resources.Buttons.Close, InputType.Button));

            _buttons = builder.ToImmutable();
        }

        /// <summary>
        /// Moves the selected item of the side being browsed to the other side, the whole stack or one,
        /// joining a stack of the same item there.
        /// </summary>
        private void MoveSelected(bool all)
        {
            // Picks the source, target and menu from _selectedInventory: player to feeder when
            // true, feeder to player when false.
            var (from, to, menu) = _selectedInventory ? (_playerItems, _feederItems, _playerMenu) : (_feederItems, _playerItems, _feederMenu);
            // Nothing moves for a disabled row, such as a non-food item in the inventory, or for
            // an index past the list, which also covers an empty list.
            if (!menu.IsEnabled(menu.Index) || menu.Index >= from.Count)
            {
                return;
            }

            RuntimeItem item = from[menu.Index];
            // Example: from a stack of 5, Move One leaves 4 and moves 1, while Move All removes
            // the row and moves 5.
            int amount = all ? item.Quantity : 1;

            if (item.Quantity > amount)
            {
                from[menu.Index] = item with { Quantity = item.Quantity - amount };
            }
            else
            {
                from.RemoveAt(menu.Index);
            }

            // Stacks are matched by AssetGuid, so the moved amount joins the first stack of the
            // same asset on the other side instead of adding a new row.
            int stack = to.FindIndex(i => i.AssetGuid == item.AssetGuid);
            if (stack >= 0)
            {
                to[stack] = to[stack] with { Quantity = to[stack].Quantity + amount };
            }
            else
            {
                to.Add(item with { Quantity = amount });
            }

            // The menus must follow the new list lengths before the next frame indexes them, and
            // the days counter changes whenever the feeder list does.
            RefreshMenuStatus(SaveServices.GetOrCreateSave());
        }

        /// <summary>
        /// Resizes each menu to its list and rebuilds the player menu's options so only pet food is
        /// enabled, which keeps other items from being moved into the feeder. The feeder menu is
        /// only resized and clamped here. _daysOfFood is recalculated last.
        /// </summary>
        private void RefreshMenuStatus(RoadSaveData save)
        {
            _playerMenu.Resize(_playerItems.Count);
            _feederMenu.Resize(_feederItems.Count);

            for (int i = 0; i < _playerMenu.Options.Length; i++)
            {
                RuntimeItem item = _playerItems[i];

                if (item.Item.PetFood is null)
                {
                    _playerMenu.Options[i] = new(false);
                    continue;
                }
                else
                {
                    _playerMenu.Options[i] = new(true);
                }
            }

            _playerMenu.Clamp();
            _feederMenu.Clamp();

            CalculateDaysOfFood(save);
        }

        /// <summary>
        /// Adds up the quantity of every feeder item and divides by the save's pet count, rounding
        /// down. For example, 7 items for 2 pets give 3 days. With no pets the result is -1 and
        /// nothing is divided.
        /// </summary>
        private void CalculateDaysOfFood(RoadSaveData save)
        {
            if (save.TotalPets == 0)
            {
                _daysOfFood = -1;
                return;
            }

            int food = 0;
            foreach(RuntimeItem item in _feederItems)
            {
                food += item.Quantity;
            }

            _daysOfFood = Calculator.FloorToInt((float)food / (float)save.TotalPets);
        }

        /// <summary>
        /// Reloads the feeder list from the save and recalculates the days. Because it replaces
        /// _feederItems, the sprite reflects the saved contents.
        /// </summary>
        private void CheckFeederStatus()
        {
            Entity feeder = EntityServices.FindRootEntity(Entity);
            var save = SaveServices.GetOrCreateSave();
            var library = LibraryServices.GetRoadLibrary();

            _feederItems.Clear();
            _feederItems.AddRange(save.FetchAndInitializeChestItems(library.Pets.FeederChest));

            CalculateDaysOfFood(save);

            // The empty animation plays for 0 days and for the no-pets value -1, and full plays
            // for anything above.
            if (_daysOfFood <= 0)
            {
                EntityServices.PlaySpriteAnimation(feeder, "empty");
            }
            else
            {
                EntityServices.PlaySpriteAnimation(feeder, "full");
            }
        }

        /// <summary>
        /// Returns the side asked for unless it has no enabled option, in which case it returns the
        /// other side. It does not check that the other side has options and does not assign
        /// _selectedInventory itself.
        /// </summary>
        private bool ToggleBrowsingModeIfNeeded(bool browseInventory)
        {
            if (browseInventory)
            {
                if (!_playerMenu.Options.Any(o => o.Enabled))
                {
                    browseInventory = false;
                }
            }
            else
            {
                if (!_feederMenu.Options.Any(o => o.Enabled))
                {
                    browseInventory = true;
                }
            }

            return browseInventory;
        }

        private int PlayerInventorySize(RoadSaveData save)
        {

            return Math.Max(save.InventoryLimit, _playerItems.Count);
        }

        /// <summary>
        /// The base state machine handles the message first. A time slot change then refreshes the
        /// feeder's sprite.
        /// </summary>
        protected override void OnMessage(IMessage message)
        {
            base.OnMessage(message);

            if (message is OnTimeSlotChangeMessage)
            {
                CheckFeederStatus();
            }
        }
    }
}
