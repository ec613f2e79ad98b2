/*
 * Draws the top-right clock and calendar each frame from the save's time slot and day of the
 * month. The clock icon moves along a semicircle between time slots with a 0.45 s eased slide. The
 * three tracker fields remember where the current slide started, where it is going and when it
 * began. Start seeds the target from the save so the first frame does not animate from slot 0.
 * Both widgets slide up out of view while a cinematic border entity exists, eased over 0.3 s using
 * the freeze and unfreeze timestamps. Below the clock, days 1 to 21 are marked as current, past or
 * mortgage-warning days.
 */
using Bang.Contexts;
using Bang.Systems;
using Murder;
using Murder.Diagnostics;
using Murder.Utilities;
using System;
using System.Linq;
using Murder.Core;
using Murder.Core.Graphics;
using Bang.Entities;
using Murder.Components;
using Road.Assets;
using Road.Core;
using Road.Services;
using Bang;
using Microsoft.Xna.Framework.Graphics;
using Murder.Utilities.Attributes;
using Murder.Core.Geometry;
using Murder.Assets;
using System.Numerics;
using Murder.Assets.Graphics;
using Murder.Core.Input;
using Murder.Services;
using System.Security.Cryptography.X509Certificates;
using Murder.Core.Sounds;
using Murder.Components.Graphics;
using Murder.Messages;

namespace Road.Systems.Ui;

[Filter(ContextAccessorFilter.None)]
internal class HudDayTimeSystem : IStartupSystem, IMurderRenderSystem
{
    /// <summary>
    /// Slot index the icon is moving toward; it also names the background animation.
    /// </summary>
    private int _trackerSunTarget = 0;
    /// <summary>
    /// Drawn icon position at the moment the current slide began.
    /// </summary>
    private float _trackerSunOrigin = 0;
    private float _movementSTart = 0;

    /// <summary>
    /// While a cinematic runs, _lastFreeze is refreshed every frame; otherwise _lastUnfreeze is.
    /// The time since the other timestamp gives the progress of the slide.
    /// </summary>
    private float _lastFreeze = 0;
    private float _lastUnfreeze = 0;

    public void Start(Context context)
    {
        // Without a save the target stays at 0.
        var save = SaveServices.TryGetSave();
        if (save == null)
            return;

        DayTime time = save.Time;

        _trackerSunTarget = Calculator.RoundToInt((int)time.Slot);
    }

