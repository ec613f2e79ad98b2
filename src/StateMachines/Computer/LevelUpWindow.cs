/*
 * Runs a fullscreen computer screen where the player manages six soul slots: a wheel of slots, a
 * grid for choosing which soulbond fills an unlocked slot, and a yes/cancel prompt for buying a
 * locked slot with gem points. UpdateImpl reads input each frame and writes changes to the save
 * through the save services. DrawImpl renders the same state, so both depend on the nullable
 * selected slot: null means the wheel has focus, and a value means a sub-screen for that slot is
 * open. Start must run before updates, because Initialize loads the soulbond list that sizes the
 * picker menu. Open and sub-window timestamps drive the grow, shrink and stagger animations.
 */
using Murder;
using Murder.Assets;
using Murder.Core;
using Murder.Core.Dialogs;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;

using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Core.Ui;
using Road.Services;

using Bang.Entities;

using System;
using System.Collections.Immutable;
using System.Linq;
using Road.Core.Input;

namespace Road.StateMachines.Computer;

/// <summary>
/// Fullscreen window with three menus that keep separate cursors, so closing a sub-screen leaves
/// the wheel cursor on the slot that was highlighted.
/// </summary>
public class LevelUpWindow : Window
{
    public override bool Fullscreen => true;

    /// <summary>
    /// Cursor over the six slots, laid out by UpdateImpl as two columns, matching the two-card rows
    /// that DrawChakras draws.
    /// </summary>
    private MenuInfo _abilitiesMenu;

    /// <summary>
    /// Picker cursor with one entry per soulbond plus a trailing empty entry that leaves the slot
    /// unequipped; it is rebuilt each time a slot is opened.
    /// </summary>
    private MenuInfo _selectAbilityMenu;

    /// <summary>
    /// Two-entry prompt where 0 is Unlock and 1 is Cancel; UpdateImpl and DrawUnlockSlot both rely
    /// on that order.
    /// </summary>
    private MenuInfo _unlockMenu;

    /// <summary>
    /// Timestamps in unscaled game time; starting at -1 puts them far in the past, so time-based
    /// checks read as long elapsed until they are set.
    /// </summary>
    private float _openTime = -1;
    /// <summary>
    /// Set whenever a slot is opened or closed; it times the unlock prompt growing and the collapse
    /// rectangle drawn after returning to the wheel.
    /// </summary>
    private float _subWindowOpenTime = -1;
    /// <summary>
    /// Set only when a slot is opened from the wheel.
    /// </summary>
    private float _confirmWindowOpenTime = -1;

    /// <summary>
    /// Sprite offsets for each slot's chakra, measured from the top center of the area given to
    /// DrawChakras and indexed by slot number, so there must be six entries to match the loop
    /// there.
    /// </summary>
    static readonly ImmutableArray<Point> _chakras = new Point[] {
        new(0, 25), // top root
        new(0, 58),// sacral root
        new(0, 98), // solar plexus root
        new(-46, 123), // heart root
        new(20, 172), // lower throat root
        new(-23, 236) // higher throat
    }.ToImmutableArray();

    /// <summary>
    /// Offscreen target that the picker grid and ability panels are drawn into before being stamped
    /// onto the modal; it is 10 pixels narrower and 20 shorter than the sub-menu size.
    /// </summary>
    private readonly Mask2D _availableAbilitiesMask;
    /// <summary>
    /// Full size of the slot sub-windows; the unlock prompt uses 30% of the height, while
    /// DrawAbilityModal sizes itself from the mask instead.
    /// </summary>
    private Point _selectAbilitySubMenuSize = new(226, 230);

    public LevelUpWindow(IntRectangle rectangle, Guid windowSkin, ComputerSounds sounds) : base(rectangle, windowSkin, sounds)
    {
        // The mask size is taken from the sub-menu size once, at construction, so later changes to
        // that field do not resize it.
        _availableAbilitiesMask = new Mask2D(_selectAbilitySubMenuSize.X - 10, _selectAbilitySubMenuSize.Y - 20, Palette.Colors[1]);
        
        // Six entries, one per slot.
        _abilitiesMenu = new(6) { Sounds = Sounds.Menu };
        // Placeholder length; Initialize replaces this menu once the soulbond list is known.
        _selectAbilityMenu = new(1) { Sounds = Sounds.Menu };
        _unlockMenu = new(2) { Sounds = Sounds.Menu };
    }

    /// <summary>
    /// Records when the window opened, which delays the first-visit talk by two seconds and times
    /// the intro animations, then loads the soulbonds.
    /// </summary>
    protected override void Start()
    {
        // Sound effect on start
        _openTime = Game.NowUnscaled;
        SoundServices.Play(Sounds.Soulbond.Open);

        // Must run before the first update, because the picker menu length depends on the soulbond
        // list it loads.
        Initialize();
    }

    /// <summary>
    /// Soulbonds offered in the picker, in menu order: picker index i maps to entry i, and index
    /// Length is the empty entry.
    /// </summary>
    ImmutableArray<SoulbondAsset> _soulbonds = ImmutableArray<SoulbondAsset>.Empty;

