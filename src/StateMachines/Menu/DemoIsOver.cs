/*
 * Runs the end-of-demo sequence as a chain of coroutine states. ShowLogo leads to Main, which
 * shows either the unlock screen or the thank-you screen with its wait loop, and both reach End,
 * which queues the main menu world. When SwordQuestProgress is above 1, a logo and glitch sequence
 * plays before Main. The states and the draw callbacks share _startedAt and _endedAt: a state
 * stamps the current time, and the callbacks fade elements in or out from those stamps. The
 * animation event messages sent along the way match the names listed on the class.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Components;
using Murder.Core;
using Murder.Core.Graphics;
using Murder.Core.Sounds;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Components;
using Road.Components.Effects;
using Road.Core;
using Road.Services;
using System;
using System.Collections.Generic;
using System.Numerics;
using Road.Core.Input;

namespace Road.StateMachines.Menu;

[EventMessages("logo_appear", "luna_appear", "end_demo_show", "text1", "text2", "computer_unlocked", "computer_exit", "exit_menu")]
public partial class DemoIsOver : StateMachine
{
    /// <summary>
    /// Start stamp for the current screen's fade-ins. Each state overwrites it before installing
    /// its draw callback.
    /// </summary>
    private float _startedAt;

    [Serialize]
    private readonly Portrait _fiona = new();

    [Serialize]
    private readonly Portrait _fang = new();

    [Serialize]
    private readonly Portrait _qrCode = new();

    [Serialize]
    private readonly Portrait _computer = new();

    [Serialize]
    private readonly Portrait _logo = new();

    [Serialize]
    private readonly Portrait _luna = new();

    public readonly LocalizedString TrainingUnlocked = new();
    public readonly LocalizedString ThankYouForPlaying = new();
    public readonly LocalizedString DontForgetToWishlist = new();
    public readonly LocalizedString PressEnterToEnterEmail = new();
    public readonly LocalizedString TypeYourEmail = new();

    /// <summary>
    /// Smoothed movement-axis readings that offset the two portraits. TrackAxis updates them every
    /// frame.
    /// </summary>
    private Vector2 _fionaAxis = Vector2.Zero;
    private Vector2 _fangAxis = Vector2.Zero;

    /// <summary>
    /// float.MaxValue means no fade-out has begun. DrawFadeout tests for this exact value.
    /// </summary>
    private float _endedAt = float.MaxValue;

    public DemoIsOver()
    {
        State(ShowLogo);
    }

    /// <summary>
    /// A SwordQuestProgress of 2 or more selects the logo path in ShowLogo. In OnStart it also
    /// skips the palette change.
    /// </summary>
    private bool FinishedTrainingDemo(RoadSaveData save) => save.QuestBlackboard.SwordQuestProgress > 1;

    protected override void OnStart()
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        if (!FinishedTrainingDemo(save))
        {
            // In the Training Demo, only turn on the palette
            Entity.SetWorldCustomPalette(Entity.GetWorldCustomPalette() with
            {
                Palette = "palette"
            });
        }
    }

    private IEnumerator<Wait> ShowLogo()
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();

        bool pressedSomething = false;
        // Both paths record end-of-demo data and then go to Main. Only the first one shows
        // anything.
        if (FinishedTrainingDemo(save))
        {
            yield return Wait.ForSeconds(0.25f);

            Entity.SetCustomDraw(DrawTitle);
            _startedAt = Game.NowUnscaled;

            var snds = LibraryServices.GetSoundDatabase();

            // The title sound starts 0.05 seconds after this point and plays on the ambience layer
            // until it is stopped below.
            World.FireAfter(0.05f, () => SoundServices.Play(snds.Cutscenes.DemoEndingTitleAppears, SoundLayer.Ambience, SoundProperties.Persist));

            Entity.SendAnimationEventMessage("logo_appear");

            // The logo holds for at least eight seconds. A press during that time is remembered,
            // so the next loop then ends without waiting for another press.
            while (Game.NowUnscaled - _startedAt < 8)
            {
                if (Game.Input.Pressed(InputButtons.Cancel) || Game.Input.Pressed(InputButtons.Attack))
                {
                    pressedSomething = true;
                }

                yield return Wait.NextFrame;
            }

            RoadEffectServices.SetGlitch(0.1f);

            while (!pressedSomething)
            {
                if (Game.Input.Pressed(InputButtons.Cancel) || Game.Input.Pressed(InputButtons.Attack))
                {
                    pressedSomething = true;
                }

                yield return Wait.NextFrame;
            }

            SoundServices.Stop(snds.Cutscenes.DemoEndingTitleAppears);
            SoundServices.Play(LibraryServices.GetUiSoundDatabase().GlitchNoiseEffect);
            RoadEffectServices.SetNoise(true);
            RoadEffectServices.SetGlitch(0.1f);
            RoadEffectServices.SetNoise(false);

            // Net effect: _startedAt is now and _endedAt is float.MaxValue, so DrawLuna starts
            // from full glitch with no hide.
            _endedAt = Game.NowUnscaled;
            _startedAt = Game.NowUnscaled;
            _endedAt = float.MaxValue;

            Entity.SetCustomDraw(DrawLuna);
            yield return Wait.ForSeconds(0.25f);
            // After 0.25 seconds the hide ramp starts, and the 0.5-second wait matches DrawLuna's
            // 0.5-second hide.
            _endedAt = Game.NowUnscaled;


            yield return Wait.ForSeconds(0.5f);

            Entity.RemoveCustomDraw();

            // Resetting before Main keeps DrawFadeout, added there, out of its closing branch.
            _endedAt = float.MaxValue;

            SaveServices.TrackSecondEndOfDemoData(save);
        }
        else
        {
            SaveServices.TrackFirstEndOfDemoData(save);
        }
        yield return GoTo(Main);
    }

    /// <summary>
    /// Sets the render context's glitch amount and draws nothing. It holds 1 while visible is under
    /// 0.1, then 0.35 * (1 - hide), falling to 0 as the 0.5-second hide after _endedAt completes.
    /// The cast requires a RoadRenderContext.
    /// </summary>
    private void DrawLuna(RenderContext render)
    {
        float visible = Calculator.ClampTime(Game.NowUnscaled - _startedAt, 0.25f);
        float hide = Calculator.ClampTime(Game.NowUnscaled - _endedAt, 0.5f);

        if (visible < 0.1f)
        {
            ((RoadRenderContext)render).Glitch = 1;
            return;
        }

        ((RoadRenderContext)render).Glitch = 0.35f * (1 - hide);
    }

    /// <summary>
    /// UnlockDemo's result picks the branch. When it returns true, the unlock screen runs and goes
    /// to End. Otherwise the thank-you screen plays and MainLoop waits for input.
    /// </summary>
    private IEnumerator<Wait> Main()
    {
        bool unlockedDemo = SaveServices.UnlockDemo();
        SaveServices.QuickSave();
        yield return Wait.ForSeconds(0.5f);

        if (unlockedDemo)
        {
            _startedAt = Game.NowUnscaled;
            Entity.SendAnimationEventMessage("computer_unlocked");

            RoadGame.SetShowUnlockedDemoOnMainMenu(true);
            Entity.SetCustomDraw(DrawUnlock);

            // Input is ignored for the first second of the unlock screen.
            yield return Wait.ForSeconds(1);

            while (!Game.Input.Pressed(InputButtons.Cancel) && !Game.Input.Pressed(InputButtons.Attack))
            {
                yield return Wait.NextFrame;
            }

            // _endedAt starts the unlock screen's fade-out, and the draw is removed one second
            // later.
            _endedAt = Game.NowUnscaled;
            yield return Wait.ForSeconds(1);

            Entity.RemoveCustomDraw();
            Entity.SendAnimationEventMessage("computer_exit");

            _endedAt = float.MaxValue;
            yield return GoTo(End);
        }
        
        _startedAt = Game.NowUnscaled;
        // TrackAxis runs on the world, not as a state of this machine, so it keeps updating
        // through MainLoop and End.
        World.RunCoroutine(TrackAxis());
        // DrawFadeout belongs to a newly added entity, so changing this entity's custom draw
        // doesn't remove it.
        World.AddEntity(new CustomDrawComponent(DrawFadeout));
        Entity.SendAnimationEventMessage("end_demo_show");

        Entity.SetCustomDraw(DrawDemoIsOver);

        // These waits line up with DrawDemoIsOver: the thank-you text appears 0.5 seconds after
        // _startedAt and the wishlist text at 1.25 seconds, matching the text1 and text2 events.
        yield return Wait.ForSeconds(0.5f);

        RoadSoundServices.Music(LibraryServices.GetSoundDatabase().Music.ThanksForPlaying);

        Entity.SendAnimationEventMessage("text1");
        yield return Wait.ForSeconds(0.75f);

        Entity.SendAnimationEventMessage("text2");
        yield return Wait.ForSeconds(0.75f);

        yield return GoTo(MainLoop);
    }

    private IEnumerator<Wait> TrackAxis()
    {
        while (true)
        {
            // Each frame moves the smoothed value 5% (_fionaAxis) or 7.5% (_fangAxis) of the way
            // to the current movement axis. E.g. with the axis held at 1 from 0, _fionaAxis reads
            // 0.05 after one frame and 0.0975 after two.
            _fionaAxis = Vector2.Lerp(_fionaAxis, Game.Input.GetAxis(InputAxis.Movement).Value, 0.05f);
            _fangAxis = Vector2.Lerp(_fangAxis, Game.Input.GetAxis(InputAxis.Movement).Value, 0.075f);
            yield return Wait.NextFrame;
        }
    }

    private IEnumerator<Wait> MainLoop()
    {
        while (true)
        {
            // Only Cancel or Attack ends the screen.
            if (Game.Input.Pressed(InputButtons.Cancel) || Game.Input.Pressed(InputButtons.Attack))
            {
                yield return GoTo(End);
            }

            yield return Wait.NextFrame;
        }
    }

    private IEnumerator<Wait> End()
    {
        // Stops UI-layer sounds, then stamps _endedAt to start DrawFadeout's closing rectangle.
        // The one-second wait matches that fade's one-second length before the main menu world is
        // queued.
        SoundServices.Stop(SoundLayer.UI, true);

        _endedAt = Game.NowUnscaled;
        yield return Wait.ForSeconds(1);
        Entity.SendAnimationEventMessage("exit_menu");


        Guid mainMenuPrefab = LibraryServices.GetRoadLibrary().DemoAssets.MainMenu;
        Game.Instance.QueueWorldTransition(mainMenuPrefab);
    }

    /// <summary>
    /// Keeps the glitch at zero and lays everything out around a point 20 pixels above the camera
    /// centre.
    /// </summary>
    private void DrawDemoIsOver(RenderContext render)
    {
        ((RoadRenderContext)render).Glitch = 0;

        float visible = Calculator.ClampTime(Game.NowUnscaled - _startedAt, 0.5f);
        Vector2 position = render.Camera.Size / 2f + new Vector2(0, -20);

        if (Game.NowUnscaled - _startedAt > 0.5f)
        {
            float textVisibility = Calculator.ClampTime(Game.NowUnscaled - (_startedAt + 0.5f), 0.5f);

            // The title moves 17 pixels up with a BackOut ease over half a second, then bobs by
            // one pixel on a sine at 2.5 radians per second.
            RenderServices.DrawText(render.UiBatch, 12, ThankYouForPlaying, position + new Vector2(0, -38 - (17 * Ease.BackOut(textVisibility)) - MathF.Sin(Game.NowUnscaled * 2.5f)), new DrawInfo(0.25f)
            {
                Origin = Vector2Helper.Center,
                Color = Palette.Colors[5],
            });
        }

        if (Game.NowUnscaled - _startedAt > 0.5f + 0.75f)
        {
            float textVisibility = Calculator.ClampTime(Game.NowUnscaled - (_startedAt + 0.5f + 0.75f), 0.5f);

            int factor = 0;

            if (RoadFontServices.GetFontHeight(RoadFonts.PixelFont) > 8)
            {
                // if the font is larger than usual, move it a bit down
                factor += 6;
            }

            RenderServices.DrawText(render.UiBatch, 12, DontForgetToWishlist, position + new Vector2(0, 58 + factor + (17 * Ease.BackOut(textVisibility)) + MathF.Sin(Game.NowUnscaled * 2.5f)), new DrawInfo(0.25f)
            {
                Origin = new Vector2(0.5f,0),
                Color = Palette.Colors[5],
            });
        }

        // The portraits slide 17 pixels by BackOut(visible) and drift with the smoothed axis. A
        // full axis offsets _fiona by 10 pixels and _fang by 8.
        RenderServices.DrawPortrait(render.UiBatch, _fiona, position + new Vector2(-100, 17 * Ease.BackOut(visible)) + _fionaAxis * 10, new DrawInfo(0.1f));

        RenderServices.DrawPortrait(render.UiBatch, _fang, position + new Vector2(100, 17 * Ease.BackOut(visible)) + _fangAxis * 8, new DrawInfo(0.1f));

        RenderServices.DrawPortrait(render.UiBatch, _qrCode, position + new Vector2(0, 14), new DrawInfo(0.1f)
        {
            Color = Color.White
        });
    }

    /// <summary>
    /// Draws a full-width rectangle in palette colour 1 whose height follows a one-second ramp.
    /// From _startedAt it shrinks from full camera height with BackIn, uncovering the screen. Once
    /// _endedAt is set, it grows back with BackOut and covers the screen.
    /// </summary>
    private void DrawFadeout(RenderContext render)
    {
        float visibility = Calculator.ClampTime(_startedAt, Game.NowUnscaled, 1);
        if (_endedAt != float.MaxValue)
        {
            visibility = 1 - Calculator.ClampTime(_endedAt, Game.NowUnscaled, 1);

            RenderServices.DrawRectangle(render.UiBatch, new(0, 0, render.Camera.Width, render.Camera.Height * Ease.BackOut(1 - visibility)), Palette.Colors[1], 0.01f);

            return;
        }

        RenderServices.DrawRectangle(render.UiBatch, new(0, 0, render.Camera.Width, render.Camera.Height * Ease.BackIn(1 - visibility)), Palette.Colors[1], 0.01f);
    }
}
