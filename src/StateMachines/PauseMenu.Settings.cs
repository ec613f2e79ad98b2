/*
 * Runs the System tab: it draws the game info and the vertical menu, and drives the two states
 * that menu leads to. Options sets _inOptionsInSettings and the open time, then waits frame by
 * frame until the options entity loses its state machine or Cancel is pressed. Meanwhile
 * DrawSettingsOptions widens the box to 240 pixels and places the options UI at its top centre. On
 * the way out Options records the exit time, and the box eases back from _lastSettingsRectSize.
 * ConfirmExit swaps the drawn menu to _confirmExit each frame and either returns to Main or fades
 * out and queues the main menu world.
 */
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Services;
using Murder.Services.Info;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Services;
using System.Numerics;
using Road.Core.Input;

namespace Road.StateMachines;

public partial class PauseMenu
{
    private void DrawSettingsOptions(Murder.Core.Graphics.RenderContext render, UiSkinAsset skin, RoadSaveData save)
    {
        int fontHeight = RoadFontServices.GetFontHeight(RoadFonts.PixelFont, false);

        DrawGameInfo(render, skin, save);

        var leftPortionBounds = new Rectangle(_leftRect.X + 7, _leftRect.Y, _leftRect.Width - 7, 128);
        if (_inOptionsInSettings)
        {
            // Eases from 0 to 1 over 0.15 seconds after options open, widening the box from its
            // menu width to 240.
            float appearTime = Ease.CubeOut(Calculator.ClampTime(Game.NowUnscaled - _openedOptionsAt, 0.15f));

            var newSize = Calculator.Lerp(leftPortionBounds.Size, new Vector2(240, leftPortionBounds.Height), appearTime);
            // Stored so the closing animation shrinks from the size last drawn, even when options
            // closed partway through opening.
            _lastSettingsRectSize = newSize;

            var buttonMenuBackgroundBounds = new Rectangle(leftPortionBounds.TopLeft, newSize);
            render.UiBatch.Draw9Slice(skin.Box.Plaque, buttonMenuBackgroundBounds, new DrawInfo(0.9f));

            if (_options is not null)
            {
                _options.Position = buttonMenuBackgroundBounds.TopCenter + new Vector2(0, 16);
            }
            // While options are open, the vertical menu, the exit confirmation text and the
            // selector are not drawn.
            return;
        }

        // After options close, the box shrinks back over 0.15 seconds. Before options have ever
        // opened, _lastSettingsRectSize is null and the box keeps its normal size.
        float disappearTime = Ease.CubeOut(Calculator.ClampTime(Game.NowUnscaled - _exitedOptionsAt, 0.15f));

        if (_lastSettingsRectSize is not null)
        {
            var deceptiveSize = Calculator.Lerp(_lastSettingsRectSize.Value, leftPortionBounds.Size, disappearTime);

            leftPortionBounds.Width = deceptiveSize.X;
            leftPortionBounds.Height = deceptiveSize.Y;
        }

        render.UiBatch.Draw9Slice(skin.Box.Ornate, leftPortionBounds, new DrawInfo(0.9f));

        // Lifts the menu above the box centre by one font height per option, plus 2 pixels for
        // fonts taller than 8 or 4 otherwise.
        DrawMenuInfo dmi = RenderServices.DrawVerticalMenu(render.UiBatch, leftPortionBounds.Center.Point() - new Point(0, (_currentMenu.Length) * fontHeight + (fontHeight > 8 ? 2 : 4)), skin.BasicMenuStyle, _currentMenu);

        if (_isConfirmingExit)
        {
            // Runs from 1 to 0 over 0.15 seconds, so the confirmation text moves 4 pixels down
            // into place as it appears.
            float reverseEase = 1f - Ease.CubeOut(Calculator.ClampTime(Game.NowUnscaled - _openedConfirmAt, 0.15f));

            var centerAlignedHorizontally = leftPortionBounds.TopCenter.Point();
            var offsetY = (dmi.FinalPosition.Y - centerAlignedHorizontally.Y) - Calculator.RoundToInt(4 * reverseEase);

            string text = StringHelper.FormatSafe(RoadGame.Resources.Menu.ConfirmExitGame, Palette.Colors[5]);
            int maxSize = Calculator.RoundToInt(leftPortionBounds.Width - 5);
            float offsetTextY = 0;
            // Text that wraps past two lines is lifted by a font height less 4 pixels.
            if (MurderFontServices.GetLineHeight(FontAsset.MiniMouse, text, maxSize) > 2 * fontHeight)
            {
                offsetTextY += -fontHeight + 4;
            }
            RenderServices.DrawText(render.UiBatch, FontAsset.MiniMouse, text,
                (Vector2)centerAlignedHorizontally + new Vector2(0, (offsetY / 2f + offsetTextY)), maxWidth: maxSize,
                new DrawInfo(0.75f)
                {
                    Color = Palette.Colors[3],
                    Outline = Palette.Colors[1],
                    Origin = new Vector2(0.5f, 0),
                }
            );
        }

        // The selector bar spans the full box width, centred on the eased selector position and 17
        // pixels tall.
        RenderServices.Draw9Slice(render.UiBatch, _selector3SliceGuid, new Rectangle(dmi.SelectorEasedPosition.X - leftPortionBounds.Width / 2, dmi.SelectorEasedPosition.Y - 10, leftPortionBounds.Width, 17), new DrawInfo() { Sort = 0.15f });
    }

