/*
 * Shows a timed prompt when time advances, then destroys its entity. A bottom box with the time
 * name slides in, holds and drops away, with a background sprite above it. AdvanceTime records the
 * unscaled start time, installs DrawPrompt as the custom draw, and sends an "appear" or
 * "appear-morning" animation event. It then waits out Duration while a BlockContinueOnAdvanceTime
 * is held. DrawPrompt derives every position and alpha each frame from the time since _startTime,
 * so it depends on AdvanceTime having set that field first.
 */
using System.Collections.Generic;
using Bang.Components;
using Murder;
using Murder.Assets;
using Murder.Components;
using Murder.Components.Graphics;
using Murder.Core.Graphics;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using static Murder.Services.EntityServices;
using Bang;
using Bang.StateMachines;
using Road.Services;
using Bang.Entities;
using Murder.Attributes;
using Road.Core;
using Road.Assets;
using System.Numerics;


namespace Road.StateMachines.Ui;

[EventMessages(["appear", "appear-morning"])]
[DoNotPersistEntityOnSave]
public class AdvanceTimePrompt : StateMachine
{
    /// <summary>
    /// Unscaled time at which the prompt started, shared by the routine and DrawPrompt.
    /// </summary>
    private float _startTime;
    private static readonly float _fadeInTime = 0.8F;
    private static readonly float _waitTime = 3F;
    /// <summary>
    /// Delay before the background sprite appears in slots other than Morning.
    /// </summary>
    private static readonly float _portraitWaitTime = 2F;
    private static readonly float _fadeOutTime = 0.8F;

    /// <summary>
    /// Sums to 0.8 + 3 + 0.8 = 4.6 seconds, the same value GetDuration returns.
    /// </summary>
    public static float Duration => _fadeInTime + _waitTime + _fadeOutTime;

    public AdvanceTimePrompt() : base()
    {
        State(AdvanceTime);
    }
    protected override void OnStart()
    {
        base.OnStart();
        // The sprite component is removed so the visuals come only from the custom draw set in
        // AdvanceTime.
        Entity.RemoveSprite();
    }

    private IEnumerator<Wait> AdvanceTime()
    {
        // Disposed when the routine ends, including the early exit for the Never slot.
        using var _ = new BlockContinueOnAdvanceTime(World);

        _startTime = Game.NowUnscaled;
        Entity.SetCustomDraw(DrawPrompt);

        var save = SaveServices.GetOrCreateSave();

        // In the Never slot the entity is destroyed at once and no animation event is sent.
        if (save.Time.Slot == TimeSlot.Never) {
            Entity.Destroy();
            yield break;
        }

        if (save.Time.Slot == TimeSlot.Morning) 
        {
            Entity.SendAnimationEventMessage("appear-morning");
        }
        else
        {
            Entity.SendAnimationEventMessage("appear");   
        }

        // Example: the loop keeps yielding until more than 4.6 unscaled seconds have passed since
        // _startTime.
        while (Game.NowUnscaled - _startTime <= _fadeInTime + _waitTime + _fadeOutTime)
        {
            yield return Wait.NextFrame;
        }

        Entity.Destroy();

        yield break;
    }

