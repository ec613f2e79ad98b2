/*
 * Shows a two-option work prompt built from an entity's dialogue choice, with an NPC's
 * work-clothes portrait. The player picks an option with the vertical axis and must hold one input
 * for more than a second to confirm it. The loop in ShowUp writes the selection and hold start
 * time, and Draw reads them to fill a progress bar behind the highlighted option. When the hold
 * completes, the UI closes in timed steps, the pick is sent back to the choice entity, and the
 * machine stops.
 */
using Bang.Entities;
using Murder.Core.Dialogs;
using Murder.Core.Input;
using Murder.Services;
using System.Collections.Generic;
using System.Numerics;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Utilities.Attributes;
using Murder.Utilities;
using Murder.Core;
using Road.Services;
using Murder;
using Bang.StateMachines;
using Murder.Core.Sounds;
using Road.Core;
using Murder.Services.Info;
using Road.Assets;

namespace Road.StateMachines;

/// <summary>
/// Menu that asks if you want to do the work and has a timer the player needs to hold to be able to leave.
/// </summary>
[RuntimeOnly]
public class LunaJob : CutsceneStateMachine
{
    /// <summary>
    /// Seconds the confirm input must be held; it is also the length of the fill bar's ease.
    /// </summary>
    private static readonly float _maxHoldTime = 1; 
    private readonly Entity? _target;
    private float _open = 0;
    /// <summary>
    /// Unscaled time the hold began, or -1 when nothing is being held.
    /// </summary>
    private float _heldSince = -1;
    private readonly string _title = string.Empty;
    private MenuInfo _menu = new();
    private float _close = float.MaxValue;
    private Portrait _fullBodyPortrait = new();

    public LunaJob()
    {
        // Without a choice entity, ShowUp finds no target and stops at once.
        State(ShowUp);
    }

    /// <summary>
    /// Takes the title and the options from the entity's choice line, and keeps the entity to
    /// answer it later.
    /// </summary>
    public LunaJob(Entity choiceEntity) : this()
    {
        ChoiceLine choice = choiceEntity.GetChoice().Choice;

        _target = choiceEntity;
        _title = choice.Title;
        _menu = MenuServices.CreateMenuInfo(choice.Choices, 4);
    }

    private IEnumerator<Wait> ShowUp() 
    {
        if (_target is null)
        {
            yield return Wait.Stop;
            yield break;
        }

        OpenUi();

        UiSoundDatabaseAsset sounds = LibraryServices.GetUiSoundDatabase();
        while (true)
        {
            // When button 105 is up, the hold is cancelled, and its looping sound is stopped only
            // if a hold was running.
            if (!Game.Input.Down(105))
            {
                if (_heldSince != -1)
                {
                    SoundServices.Stop(sounds.DialogueSounds.SelectChoiceHold, true);
                }

                _heldSince = -1;
            }

            // A new press restarts the timer and starts the hold sound with persistent properties,
            // so it keeps playing until one of the Stop calls ends it.
            if (Game.Input.Pressed(105))
            {
                _heldSince = Game.NowUnscaled;
                SoundServices.Play(sounds.DialogueSounds.SelectChoiceHold, SoundLayer.Any, SoundProperties.Persist);
            }

            VirtualAxis axis = Game.Input.GetAxis(101);
            if (axis.Pressed)
            {
                // Up or neutral (Y ≥ 0) selects index 1, and down selects index 0. Changing the
                // option cancels a hold in progress, so the bar starts over.
                int target = axis.IntValue.Y >= 0 ? 1 : 0;
                _menu.Select(target);
                _choice = _menu.Selection;
                _heldSince = -1;
            }

            // The loop ends only after a hold of more than _maxHoldTime seconds.
            if (_heldSince >= 0 && (Game.NowUnscaled - _heldSince) > _maxHoldTime)
            {
                SoundServices.Stop(sounds.DialogueSounds.SelectChoiceHold, true);
                SoundServices.Play(sounds.DialogueSounds.SelectChoiceDone);
                break;
            }
            
            yield return Wait.NextFrame;
        }

        // We make sure we are not instantly going back to the conversation line.
        RoadInputServices.ConsumeForward(); 
        yield return Wait.ForSeconds(0.1f);

        // Closing is staged in steps of 0.1 seconds: start the close animation, then remove the
        // draw callback, then report the pick.
        StartCloseUi();
        yield return Wait.ForSeconds(0.1f);

        Entity.RemoveCustomDraw();
        yield return Wait.ForSeconds(0.1f);

        // A non-negative _choice is sent as the picked index; otherwise the bool overload is sent.
        if (_choice >= 0)
        {
            _target.SendPickChoiceMessage(_choice.Value);
        }
        else
        {
            _target.SendPickChoiceMessage(true);
        }

        yield return Wait.Stop;
    }

    private void OpenUi()
    {
        SoundServices.Play(LibraryServices.GetUiSoundDatabase().ShopUiOpen);

        RoadSaveData save = SaveServices.GetOrCreateSave();
        // Falls back to an empty portrait when the save has no profile or no work clothes for this
        // NPC.
        _fullBodyPortrait = save.GetProfile(NpcId.Luna)?.FetchClothesInfo(ClothesKind.Work)?.FullBodyPortrait ?? new();

        _open = Game.NowUnscaled;
        _close = float.MaxValue;
        Entity.SetCustomDraw(Draw);
    }