    private IEnumerator<Wait> Options()
    {
        // Clears the drawn menu while the options UI is up.
        _currentMenu = new();
        _openedOptionsAt = Game.NowUnscaled;
        _inOptionsInSettings = true;
        bool quit = false;

        _options = new OptionsStateMachine(isPlayingGame: true);

        Entity optionsHelper = UiServices.CreateOptionsUi(World, Entity, _options);
        while (true)
        {
            // If the options entity has lost its state machine, that counts as closing, the same
            // as Cancel.
            if (!optionsHelper.HasStateMachine())
            {
                quit = true;
            }

            if (Game.Input.Pressed(InputButtons.Cancel))
            {
                SoundServices.Play(_back);
                quit = true;
            }

            if (quit)
            {
                break;
            }

            yield return Wait.NextFrame;
        }

        // Removes the state machine and custom draw from the helper entity, clears the options
        // reference and stamps the exit time before going back to Main.
        optionsHelper.RemoveStateMachine();
        optionsHelper.RemoveCustomDraw();
        _options = null;
        _inOptionsInSettings = false;
        _exitedOptionsAt = Game.NowUnscaled;

        yield return GoTo(Main);
    }

    private IEnumerator<Wait> ConfirmExit()
    {
        _confirmExit.Reset();
        _isConfirmingExit = true;
        _openedConfirmAt = Game.NowUnscaled;

        while (true)
        {
            bool escapeScreen = false;

            if (Game.Input.VerticalMenu(ref _confirmExit))
            {
                switch (_confirmExit.Selection)
                {
                    // Option 0 is go back and option 1 is exit the game, in the order OnStart
                    // builds them.
                    case 0:
                        escapeScreen = true;
                        break;

                    case 1:
                        // Fades to the palette colour over 0.5 seconds, waits a full second, stops
                        // all sound, then queues the transition. After that the loop keeps running
                        // until the world changes.
                        EffectsServices.FadeIn(World, 0.5f, Palette.Colors[1], 0f, 6);
                        yield return Wait.ForSeconds(1f);

                        SoundServices.StopAll(false);
                        Game.Instance.QueueWorldTransition(_mainMenuWorld, true);
                        break;
                }
            }
            else if (Game.Input.Pressed(InputButtons.Cancel))
            {
                escapeScreen = true;
            }

            if (escapeScreen)
            {
                SoundServices.Play(_back);
                _isConfirmingExit = false;
                _pauseMenu.LastMoved = Game.NowUnscaled;
                yield return GoTo(Main);
            }

            // Set every frame so DrawSettingsOptions draws the confirmation options in place of
            // the pause options.
            _currentMenu = _confirmExit;
            yield return Wait.NextFrame;
        }
    }
}