    /// <summary>
    /// Handles one frame of input. The story triggers run first, and each sets its save flag and
    /// returns a Talk result, so each fires once and takes that frame's input. Otherwise input goes
    /// to the screen implied by the selected slot, and the default result keeps the window open.
    /// </summary>
    protected override WindowResult UpdateImpl(Bang.World world, float deltaTime)
    {
        var uiSoundDatabase = LibraryServices.GetUiSoundDatabase();
        RoadSaveData save = SaveServices.GetOrCreateSave();

        // First time opening? Comment on the Software
        if (Game.NowUnscaled - _openTime > 2 && !save.GameplayBlackboard.OpenedCrossSoftware)
        {
            // The flag is saved before returning, so the talk is not triggered again on the next
            // frame.
            SaveServices.SetGameplayValue(nameof(save.GameplayBlackboard.OpenedCrossSoftware), true);
            // Passes the first window resource to a Talk action; because this returns, the second
            // trigger below can fire on a later frame at the earliest.
            return new(WindowAction.Talk, Resources[0]);
        }

        // First time unlocking a slot? Comment on the Software.
        if (save.GameplayBlackboard.EquippedFangSoulbondFirstTime && !save.GameplayBlackboard.CommentedEquippedFangSoulbondFirstTime)
        {
            SaveServices.SetGameplayValue(nameof(save.GameplayBlackboard.CommentedEquippedFangSoulbondFirstTime), true);
            return new(WindowAction.Talk, Resources[1]);
        }
        
        // If a slot was selected, then everything should be about that slot
        if (_selectedSlot is int selectedSlot)
        {
            // The locked state is read from the save every frame rather than cached.
            if (IsSlotLocked(selectedSlot)) // Is this an unlock screen?
            {
                if (Game.Input.HorizontalMenu(ref _unlockMenu)) // Is the player confirming? Return to the wheel
                {
                    // Only a successful purchase or choosing Cancel returns to the wheel;
                    // confirming Unlock without enough gems leaves the prompt open.
                    bool doReset = false;

                    if (_unlockMenu.Selection == 0)
                    {
                        // Make sure we have enough gems
                        if (CanAffordSelected())
                        {
                            SoundServices.Play(Sounds.Soulbond.UnlockAndEquip);
                            save.UnlockSoulSlot(selectedSlot);
                            doReset = true;
                        }
                    }
                    else
                    {
                        doReset = true;
                    }

                    if (doReset)
                    {
                        // Clearing the slot hands focus back to the wheel, and the fresh timestamp
                        // starts the collapse animation drawn by DrawImpl.
                        _selectedSlot = null;
                        _subWindowOpenTime = Game.NowUnscaled;
                    }
                }

                // Pressing the cancel button should return to the wheel screen
                if (_unlockMenu.Canceled)
                {
                    _selectedSlot = null;
                    _subWindowOpenTime = Game.NowUnscaled;
                    SoundServices.Play(Sounds.ProgramClose);
                }
            }
            else // Select ability instead
            {
                // Six columns, matching the six-per-row grid in DrawAbilityModal; the length
                // includes the trailing empty entry.
                if (Game.Input.GridMenu(ref _selectAbilityMenu, 6, 0, _selectAbilityMenu.Length, PlayerInput.GridMenuFlags.LoopX | PlayerInput.GridMenuFlags.LoopXInternal | PlayerInput.GridMenuFlags.LoopY | PlayerInput.GridMenuFlags.LoopYInternal)) // Is the player confirming?
                {
                    // The slot is cleared on every confirm, so picking the empty entry, whose
                    // index equals the soulbond count, leaves the slot unequipped.
                    save.UnequipSoulbond(world, _selectedSlot.Value);

                    // The range check keeps the empty entry from indexing past the soulbond list.
                    if (_selectAbilityMenu.Selection >= 0 && _selectAbilityMenu.Selection < _soulbonds.Length)
                    {
                        var soulbond = _soulbonds[_selectAbilityMenu.Selection];
                        // Compared after the unequip call; on a match, only the in-use sound plays
                        // and nothing is equipped.
                        if (save.GetSoulbondAt(_selectedSlot.Value) != soulbond.Guid)
                        {
                            SoundServices.Play(Sounds.Soulbond.FreeAbility);
                            save.EquipSoulbond(world, _selectedSlot.Value, soulbond);
                        }
                        else
                        {
                            SoundServices.Play(Sounds.Soulbond.UsedAbility);
                        }
                    }
                }

                // Pressing the cancel button should return to the wheel screen
                if (_selectAbilityMenu.Canceled)
                {
                    _selectedSlot = null;
                    _subWindowOpenTime = Game.NowUnscaled;
                    SoundServices.Play(Sounds.ProgramClose);
                }
            }
        }
        else // displaying the six chakras
        {
            // Cancel is checked before the grid menu runs, so on the wheel it closes the whole
            // window.
            if (Game.Input.Pressed(InputButtons.Cancel)) // Go back to the Computer
            {
                return new(WindowAction.Close);
            }

            // Have we selected a slot?
            if (Game.Input.GridMenu(ref _abilitiesMenu, 2, 0, 6, PlayerInput.GridMenuFlags.LoopX | PlayerInput.GridMenuFlags.LoopXInternal | PlayerInput.GridMenuFlags.LoopY | PlayerInput.GridMenuFlags.LoopYInternal))
            {
                SoundServices.Play(Sounds.Soulbond.OpenSlot);
                // Must be set before CanAffordSelected below, which reads this field.
                _selectedSlot = _abilitiesMenu.Selection;

                // Rebuilt for each slot so the cursor starts on what the slot holds: the equipped
                // soulbond's index, or the trailing empty entry for an empty slot. If the equipped
                // id is not in the list, the new menu keeps its default selection.
                _selectAbilityMenu = new(_soulbonds.Length + 1) { Sounds = Sounds.Menu };
                var equippedId = save.GetSoulbondAt(_selectedSlot.Value);
                if (equippedId != Guid.Empty)
                {
                    // Find where the soulbond ID resides on the wheel
                    for (int i = 0; i < _soulbonds.Length; i++)
                    {
                        if (_soulbonds[i].Guid == equippedId)
                        {
                            _selectAbilityMenu.Select(i);
                            break;
                        }
                    }
                }
                else
                {
                    _selectAbilityMenu.Select(_selectAbilityMenu.Length - 1);
                }

                _subWindowOpenTime = Game.NowUnscaled;
                _confirmWindowOpenTime = Game.NowUnscaled;
                // The prompt cursor starts on Unlock only when the price is covered, and on Cancel
                // otherwise.
                _unlockMenu.Select(CanAffordSelected() ? 0 : 1);
            }
        }

        // The default result keeps the window open.
        return new();
    }