    private void StartCloseUi()
    {
        SoundServices.Play(LibraryServices.GetUiSoundDatabase().ShopUiClose);

        _close = Game.NowUnscaled;
    }

    /// <summary>
    /// The window drops in from 100 pixels above with a BackOut ease over 0.25 seconds and rises 25
    /// pixels while closing over 0.10 seconds, while the confirm bar grows with the cubic-eased
    /// hold progress.
    /// </summary>
    private void Draw(RenderContext render)
    {
        float hold = (_heldSince > 0) ?
            Calculator.ClampTime(Game.NowUnscaled - _heldSince, _maxHoldTime, EaseKind.CubeInOut) :
            0f;

        float open = Calculator.ClampTime(Game.NowUnscaled - _open, 0.25f);
        float close = Calculator.ClampTime(Game.NowUnscaled - _close, 0.10f);

        UiServices.DrawUiBackgroundFade(render, open * (1 - close));

        float yOffset = 100 - Ease.BackOut(open) * 100;
        // Once closing starts, the close offset replaces the open offset instead of adding to it.
        if (close != 0)
        {
            yOffset = close * 25;
        }

        RoadSaveData save = SaveServices.GetOrCreateSave();
        Point uiSize = new(314, 180);

        IntRectangle window = new(
                render.Camera.Width / 2f - uiSize.X / 2f,
                (render.Camera.Height / 2f - uiSize.Y / 2f) - yOffset,
                uiSize.X,
                uiSize.Y
            );

        UiSkinAsset skin = LibraryServices.GetUiSkin();
        // The window is shifted up by yOffset, so adding twice that places the portrait yOffset
        // below centre. It slides in from below while the window comes from above.
        RenderServices.DrawPortrait(render.UiBatch, _fullBodyPortrait, new(window.X + 50, window.Center.Y + yOffset * 2),
            new()
            {
                Sort = 0.5f,
                Outline = Palette.Colors[3],
                Origin = new System.Numerics.Vector2(0.5f, 0.5f),
            });

        // Draw the title
        int titleY = window.Y + 14;

        Vector2 sizeText = RenderServices.DrawText(render.UiBatch, 12, _title, new Vector2(window.Center.X, titleY + 14),
                new()
                {
                    Sort = 0.55f,
                    Origin = Vector2Helper.Center,
                    Color = Palette.Colors[5],
                    Outline = Palette.Colors[1],
                    Shadow = Palette.Colors[1],
                });

        float w = sizeText.X + 60;

        // A paper strip under the title, 16 pixels narrower on each side than the text plus 60,
        // and 64 pixels tall.
        Rectangle itemDescriptionMenu =
            new(
                (window.X + window.Width / 2f) - w / 2f + 16,
                titleY,
                w - 32,
                64
            );

        RenderServices.Draw9Slice(render.UiBatch, skin.Paper, itemDescriptionMenu, new()
        {
            Sort = 0.57f,
        });

        RenderServices.DrawRectangle(render.UiBatch,
            new Rectangle(itemDescriptionMenu.X + 2, itemDescriptionMenu.Y + 8,
            itemDescriptionMenu.Width - 4, 15), new DrawInfo(0.56f)
            {
                Color = Palette.Colors[3],
                Outline = Palette.Colors[1],
            });

        Point menuPosition = itemDescriptionMenu.TopCenter.ToPoint() + new Point(0, 18);
        var hover = RenderServices.DrawVerticalMenu(render.UiBatch, ref menuPosition, ref skin.BasicMenuStyle, ref _menu, 0.45f);
        RenderServices.DrawSprite(render.UiBatch, skin.HandCursor, hover.SelectorEasedPosition + new System.Numerics.Vector2(-itemDescriptionMenu.Width / 2f + 16, -4), new()
        {
            Sort = 0.40f,
        });

        // The highlight bar behind the selected option follows the menu's eased selector position.
        Rectangle rect = new Rectangle(
            hover.SelectorEasedPosition + new Vector2(-itemDescriptionMenu.Width / 2f + 8, -7),
            new Vector2(itemDescriptionMenu.Width - 13, 12));

        // The plain highlight is hidden once the hold is complete.
        if (hold != 1)
        {
            RenderServices.Draw9Slice(render.UiBatch, skin.MinRounded, rect, new()
            {
                Sort = 0.50f,
                Color = Palette.Colors[3],
            });
        }

        if (hold > 0)
        {
            // The fill grows with hold and overhangs by 1 pixel on each side. Example: a 100-pixel
            // bar at hold 0.5 is drawn 52 pixels wide.
            RenderServices.Draw9Slice(render.UiBatch, skin.MinRounded, new Rectangle(
                rect.TopLeft + new Vector2(-1, -1),
                new Vector2(rect.Size.X * hold + 2, rect.Size.Y + 2)), new()
                {
                    Sort = 0.55f,
                    Color = Palette.Colors[4],
                });
        }

        // Fade the rest
        RenderServices.DrawRectangle(render.UiBatch, new Rectangle(0, 0, render.Camera.Width, render.Camera.Height), Palette.Colors[1] * 0.6f, 0.6f);
    }
}
