/*
 * Runs the Soul tab, where soulbond abilities are assigned to six slots. Until the save marks the
 * training complete, the update does nothing and the draw shows a glitching placeholder in a
 * shorter window. Once installed, the first update fetches the soulbond list and a 6-option slot
 * menu, and one-time dialogues may play. Picking an unlocked slot sets _selectedSlot and opens a
 * second menu of soulbonds plus an empty choice; an inner loop drives that menu frame by frame
 * until a choice is cancelled. DrawSoulTab reads _selectedSlot and both menus to draw the slot
 * view and the ability modal into a mask.
 */
using Bang;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Interactions;
using Road.Services;
using Road.StateMachines.Computer;
using System.Collections.Immutable;
using System.Numerics;
using Bang.Entities;
using Road.Core.Dialogs;
using Color = Murder.Core.Graphics.Color;

namespace Road.StateMachines;

public partial class PauseMenu
{
    public IEnumerator<Wait> UpdateSoulScreen()
    {
        UiSoundDatabaseAsset sounds = LibraryServices.GetUiSoundDatabase();
        RoadSaveData save = SaveServices.GetOrCreateSave();

        if (!AreSoulBondsInstalled(save))
        {
            yield break;
        }

        // The soulbond list is fetched once per menu, so soulbonds gained while the menu is open
        // do not appear.
        if (!_soulScreenInitialized)
        {
            _soulbonds = save.FetchSoulbonds();
            _abilitiesMenu = new MenuInfo(6) { Sounds = sounds.ComputerSounds.SoulbondMenu };

            _soulScreenInitialized = true;
        }

        // Two seconds after switching to this tab, the first-visit dialogue plays. The flag is set
        // before the dialogue starts, so it plays only once.
        if (Game.NowUnscaled - _currentTabChangeTime > 2 && !save.GameplayBlackboard.OpenedCrossSoftware)
        {
            SaveServices.SetGameplayValue(nameof(GameplayBlackboard.OpenedCrossSoftware), true);
            if (TryGetTabResource(Tab.Soul) is TabResources resource)
            {
                // Dialogue progression is allowed only for as long as the talk routine runs.
                Entity.SetAllowToProgressDialogue();
                yield return Wait.ForRoutine(RoadTalkToInteraction.Talk(World, resource.Dialogues[0]));
                Entity.RemoveAllowToProgressDialogue();
            }
        }

        // A second one-time dialogue, for the first time a particular soulbond was equipped, also
        // flagged before it plays.
        if (save.GameplayBlackboard.EquippedFangSoulbondFirstTime && !save.GameplayBlackboard.CommentedEquippedFangSoulbondFirstTime)
        {
            if (TryGetTabResource(Tab.Soul) is TabResources resource)
            {
                SaveServices.SetGameplayValue(nameof(GameplayBlackboard.CommentedEquippedFangSoulbondFirstTime), true);
                Entity.SetAllowToProgressDialogue();
                yield return Wait.ForRoutine(RoadTalkToInteraction.Talk(World, resource.Dialogues[1]));
                Entity.RemoveAllowToProgressDialogue();
            }
        }

        // While a slot is open, this loop takes the input every frame. The slot grid and Main's
        // global cancel check wait until it ends, because Main waits for this routine.
        while (_selectedSlot is int selectedSlot)
        {
            // A locked slot is dropped with an error log and the loop ends without waiting a
            // frame.
            if (IsSlotLocked(selectedSlot))
            {
                _selectedSlot = null;
                _subWindowOpenTime = Game.NowUnscaled;
                GameLogger.Error("We should not be able to select a locked slot!");
            }
            else
            {
                // Every confirm first clears the slot, so picking the final empty option leaves it
                // empty.
                if (Game.Input.GridMenu(ref _selectAbilityMenu, 6, 0, _selectAbilityMenu.Length, PlayerInput.GridMenuFlags.ClampAllDirections))
                {
                    save.UnequipSoulbond(World, _selectedSlot.Value);
                    // Indices past the soulbond list, which means the empty option, play only the
                    // used sound.
                    if (_selectAbilityMenu.Selection >= 0 && _selectAbilityMenu.Selection < _soulbonds.Length)
                    {
                        SoulbondAsset soulbond = _soulbonds[_selectAbilityMenu.Selection];

                        // A new soulbond is equipped with a sound, and _buffListInitialized is
                        // cleared so the Status tab rebuilds its buff lists on its next update.
                        if (save.GetSoulbondAt(_selectedSlot.Value) != soulbond.Guid)
                        {
                            SoundServices.Play(sounds.ComputerSounds.Soulbond.FreeAbility);
                            save.EquipSoulbond(World, _selectedSlot.Value, soulbond);
                            _buffListInitialized = false;
                            if (!save.GameplayBlackboard.OpenedCrossSoftware)
                            {
                                SaveServices.SetGameplayValue(nameof(GameplayBlackboard.OpenedCrossSoftware), true);
                            }
                        }
                        else
                        {
                            SoundServices.Play(sounds.ComputerSounds.Soulbond.UsedAbility);
                        }
                    }
                    else
                    {
                        SoundServices.Play(sounds.ComputerSounds.Soulbond.UsedAbility);
                    }
                }

                // Cancel closes the ability list and stores the close time in _subWindowOpenTime.
                if (_selectAbilityMenu.Canceled)
                {
                    _selectedSlot = null;
                    _subWindowOpenTime = Game.NowUnscaled;
                    SoundServices.Play(sounds.ComputerSounds.ProgramClose);
                }

                yield return Wait.NextFrame;
            }
        }

        // Two columns over six slots, clamped at the edges.
        if (Game.Input.GridMenu(ref _abilitiesMenu, 2, 0, 6, PlayerInput.GridMenuFlags.ClampAllDirections))
        {
            if (!IsSlotLocked(_abilitiesMenu.Selection))
            {
                SoundServices.Play(sounds.ComputerSounds.Soulbond.OpenSlot);
                _selectedSlot = _abilitiesMenu.Selection;
                // One option per soulbond plus a final empty one.
                _selectAbilityMenu = new MenuInfo(_soulbonds.Length + 1)
                {
                    Sounds = sounds.ComputerSounds.SoulbondMenu
                };

                // The list opens on the soulbond currently in the slot, or on the empty option
                // when the slot holds Guid.Empty.
                Guid soulbond = save.GetSoulbondAt(_selectedSlot.Value);
                if (soulbond != Guid.Empty)
                {
                    for (int i = 0; i < _soulbonds.Length; i++)
                    {
                        if (_soulbonds[i].Guid == soulbond)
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
            }

            // Any confirm, even on a locked slot, updates _lastTimeClicked. DrawSoulTab compares
            // it with the slot menu's last successful move.
            _lastTimeClicked = Game.NowUnscaled;
        }

        yield break;
    }

    private static bool IsSlotLocked(int selectedSlot)
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        return !save.HasUnlockedSoulSlot(selectedSlot);
    }

    private bool AreSoulBondsInstalled(RoadSaveData save)
    {
        return save.GameplayBlackboard.CompletedCrossSoulbondTraining;
    }

    public void DrawSoulTab(Murder.Core.Graphics.RenderContext render, UiSkinAsset skin, RoadSaveData save)
    {
        // The window is 20 pixels wider on each side than the menu area. Without soulbonds it is
        // 40% as tall.
        IntRectangle totalRect = new IntRectangle(_totalRect.X - 20, _totalRect.Y, _totalRect.Width + 40, _totalRect.Height);

        bool soulbondsInstalled = AreSoulBondsInstalled(save);

        if (!soulbondsInstalled)
        {
            totalRect = new IntRectangle(_totalRect.X - 20, _totalRect.Y, _totalRect.Width + 40, _totalRect.Height * 0.4f);
        }

        Point innerSize = new Point(totalRect.Width - 8, totalRect.Height - 18);

        // Both masks are created on the first draw with that frame's sizes and disposed in
        // OnDestroyed. The inner mask is 8 pixels narrower and 18 shorter than the window.
        _soulbondMask ??= new Mask2D(innerSize, Palette.Colors[1]);
        _availableAbilitiesMask ??= new Mask2D(_selectAbilitySubMenuSize.X - 10, _selectAbilitySubMenuSize.Y - 20, Palette.Colors[1]);


        const float animationTime = 0.35f;
        const float moveImageTime = 1.5f;
        // The window drops in over 0.35 seconds after a tab change, and the image slides over 1.5
        // seconds.
        float ease = Calculator.ClampTime(Game.NowUnscaled - _currentTabChangeTime, animationTime);
        float positionImage = Calculator.ClampTime(Game.NowUnscaled - _currentTabChangeTime, moveImageTime);

        // The window starts 8 pixels higher and eases down into place with BackIn.
        var totalRectEasy = new IntRectangle(totalRect.X, totalRect.Y - 8 * Ease.BackIn(1 - ease), totalRect.Width, totalRect.Height);
        render.UiBatch.Draw9Slice(skin.Box.ComputerWindow, totalRectEasy, new DrawInfo(0.9f));
        Batch2D getBatch = _soulbondMask.Begin();

        Vector2 centerImage = (Vector2)(innerSize / 2f);

        if (soulbondsInstalled)
        {
            RenderServices.DrawSprite(getBatch, skin.ComputerUiSkin.FionaXRay, centerImage, new DrawInfo(0.9f), new AnimationInfo("appear", _currentTabChangeTime) { Loop = false });
            // When a click is newer than the last successful move, the slot view gets that move
            // time half a second earlier.
            LevelUpWindow.DrawChakras(
                skin,
                getBatch,
                new IntRectangle(0, 0, innerSize.X, innerSize.Y),
                _currentTabChangeTime,
                _lastTimeClicked > _abilitiesMenu.LastMovedSucessfully ? _abilitiesMenu.LastMovedSucessfully - 0.5f : _abilitiesMenu.LastMovedSucessfully,
                _abilitiesMenu.Selection,
                !_selectedSlot.HasValue,
                false
            );

            if (_selectedSlot is int selectedSlot)
            {
                LevelUpWindow.DrawAbilityModal(
                    getBatch,
                    selectedSlot,
                    innerSize,
                    _selectAbilityMenu,
                    _availableAbilitiesMask,
                    _soulbonds,
                    _subWindowOpenTime
                );
            }

            // The mask is drawn 40 pixels lower at first and eases up to 6 above its anchor over
            // the 1.5-second image time.
            _soulbondMask.End(render.UiBatch, totalRectEasy.TopLeft.ToVector2() + (Vector2)new Point(4, 14), new Vector2(0, -6 + 40 * Ease.CubeInOut(1 - positionImage)), new DrawInfo(0.7f));
            return;
        }

        // Applied on Y, this sways the image up and down by up to 80 pixels.
        var xOffset = 80 * MathF.Sin(Game.NowUnscaled * 0.2f);
        getBatch.DrawSprite(skin.ComputerUiSkin.FionaXRay, centerImage + (Vector2)new Point(0, xOffset),
            new DrawInfo(0.9f), new AnimationInfo($"glitch-{(Calculator.Blink(0.3f) ? 1 : 2)}", _currentTabChangeTime) { Loop = true }
        );

        // The warning text draws whenever any of the three blink rates is on, so it flickers
        // irregularly.
        if (Calculator.Blink(0.25f) || Calculator.Blink(0.5f) || Calculator.Blink(1))
        {
            var glitchOffset = Point.Zero;
            // The chance of a glitch swings between 0 and 10% over time. A glitch shifts the text
            // and its box by -2 to 2 pixels on each axis.
            if (Game.Random.TryWithChanceOf(MathF.Sin(Game.NowUnscaled) * 0.05f + 0.05f))
            {
                glitchOffset = new Point(Game.Random.Next(-2, 3), Game.Random.Next(-2, 3));
            }

            Point portraitSize = RenderServices.DrawText(getBatch, FontAsset.MiniMouse, "<glitch=0.15/>Synchronization incomplete:\n\nSoftware not found.", centerImage + (Vector2)glitchOffset,
                new DrawInfo(Palette.Colors[Calculator.Blink(0.1f) ? 12 : 8], 0.7f) { Origin = new Vector2(0.5f, 0.5f) });

            RenderServices.DrawRectangle(getBatch, new IntRectangle(centerImage.ToPoint() - portraitSize / 2f - new Point(2, 2) + glitchOffset, portraitSize + new Point(5, 4)), Palette.Colors[1], 0.85f);
            RenderServices.DrawRectangleOutline(getBatch, new IntRectangle(centerImage.ToPoint() - portraitSize / 2f - new Point(2, 2) + glitchOffset, portraitSize + new Point(5, 4)), Palette.Colors[12], 1, 0.83f);

        }


        _soulbondMask.End(render.UiBatch, totalRectEasy.TopLeft.ToVector2() + (Vector2)new Point(4, 14), new Vector2(0, 0), new DrawInfo(0.45f));
    }
}