    /// <summary>
    /// Null while the wheel has focus, and a slot index from 0 to 5 while a sub-screen is open;
    /// both update and draw branch on it.
    /// </summary>
    private int? _selectedSlot;
    /// <summary>
    /// Static and read straight from the save, so the static DrawChakras can call it for each slot.
    /// </summary>
    private static bool IsSlotLocked(int selectedSlot) => !SaveServices.GetOrCreateSave().HasUnlockedSoulSlot(selectedSlot);

    /// <summary>
    /// Draws the title, backdrop sprite and slot wheel every frame, then the sub-screen for the
    /// selected slot, or the collapse animation after one closes.
    /// </summary>
    protected override void DrawImpl(Batch2D batch)
    {
        var save = SaveServices.GetOrCreateSave();

        var skin = LibraryServices.GetUiSkin();
        var computerSkin = skin.ComputerUiSkin;

        Point header = Rectangle.TopCenter.ToPoint() + new Point(-4, 0);
        Point headerSize = RenderServices.DrawText(batch, FontAsset.Tiny5,
            "C.R.O.S.S. SOUL RECONFIGURATION SOFTWARE", header + new Point(0, 2),
            new DrawInfo(Palette.Colors[4], 0.8f)
            {
                Origin = new(0.5f, 0f)
            });

        // The plate is centered under the title and 20 pixels wider than the measured text.
        RenderServices.Draw9Slice(batch, computerSkin.SlantedHeader, IntRectangle.CenterRectangle(header + new Point(0, 6), headerSize.X + 20, 12), new DrawInfo(1), AnimationInfo.Default);


        Point fionaOffset = Rectangle.Center.ToPoint() + new Point(-8, -8);
        // The non-looping appear animation starts at the window open time.
        RenderServices.DrawSprite(batch, computerSkin.FionaXRay, fionaOffset, new DrawInfo(1), new AnimationInfo("appear", _openTime) { Loop = false });

        // Draw chakras around
        DrawChakras(skin, batch, new(-8, 7, Rectangle.Width, Rectangle.Height), _openTime, _abilitiesMenu.LastMovedSucessfully, _abilitiesMenu.Selection, !_selectedSlot.HasValue, canUnlock: true);

        var now = Game.NowUnscaled;
        var openTime = _openTime;

        if (_selectedSlot is int selectedSlot)
        {
            if (!IsSlotLocked(selectedSlot))
            {
                // The grow timing passed here is the window open time, not the sub-window time.
                DrawAbilityModal(batch, selectedSlot, Rectangle.Size, _selectAbilityMenu, _availableAbilitiesMask, _soulbonds, _openTime);
            }
            else if (!DrawUnlockSlot(batch, selectedSlot))
            {
                var t = Game.NowUnscaled - _confirmWindowOpenTime;
                var smooth = t.ClampTime(0.15f, EaseKind.CubeOut);
                if (smooth < 1 && smooth >= 0)
                {
                    var submenu = IntRectangle.CenterRectangle(Rectangle.CenterPoint, _selectAbilitySubMenuSize.X, _selectAbilitySubMenuSize.Y * (1 - smooth) * 0.25f);
                    RenderServices.DrawRectangle(batch, submenu, Palette.Colors[2], 0.3f);
                }
            }
        }

        if (!_selectedSlot.HasValue)
        {
            var t = Game.NowUnscaled - _subWindowOpenTime;
            var smooth = t.ClampTime(0.15f, EaseKind.CubeOut);
            if (smooth >= 0)
            {
                if (_selectedSlot.HasValue && IsSlotLocked(_selectedSlot.Value))
                {
                    var submenu = IntRectangle.CenterRectangle(Rectangle.CenterPoint, _selectAbilitySubMenuSize.X, _selectAbilitySubMenuSize.Y * (1 - smooth));
                    RenderServices.DrawRectangle(batch, submenu, Palette.Colors[2], 0.5f);
                }
                else
                {

                    // The placeholder shrinks from a quarter of 230, about 57 pixels, to 0 as
                    // smooth eases from 0 to 1 over 0.15 seconds after the sub-screen closes.
                    var submenu = IntRectangle.CenterRectangle(Rectangle.CenterPoint, _selectAbilitySubMenuSize.X, _selectAbilitySubMenuSize.Y * (1 - smooth) * 0.25f);
                    RenderServices.DrawRectangle(batch, submenu, Palette.Colors[2], 0.5f);
                }
            }
        }
    }