    public void DrawPrompt(Murder.Core.Graphics.RenderContext render)
    {
        // uiElapsed tracks the 0.8-second fade-in. uiElapsedOut only starts once 3.8 seconds have
        // passed, so at 4.2 seconds the fade-out has run 0.4 of its 0.8 seconds.
        var uiElapsed = Calculator.ClampTime(Game.NowUnscaled - _startTime, _fadeInTime);
        var uiElapsedOut = Calculator.ClampTime(Game.NowUnscaled - _startTime - _fadeInTime - _waitTime, _fadeOutTime);

        var skin = LibraryServices.GetUiSkin();

        var save = SaveServices.GetOrCreateSave();

        // The animation name is the numeric value of the time slot.
        string currentAnimation = ((int)save.Time.Slot).ToString();

        // The anchor sits 40 units above the viewport center when the viewport is at least 355
        // tall, and 24 above otherwise.
        Vector2 center = render.Viewport.Center + new Vector2(0, (render.Viewport.Size.Y >= 355) ? -40 : -24);
        float yOffset;

        // During fade-out the box falls with CubeIn, up to three quarters of the camera height.
        // Before that it rises from half the camera height with BackOutSm.
        if (uiElapsedOut > 0f)
        {
            yOffset = Ease.CubeIn(uiElapsedOut) * (render.Camera.Height) * 3 / 4;
        }
        else
        {
            yOffset = (1 - Ease.BackOutSm(uiElapsed)) * (render.Camera.Height) * 1 / 2;
        }

        // Alpha climbs during fade-in, stays at full through the hold because uiElapsedOut is
        // still zero, and falls during fade-out.
        float uiAlpha = Ease.QuadIn(uiElapsed - uiElapsedOut);

        float portraitElapsed;
        // In Morning the background follows the main fade-in. In other slots it starts 2 seconds
        // later, so nothing is drawn for it before then.
        if (save.Time.Slot == TimeSlot.Morning)
        {
            portraitElapsed = uiElapsed;
        }
        else
        {
            portraitElapsed = Calculator.ClampTime(Game.NowUnscaled - (_startTime + _portraitWaitTime), _fadeInTime);
        }

        if (portraitElapsed > 0f)
        {
            float portraitY;
            float portraitScale;

            if (uiElapsedOut > 0f)
            {
                portraitY = Ease.CubeIn(uiElapsedOut) * (render.Camera.Height) * 3 / 4;
                portraitScale = 1;
            }
            else
            {
                portraitY = (1 - Ease.CubeOut(portraitElapsed)) * 40 * 1 / 2;
                // Non-morning scale grows over a quarter of the fade-in, 0.2 seconds, and is
                // remapped into a vertical scale between 0.9 and 1.
                float scaleElapsed = Calculator.ClampTime(Game.NowUnscaled - (_startTime + _portraitWaitTime), _fadeInTime / 4f);
                if (save.Time.Slot == TimeSlot.Morning)
                {
                    portraitScale = 1;
                }
                else
                {
                    portraitScale = Ease.CubeInOut(scaleElapsed);
                }
            }

            render.UiBatch.DrawSprite(skin.MessageBoxes.AdvanceTimeBg, center + new Vector2(0, portraitY),
                new DrawInfo(Color.White, 11 / 18f)
                {
                    Scale = new Vector2(1, Calculator.Remap(portraitScale, 0.9f, 1f))
                }, new AnimationInfo(currentAnimation, _startTime)
            );
        }

        // Print logic
        AnimationInfo animInfo = new AnimationInfo(currentAnimation, _startTime);

        var boxFrame = render.UiBatch.DrawSprite(skin.MessageBoxes.AdvanceTimeBottom, center + new Vector2(0, yOffset),
            new DrawInfo(Color.White, 11f/18f), animInfo
        );

        // The bottom box's frame drives its animation events and the entity's rendered-sprite
        // cache, which is what lets the "appear" events sent earlier play out.
        RenderServices.TriggerEventsIfNeeded(Entity, skin.MessageBoxes.AdvanceTimeBottom, animInfo, boxFrame);
        RenderServices.UpdateRenderedSpriteCache(Entity, new() { 
            RenderedSprite = skin.MessageBoxes.AdvanceTimeBottom, CurrentAnimation = boxFrame.Animation,
            AnimInfo = animInfo, LastFrameIndex = boxFrame.InternalFrame });

        // The text is placed 28 units below the box offset so it moves with the box.
        float yShift = 28;
        float textHeight = yOffset + yShift;


        // Every text color is multiplied by uiAlpha so the time name fades together with the
        // prompt.
        render.UiBatch.DrawText(12, save.TimeName.ToString().ToUpperInvariant(), center + new Vector2(0, textHeight),
            new DrawInfo(0.6f)
            {
                Color = (Palette.Colors[1]) * uiAlpha,
                Outline = (Palette.Colors[6]) * uiAlpha,
                Shadow = (Palette.Colors[1]) * uiAlpha,
                Origin = Vector2.One * 0.5f
            });
    }

    internal float GetDuration()
    {
        return _fadeInTime + _waitTime + _fadeOutTime;
    }
}