    public void Draw(Murder.Core.Graphics.RenderContext render, Context context)
    {
        var skin = LibraryServices.GetUiSkin();
        RoadSaveData save = SaveServices.GetOrCreateSave();

        float cinematicAmount = 0;
        // When a cinematic border appears, _lastUnfreeze still holds the last normal frame.
        // Elapsed time starts at 0, so the amount eases from 0 to 1 over 0.3 s; leaving the
        // cinematic reverses it.
        if (context.World.TryGetUniqueEntityCinematicBorder() != null)
        {
            cinematicAmount = Ease.CubeInOut(
                Calculator.ClampTime(Game.NowUnscaled - _lastUnfreeze, 0.3f));
            _lastFreeze = Game.NowUnscaled;
        }
        else
        {
            cinematicAmount = Ease.CubeInOut(1 - Calculator.ClampTime(Game.NowUnscaled - _lastFreeze, 0.3f));
            _lastUnfreeze = Game.NowUnscaled;
        }

        // At full cinematic amount both widgets are shifted 42 px up.
        int hideAmountY = -(int)(42 * cinematicAmount);

        DayTime time = save.Time;

        // The clock is anchored 100 px in from the right edge of the camera.
        Point trackerSunPosition = new Point(render.Camera.Bounds.Width - 48 - 52, -1);
        int offsetY = 0;
        // Narrow viewports (under 600 px) raise the clock 4 px and the calendar 8 px.
        if (render.Viewport.Size.X < 600) offsetY = -4;

        float fullSunIconPos = 0.95f;
        float trackerBgSort = 0.96f;
        float trackerIconsSort = 0.97f;

        // The background animation is picked by the slot number as a string. Negative values fall
        // back to "0", as does Neverway.
        int slot = Math.Max(0, _trackerSunTarget);
        if (time.IsNeverway) slot = 0;

        // Draw bg
        RenderServices.DrawSprite(render.UiBatch, skin.Hud.TimeTrackerHud.Bg,
            trackerSunPosition.X, trackerSunPosition.Y + hideAmountY + offsetY, new DrawInfo(trackerBgSort), new AnimationInfo(slot.ToString()));

        // get current slot
        int slotIndex = Calculator.RoundToInt((int)time.Slot);
        // Eased progress of the current slide, from 0 to 1 over 0.45 s of unscaled time.
        float delta = Ease.CubeInOut(
            Calculator.ClampTime(Game.NowUnscaled - _movementSTart, 0.45f)
            );
        
        // calculate
        float sunPos = Calculator.Lerp(_trackerSunOrigin, _trackerSunTarget, delta);

        // In slot 0 the icon bobs by a sine of amplitude 1 around an offset of 2.
        if (slotIndex == 0)
        {
            sunPos += MathF.Sin((Game.Now - _trackerSunOrigin) * 0.1f) * 1f + 2;
        }

        // A slot change starts a new slide from wherever the icon is drawn now. A change in
        // mid-slide therefore continues smoothly instead of jumping.
        if (_trackerSunTarget != slotIndex)
        {
            _trackerSunOrigin = sunPos;
            _trackerSunTarget = slotIndex;
            _movementSTart = Game.NowUnscaled;
        }

        // This maps slot 1 to 0 and slot 3 to 1 on the semicircle.
        var position = Calculator.GetPositionInSemicircle(
                (sunPos - 1) / 2,
                trackerSunPosition,
                34,
                150f,
                30f);

        // Neverway overrides the slot icon with the eye.
        Guid iconAsset = time.Slot switch
        {
            TimeSlot.Never => skin.Hud.TimeTrackerHud.Eye,
            TimeSlot.Night => skin.Hud.TimeTrackerHud.Moon,
            _ => skin.Hud.TimeTrackerHud.Sun
        };

        if (time.IsNeverway)
            iconAsset = skin.Hud.TimeTrackerHud.Eye;

        var frame = new DrawInfo()
        {
            Sort = fullSunIconPos,
            Color = Color.White
        };

        RenderServices.DrawSprite(
            render.UiBatch,
            iconAsset,
            position.X,
            position.Y + hideAmountY + offsetY, 
            frame,
            AnimationInfo.Default);

        // ------------------------------------
        // draw date of the month
        int daysOfTheMonthX = render.Camera.Width - 2 + (-48);
        // The calendar takes twice the narrow-viewport offset.
        int daysOfTheMonthY = 0 + (hideAmountY) + offsetY * 2;
            
        // draw background
        RenderServices.DrawSprite(render.UiBatch, skin.Hud.TimeTrackerHud.CalendarDay.Guid,
            daysOfTheMonthX, daysOfTheMonthY,
            new DrawInfo(trackerIconsSort), AnimationInfo.Default);

        // helps us draw the selector and the text in the right position
        int offsetBetweenDays = 6;
        int offsetDaysY = 0;
        // Days 1 to 21 form three rows of seven. Each row start (days 1, 8 and 15) moves down 5
        // px, and columns are 6 px apart.
        for (int i = 1; i < 22; i++)
        {
            // was going to use daysOfMonth but I need to stop with the madness
            int positionInWeek = (i - 1) % 7;
            if (positionInWeek == 0) offsetDaysY += 5;

            // pick selector
            Portrait? selector = null;
            // Selector precedence: today first, then a future mortgage warning, then past days.
            // Days without a match get no selector.
            if (i == save.DayOnMonth)
            {
                selector = skin.Hud.TimeTrackerHud.SelectorCurrentDay;
            }
            else if (save.GameplayBlackboard.UnlockedMortgage && i > save.DayOnMonth)
            {
                // Draw a warning if the mortgage payment is due at the end of this week.
                if (i % RoadSaveData.DaysOfWeekNames.Length 
                    == save.NextMortgageDeadlineDay % RoadSaveData.DaysOfWeekNames.Length)
                {
                    // Reached when a day after today shares the deadline's weekday. With seven
                    // weekday names and a deadline on day 12, days 5, 12 and 19 match, but only
                    // those after today are marked.
                    selector = skin.Hud.TimeTrackerHud.SelectoDayEvent;
                }
            }
            else if (i < save.DayOnMonth)
            {
                selector = skin.Hud.TimeTrackerHud.SelectoDayPast;
            }

            if (selector != null)
            {
                // Draw the selector
                RenderServices.DrawPortrait(render.UiBatch,
                    selector.Value,
                    new Vector2(render.Camera.Width + offsetBetweenDays * positionInWeek + (-48) + 1, 13 + hideAmountY + offsetDaysY + offsetY * 2),
                    new DrawInfo(trackerIconsSort));

            }
        }

        int day = save.DayOnMonth;


        // The current day number is drawn culture-invariant over the calendar.
        Point textSize = RenderServices.DrawText(render.UiBatch, Game.Profile.GetFontIndex("SmallestPixel"), $"{day}",
            new Vector2(render.Camera.Width + 2 + (-48), 10 + hideAmountY + offsetY * 2),
            new DrawInfo()
            {
                Sort = trackerIconsSort,
                Origin = new Vector2(0, 0),
                Color = Palette.Colors[3],
                CultureInvariant = true
            });
    }
}