    /// <summary>
    /// Returns false when no slot is selected. Otherwise it compares gem points with the slot's
    /// library price, and equality counts: 5 gems buy a slot priced at 5.
    /// </summary>
    private bool CanAffordSelected()
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        if (_selectedSlot is int selectedSlot)
        {
            int unlockPrice = LibraryServices.GetRoadLibrary().SoulbondInfo.GetSlotPrice(selectedSlot);

            if (save.GemPoints >= unlockPrice)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Draws the unlock prompt in stages as scaleT eases over 0.25 seconds from the sub-window
    /// time: a dimming overlay and a growing box first, the header once past 0.5, and the price and
    /// buttons from 0.9.
    /// </summary>
    private bool DrawUnlockSlot(Batch2D batch, int selectedSlot)
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();

        var skin = LibraryServices.GetUiSkin().ComputerUiSkin;

        var openTime = _subWindowOpenTime;
        var t = Game.NowUnscaled - openTime;
        var scaleT = t.ClampTime(0.25f, EaseKind.CubeOut);
        if (scaleT <= 0)
        {
            return true;
        }
        RenderServices.DrawRectangle(batch, Rectangle, Palette.Colors[1] * 0.45f * scaleT, 0.51f);
        // At full scale the box is 226 by 69 pixels, which is 30% of 230, centered in the window.
        var submenu = IntRectangle.CenterRectangle(Rectangle.CenterPoint, _selectAbilitySubMenuSize.X, _selectAbilitySubMenuSize.Y * scaleT * 0.3f);

        RenderServices.DrawRectangle(batch, submenu, Palette.Colors[2], 0.5f);
        RenderServices.DrawRectangleOutline(batch, submenu.Expand(1), Palette.Colors[1], 1, 0.5f);

        if (scaleT > 0.5f)
        {
            var header = new IntRectangle(submenu.TopLeft, new Point(submenu.Width, 10));
            RenderServices.DrawRectangle(batch, header, Palette.Colors[7], 0.46f);
            RenderServices.DrawText(batch, FontAsset.Tiny5, "Slot is locked", header.Center, new(Palette.Colors[1], 0.45f) { Origin = new(0.5f, 0.5f) });

            if (scaleT >= 0.9f)
            {
                // header
                RenderServices.DrawText(batch, FontAsset.Tiny5, "Unlock this ability slot?", submenu.TopLeft + new Point(5, 15), new DrawInfo(Palette.Colors[4], 0.45f));

                // The gem box is 60 by 24, centered horizontally and placed below the header near
                // the middle of the box.
                var gem = new IntRectangle(submenu.TopCenter.Point() + new Point(-30, header.Height + submenu.Height / 2 - 18), new Point(60, 24));
                RenderServices.DrawRectangle(batch, gem, Palette.Colors[1]);
                var gemCenter = gem.TopLeft + new Point(gem.Width / 2, 8);
                var gemText = gem.TopLeft + new Point(gem.Width / 2, gem.Height / 2 + 2);
                var unlockPrice = LibraryServices.GetRoadLibrary().SoulbondInfo.GetSlotPrice(selectedSlot);
                // Shown as current gems over price, for example 3/10.
                RenderServices.DrawText(batch, FontAsset.Tiny5, $"{save.GemPoints}/{unlockPrice}", gemText, new(Palette.Colors[4], 0.45f) { Origin = new(0.5f, 0) });
                RenderServices.DrawSprite(batch, skin.gem, gemCenter, new(0.45f));
                RenderServices.DrawRectangleOutline(batch, gem, Palette.Colors[4], 1, 0.45f);

                bool canAfford = CanAffordSelected();
                // Each button is half the box width less 5, which is 226/2 - 5 = 108 pixels,
                // leaving room for the 4-pixel margin and the 2-pixel gap.
                int halfRectangle = submenu.Width / 2 - 5;
                int confirm = (int)_unlockMenu.Selection;
                IntRectangle yesBox = new(submenu.BottomLeft + new Point(4, -15), new Point(halfRectangle, 12));
                RenderServices.DrawRectangle(batch, yesBox, Palette.Colors[3], 0.45f);
                // The Unlock label uses a dimmer color when gems fall short, but it stays
                // selectable.
                RenderServices.DrawText(batch, FontAsset.Tiny5, "Unlock", yesBox.Center, new(Palette.Colors[canAfford ? 1 : 2], 0.45f) { Origin = new(0.5f, 0.5f) });

                IntRectangle noBox = new(yesBox.TopRight + new Point(2, 0), new Point(halfRectangle, 12));
                RenderServices.DrawRectangle(batch, noBox, Palette.Colors[3], 0.45f);
                RenderServices.DrawText(batch, FontAsset.Tiny5, "Cancel", noBox.Center, new(Palette.Colors[1], 0.45f) { Origin = new(0.5f, 0.5f) });

                var moveT = Game.NowUnscaled - _unlockMenu.LastMoved;
                var easedT = moveT.ClampTime(0.15f);
                // Because Unlock is 0 and Cancel is 1, remapping eased progress between the
                // previous and current selection gives the blend between the two boxes, so moving
                // from Unlock to Cancel slides the outline from the yes box to the no box over
                // 0.15 seconds.
                var normalizedT = Calculator.Remap(easedT, _unlockMenu.PreviousSelection, _unlockMenu.Selection);
                var sizzleOffset = System.Numerics.Vector2.Lerp(yesBox.TopLeft, noBox.TopLeft, Ease.QuadInOut(normalizedT)).ToPoint();
                RenderServices.DrawRectangleOutline(batch, new IntRectangle(sizzleOffset.X, sizzleOffset.Y, yesBox.Width, yesBox.Height), Palette.Colors[7], 1, 0.44f);
            }
        }

        return true;
    }

    /// <summary>
    /// Static renderer for the soulbond picker; apart from save and skin lookups, all state comes
    /// from parameters. The frame grows over 0.25 seconds from openTime, and only once it is fully
    /// open are the grid and panels drawn into the mask and stamped inside the frame.
    /// </summary>
    public static void DrawAbilityModal(
        Batch2D batch,
        int selectedSlot,
        Point size,
        MenuInfo selectAbilityMenu,
        Mask2D availableAbilitiesMask,
        ImmutableArray<SoulbondAsset> soulbonds,
        float openTime)
    {
        var save = SaveServices.GetOrCreateSave();
        var skin = LibraryServices.GetUiSkin().ComputerUiSkin;

        // The frame is the mask plus 3 pixels on each side, with 16 extra pixels of height that
        // leave room for the header.
        Point submenuSize = new(availableAbilitiesMask.Size.X + 6, availableAbilitiesMask.Size.Y + 16);

        var openT = Game.NowUnscaled - openTime;
        var sizingT = openT.ClampTime(0.25f, EaseKind.CubeOut);
        RenderServices.DrawRectangle(batch, new(0, 0, size.X, size.Y), Palette.Colors[1] * 0.45f, 0.51f);
        // Centered 6 pixels below the middle of the given size.
        var submenu = IntRectangle.CenterRectangle((size / 2 + new Point(0, 6)), submenuSize.X, submenuSize.Y * sizingT);

        RenderServices.DrawRectangle(batch, submenu, Palette.Colors[3], 0.5f);
        RenderServices.DrawRectangleOutline(batch, submenu.Expand(1), Palette.Colors[1], 1, 0.5f);

        var header = new IntRectangle(submenu.TopLeft, new Point(submenu.Width, 10));
        RenderServices.DrawRectangle(batch, header, Palette.Colors[7], 0.46f);
        RenderServices.DrawText(batch, FontAsset.Tiny5, "Reconfigure slot", header.Center, new(Palette.Colors[1], 0.45f) { Origin = new(0.5f, 0.5f) });


        // While the frame is still opening, a plain rectangle grows in place of the mask contents.
        if (sizingT >= 1)
        {
            // Populate submenu
            {
                // clear: true wipes what was drawn earlier in the mask.
                var mask = availableAbilitiesMask.Begin(clear: true);
                // Draw an option grid with all the available soulbonds
                for (int i = 0; i < selectAbilityMenu.Length; i++)
                {
                    // Six cells per row, matching the six columns UpdateImpl passes to GridMenu.
                    int length = 6;
                    Point ability = new(i % length, i / length);

                    bool selected = selectAbilityMenu.Selection == i;
                    // Cells are 30 pixels wide on a 35-pixel pitch from a 5-pixel margin; index 7
                    // is column 1, row 1, at (40, 40).
                    var wheelItem = new Rectangle(ability.X * 35 + 5, ability.Y * 35 + 5, 30, 30).ToIntRectangle();
                    if (selected)
                    {
                        RenderServices.DrawRectangleOutline(mask, new Rectangle(wheelItem.X - 1, wheelItem.Y - 1, wheelItem.Width + 1, wheelItem.Height + 1).ToIntRectangle(), Palette.Colors[7], 2, 0.45f);
                    }
                    RenderServices.DrawRectangleOutline(mask, wheelItem, Palette.Colors[3], 1, 0.5f);

                    // The trailing empty entry has an index past the list, so it shows only an
                    // outline.
                    if (i < soulbonds.Length)
                    {
                        var entry = soulbonds[i];
                        if (entry.TryFetchBuff() is BuffAsset buff)
                        {
                            RenderServices.DrawPortrait(mask, buff.BuffIcon, wheelItem.CenterPoint, new(0.5f)
                            {
                                Origin = new(0)
                            });
                        }
                    };
                }

                int offsetX = 4;
                int abilityDescriptionTop = 115;
                int descriptionHeight = 72;
                // The first panel shows what the slot holds now, read from the save rather than
                // from the menu.
                var equippedAbility = new IntRectangle(offsetX, abilityDescriptionTop, 166, descriptionHeight);

                RenderServices.DrawRectangle(mask, equippedAbility, Palette.Colors[1] * 0.5f, 0.4f);
                RenderServices.DrawRectangleOutline(mask, equippedAbility, Palette.Colors[7], 1, 0.5f);
                var soulbondGuid = save.GetSoulbondAt(selectedSlot);
                // Empty or unknown soulbond ids fall back to the "Not found" text.
                if (soulbondGuid is var g && g != Guid.Empty && Game.Data.TryGetAsset<SoulbondAsset>(g) is SoulbondAsset sbond)
                {
                    DrawAbilityDescription(mask, sbond, equippedAbility, sort: 0.45f);
                }
                else
                {
                    RenderServices.DrawText(mask, FontAsset.Tiny5, $"Not found", equippedAbility.TopLeft.ToVector2() + new System.Numerics.Vector2(2, 2), equippedAbility.Width - 2, new DrawInfo(Palette.Colors[7], 0.45f));
                }


                int moveDescriptionX = offsetX + 40;
                // The second panel is offset 40 pixels right and 15 down, and shows the
                // highlighted entry with an equipped tag.
                var abilityToMove = new IntRectangle(moveDescriptionX, abilityDescriptionTop + 15, 166, descriptionHeight);
                RenderServices.DrawRectangle(mask, abilityToMove, Palette.Colors[1], 0.4f);
                RenderServices.DrawRectangleOutline(mask, abilityToMove, Palette.Colors[7], 1, 0.35f);
                if (selectAbilityMenu.Selection < soulbonds.Length)
                {
                    DrawAbilityDescription(mask, soulbonds[selectAbilityMenu.Selection], abilityToMove, sort: 0.35f, displayEquipped: true);
                }
                else
                {
                    // Placeholder label for the empty entry.
                    RenderServices.DrawText(mask, FontAsset.Tiny5, "0x000000", abilityToMove.TopLeft.ToVector2() + new System.Numerics.Vector2(2, 2), abilityToMove.Width - 2, new DrawInfo(Palette.Colors[7], 0.35f));
                }

                // The mask contents are placed 3 pixels right and 13 down from the frame's corner,
                // inside the border and below the 10-pixel header.
                availableAbilitiesMask.End(batch, submenu.TopLeft + new Point(3, 13), new DrawInfo(0.45f));
            }
        }
        else
        {
            RenderServices.DrawRectangle(batch, new IntRectangle(submenu.TopLeft + new Point(5, 15), new((float)availableAbilitiesMask.Size.X, (float)availableAbilitiesMask.Size.Y * sizingT)), Palette.Colors[1], sort: 0.36f);
        }
    }

    /// <summary>
    /// Draws a soulbond's name bar, then its giver's portrait and description. It draws nothing
    /// when the soulbond has no buff, and only the name when no NPC profile matches UnlockedBy.
    /// </summary>
    public static void DrawAbilityDescription(Batch2D mask, SoulbondAsset soulbond, IntRectangle box, float sort, bool displayEquipped = false)
    {
        if (soulbond.TryFetchBuff() is not BuffAsset buff)
        {
            return;
        }

        string text = buff.LocalizedBuffName;
        // Any result other than -1 counts as equipped.
        int equippedId = SaveServices.GetOrCreateSave().IsSoulbondEquipped(soulbond.Guid);
        if (displayEquipped && equippedId != -1)
        {
            text += " (equipped)";
        }

        var textSize = RenderServices.DrawText(mask, FontAsset.Tiny5, text, box.TopLeft + new Point(2, 2), new DrawInfo(Palette.Colors[1], sort));
        // The highlight bar behind the name is sized from the measured text height.
        RenderServices.DrawRectangle(mask, new Rectangle(box.TopLeft, new(box.Width, textSize.Y + 1)), Palette.Colors[7], 0.35f);

        var copyOffset = new System.Numerics.Vector2(70, (textSize.Y + 2));
        // The description starts 70 pixels right of the box edge, leaving the left side for the
        // portrait, and sits just below the name, with a 5-pixel margin at the right and bottom.
        IntRectangle copyDescBox = new(box.X + copyOffset.X, box.Y + copyOffset.Y, box.Width - copyOffset.X - 5, box.Height - copyOffset.Y - 5);

        var buffTraits = LibraryServices.TryGetNpcProfile(soulbond.UnlockedBy);
        if (buffTraits is not null)
        {
            var desc = buff.LocalizedBuffDescription ?? string.Empty;
            RenderServices.DrawPortrait(mask, buffTraits.ComputerPortrait, box.TopLeft + new Point(2, textSize.Y), new(sort));
            RenderServices.DrawText(mask, FontAsset.Tiny5, desc, copyDescBox.TopLeft + new System.Numerics.Vector2(2, 2), copyDescBox.Width - 2, new DrawInfo(Palette.Colors[7], sort));
        }
    }

    /// <summary>
    /// Loads the soulbond list from the save and sizes the picker to it plus the empty entry; Start
    /// calls this.
    /// </summary>
    private void Initialize()
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        _soulbonds = save.FetchSoulbonds();

        _selectAbilityMenu = new(_soulbonds.Length + 1) { Sounds = Sounds.Menu };
    }

    /// <summary>
    /// Draws the six slot cards and their chakra sprites within area. Cards open one after another,
    /// each 0.25 seconds after the previous one, starting 0.75 seconds after openTime. The selected
    /// card gets a wobbling three-segment link to its chakra and, when drawTooltip is set, a
    /// tooltip. Locked cards show a lock and a placeholder label. canUnlock changes the highlight
    /// color of a locked selection and, when true, hides its tooltip.
    /// </summary>
    public static void DrawChakras(UiSkinAsset skin, Batch2D batch, IntRectangle area, float openTime, float moveMenuTime, int selectedChakra, bool drawTooltip, bool canUnlock)
    {
        // Sizzle in sizzle out
        var t = Game.NowUnscaled - openTime - 0.8f;
        _ = t.ClampTime(1f);

        var computerSkin = skin.ComputerUiSkin;

        var save = SaveServices.GetOrCreateSave();
        for (int i = 0; i < 6; i++)
        {
            // Column index, 0 or 1; the row is computed next, so slot 3 is in the right column of
            // the second row.
            var chakraPerRow = i % 2;
            var chakraColumn = (i / 2f).FloorToInt();

            var staggerOpen = openTime + 0.75f + (i * 0.25f) - Game.NowUnscaled;
            float time = staggerOpen.ClampTime(0, 0.25f);

            if (time != 0)
            {
                // Left cards sit 8 pixels inside the area and right cards 8 from its far edge,
                // since their x adds the width minus the 63-pixel card and 8; rows are 78 pixels
                // apart, and the height grows to 73 with the eased time.
                var rect = new IntRectangle(
                    area.X + 8 + chakraPerRow * (area.Width - 63 - 8), area.Y + 8 + chakraColumn * 78,
                    63, 73 * Ease.QuadOut(time));
                bool selected = selectedChakra == i;

                bool localLocked = IsSlotLocked(i);
                // A brief filled flash near the end of each card's opening.
                if (time > 0.85f && time < 1)
                {
                    RenderServices.DrawRectangle(batch, rect, Palette.Colors[4], sort: 0.82f);
                    // Chakra sprites sit at their offset from the top center of area.
                    RenderServices.DrawSprite(batch, computerSkin.Chakra, _chakras[i].ToVector2() + new System.Numerics.Vector2(area.X + area.Width / 2, area.Y), new DrawInfo(0.8f), new AnimationInfo(selected ? "on" : "off", moveMenuTime));
                }
                else
                {
                    if (selected)
                    {
                        // Turn the chakra on
                        if (localLocked)
                        {
                            RenderServices.DrawSprite(batch, computerSkin.Chakra, _chakras[i].ToVector2() + new System.Numerics.Vector2(area.X + area.Width / 2, area.Y), new DrawInfo(0.75f), new AnimationInfo("locked", moveMenuTime) { Loop = false });
                        }
                        else
                        {
                            RenderServices.DrawSprite(batch, computerSkin.Chakra, _chakras[i].ToVector2() + new System.Numerics.Vector2(area.X + area.Width / 2, area.Y), new DrawInfo(0.75f), new AnimationInfo("on", moveMenuTime) { Loop = false });
                        }

                        // Connect with a visual effect
                        var from = (chakraPerRow % 2 == 0 ? rect.TopRight : rect.TopLeft).ToVector2() + new System.Numerics.Vector2(0, 2);
                        // The link starts at the card corner that faces the center, which is top
                        // right for left cards and top left for right cards.
                        var to = (_chakras[i].ToVector2() + new System.Numerics.Vector2(area.X + area.Width / 2, area.Y));

                        // The midpoints at one and two thirds circle around their resting points
                        // with radii 3 and 5 at different speeds, which makes the link wobble.
                        var fromTo0 = System.Numerics.Vector2.Lerp(from, to, 0.33f) + new System.Numerics.Vector2(MathF.Sin(Game.NowUnscaled + 1), MathF.Cos(Game.NowUnscaled + 1)) * 3;
                        var fromTo1 = System.Numerics.Vector2.Lerp(from, to, 0.66f) + new System.Numerics.Vector2(MathF.Sin(Game.NowUnscaled * 2), MathF.Cos(Game.NowUnscaled * 2)) * 5;

                        var t2 = Game.NowUnscaled - moveMenuTime;
                        float connectT = t2.ClampTime(0.8f);
                        // Line width and color ramp up over the 0.8 seconds after the cursor last
                        // moved, reaching width 2.
                        var size = Calculator.Remap(connectT, 0, 2);

                        // size/2 runs from 0 to 1 and blends from the base color to the highlight;
                        // a locked slot uses color 12 only when canUnlock is false.
                        Color color = Color.Lerp(Palette.Colors[localLocked ? 1 : 3], Palette.Colors[localLocked && !canUnlock ? 12 : 7], size / 2);
                        RenderServices.DrawLine(batch, from, fromTo0, color, size, 0.8f);
                        RenderServices.DrawLine(batch, fromTo0, fromTo1, color, size, 0.8f);
                        RenderServices.DrawLine(batch, fromTo1, to, color, size, 0.8f);
                        RenderServices.DrawRectangleOutline(batch, rect, Palette.Colors[localLocked && !canUnlock ? 12 : 7], 1, 0.8f);
                    }
                    else
                    {
                        RenderServices.DrawSprite(batch, computerSkin.Chakra, _chakras[i].ToVector2() + new System.Numerics.Vector2(area.X + area.Width / 2, area.Y), new DrawInfo(0.8f), new AnimationInfo("off"));
                        RenderServices.DrawRectangleOutline(batch, rect, Palette.Colors[localLocked ? 2 : 3], 1, 0.8f);
                    }

                    if (localLocked)
                    {
                        // The placeholder label numbers slots from 1, so slot 0 reads 0x000001.
                        RenderServices.DrawText(batch, FontAsset.Tiny5, $"<glitch=0.2{i}>0x00000{i + 1}</glitch>", rect.TopLeft.ToVector2() + new System.Numerics.Vector2(2, 2), new DrawInfo(Palette.Colors[selected ? 3 : 1], depth: 0.75f));
                        RenderServices.DrawSprite(batch, computerSkin.Lock, rect.CenterPoint + new Point(0, 4), new DrawInfo(0.8f), AnimationInfo.Default);
                        RenderServices.DrawRectangle(batch, new Rectangle(rect.TopLeft, new(rect.Width, 10)), Palette.Colors[selected ? (canUnlock ? 7 : 12) : 2], sort: 0.75f);

                        // Inside this branch the slot is locked, so the tooltip appears only when
                        // canUnlock is false.
                        if (selected && drawTooltip && !((canUnlock && localLocked)))
                        {
                            DrawAbilityTooltip(skin, batch, true, i, moveMenuTime, rect, null);
                        }
                    }
                    else
                    {
                        RenderServices.DrawRectangle(batch, new Rectangle(rect.TopLeft, new(rect.Width, 10)), Palette.Colors[selected ? 7 : 3], sort: 0.75f);

                        string buffName;
                        BuffAsset? buff = null;
                        var soulbondGuid = save.GetSoulbondAt(i);
                        // Empty or unknown ids fall back to a numbered placeholder label, and a
                        // soulbond without a buff shows ???.
                        if (soulbondGuid is var g && g != Guid.Empty && Game.Data.TryGetAsset<SoulbondAsset>(g) is SoulbondAsset sbond)
                        {
                            var buffTraits = LibraryServices.TryGetNpcProfile(sbond.UnlockedBy);
                            if (buffTraits is not null)
                            {
                                RenderServices.DrawPortrait(batch, buffTraits.ComputerPortrait, rect.TopLeft.ToVector2() + new System.Numerics.Vector2(0, 9), new(0.8f));
                            }
                            buff = sbond.TryFetchBuff();
                            buffName = buff?.LocalizedBuffName ?? "???";
                        }
                        else
                        {
                            buffName = $"0x00000{i + 1}";
                        }

                        // For unlocked slots the buff is passed through even when it is null.
                        if (selected && drawTooltip)
                        {
                            DrawAbilityTooltip(skin, batch, false, i, moveMenuTime, rect, buff);
                        }
                        RenderServices.DrawText(batch, FontAsset.Tiny5, buffName, rect.TopLeft.ToVector2() + new System.Numerics.Vector2(2, 2), new DrawInfo(Palette.Colors[1], depth: 0.75f));

                    }
                }
            }
        }
    }

    /// <summary>
    /// Draws a slot's tooltip 0.7 seconds after the cursor last moved, growing over 0.2 seconds
    /// from 100 by 12 to 160 by 60. Unlocked slots without a buff get none. Placement depends on
    /// the slot index, and locked slots use the error box skin with a fixed unlock hint.
    /// </summary>
    public static void DrawAbilityTooltip(UiSkinAsset skin, Batch2D batch, bool locked, int i, float moveMenuTime, IntRectangle box, BuffAsset buff)
    {
        if (buff is null && !locked)
        {
            return;
        }

        var t = Game.NowUnscaled - moveMenuTime - 0.7f;
        var smoothT = t.ClampTime(0.2f);
        if (smoothT > 0) // draw box
        {
            var size = new Point(100 + 60 * Ease.CubeInOut(smoothT), 12 + 48 * Ease.CubeInOut(smoothT));

            var rightTooltip = new IntRectangle(box.Right - 15, box.Bottom + 40, size.X, size.Y);
            var belowTooltip1 = new IntRectangle(box.Right - 165, box.Bottom + 80, size.X, size.Y);
            var belowTooltip2 = new IntRectangle(box.Right + 65, box.Bottom + 10, size.X, size.Y);
            var farLeft = new IntRectangle(box.Left - 185, box.Top - 70, size.X, size.Y);
            var exactlyHigh = new IntRectangle(box.Right - 50, box.Top - 90, size.X, size.Y);
            var farAbove = new IntRectangle(box.Right + 5, box.Top, size.X, size.Y);

            // Each slot index has a fixed spot around its card; slots 3 and 5 share one, and
            // indices outside 0 to 5 take the last.
            IntRectangle tooltip = i switch
            {
                0 => (rightTooltip),
                1 => (belowTooltip1),
                2 => (belowTooltip2),
                3 or 5 => (farLeft),
                4 => (exactlyHigh),
                _ => (farAbove),
            };

            RenderServices.Draw9Slice(batch, locked ? skin.Box.DigitalError : skin.Box.Digital, tooltip, new DrawInfo(0.35f));
            RenderServices.DrawRectangle(batch, new Rectangle(tooltip.X + 3, tooltip.Y + 3, tooltip.Width - 6, tooltip.Height - 6), Palette.Colors[1], sort: 0.38f);


            if (buff?.LocalizedBuffDescription is var g && g is LocalizedString buffDescription)
            {
                // The description waits until the box is fully grown, while the locked hint shows
                // as soon as the box appears.
                if (smoothT >= 1)
                {
                    RenderServices.DrawText(batch, FontAsset.Tiny5, buffDescription, tooltip.TopLeft.ToVector2() + new System.Numerics.Vector2(5, 15), tooltip.Width - 10, new DrawInfo(Palette.Colors[3], depth: 0.25f));
                }
            }
            else if (locked)
            {
                RenderServices.DrawText(batch, FontAsset.Tiny5, $"Open <c=#{Palette.Colors[7]}>SOUL Software</c> at your computer to unlock this slot.", tooltip.TopLeft.ToVector2() + new System.Numerics.Vector2(5, 15), tooltip.Width - 12, new DrawInfo(Palette.Colors[2], depth: 0.25f));
            }
        }
    }
}
