/*
 * Handles in-game time, where a day has three slots and a month has 21 days. It converts between
 * slot counts and days, formats durations, works out when break activities can be used again, and
 * lazily loads localized names for days, months and times of day. Using save data and a library
 * asset, it fires one-shot day-change rules and slot-change cutscenes, and records each one in the
 * save so it never fires twice. It also fills per-day event lists for a month and runs an animated
 * calendar coroutine. That coroutine owns two static render masks: it disposes any earlier pair
 * before creating new ones, and its draw callback frees them once the exit animation ends.
 */
using Road.Core.Input;
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Core.Ui;
using Road.Services;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using System.Runtime.InteropServices;

namespace Road.Services;

public static class TimeServices
{
    /// <summary>
    /// Months are 21 days long (see ToDayOfMonth).
    /// </summary>
    public const int DaysPerMonth = 21;

    /// <summary>
    /// Slot durations are in minutes; this is one minute in seconds.
    /// </summary>
    public const int OneMinute = 60;

    /// <summary>
    /// The order matches MonthInNumber, so AllMonths[MonthInNumber(m)] gives back m for each of the
    /// four months.
    /// </summary>
    public static readonly MonthsOfYear[] AllMonths =
    [
        MonthsOfYear.Spring,
        MonthsOfYear.Summer,
        MonthsOfYear.Fall,
        MonthsOfYear.Winter,
    ];

    /// <summary>
    /// Each cache stays null until one of the public getters is first read. Whichever getter runs
    /// first calls InitializeTimeResources, which fills all four caches at once.
    /// </summary>
    private static ImmutableArray<LocalizedString>? _firstLetterDaysOfWeek = null;
    private static ImmutableArray<LocalizedString>? _daysOfWeek = null;
    private static ImmutableArray<LocalizedString>? _months= null;

    private static ImmutableArray<LocalizedString>? _timeNames= null;

    /// <summary>
    /// MemberNotNull lets each getter read .Value right after this call without a nullable warning,
    /// so this method must keep assigning all four fields.
    /// </summary>
    [MemberNotNull(nameof(_timeNames), nameof(_daysOfWeek), nameof(_months), nameof(_firstLetterDaysOfWeek))]
    private static void InitializeTimeResources()
    {
        // The order is fixed: an unknown entry, then morning, afternoon and evening, then a never
        // entry.
        _timeNames = [
            RoadGame.Resources.Menu.UnknownTime,
            RoadGame.Resources.Menu.Morning,
            RoadGame.Resources.Menu.Afternoon,
            RoadGame.Resources.Menu.Evening,
            RoadGame.Resources.Menu.NeverTime
        ];

        // The order runs Weekend2, Workday1 to Workday5, then Weekend1, and must stay the same as
        // _daysOfWeek so one index selects the same day in both arrays.
        _firstLetterDaysOfWeek = [
            RoadGame.Resources.Time.FirstLetterOfWeekend2,
            RoadGame.Resources.Time.FirstLetterOfWorkday1,
            RoadGame.Resources.Time.FirstLetterOfWorkday2,
            RoadGame.Resources.Time.FirstLetterOfWorkday3,
            RoadGame.Resources.Time.FirstLetterOfWorkday4,
            RoadGame.Resources.Time.FirstLetterOfWorkday5,
            RoadGame.Resources.Time.FirstLetterOfWeekend1
        ];

        _daysOfWeek = [
            RoadGame.Resources.Time.Weekend2,
            RoadGame.Resources.Time.Workday1,
            RoadGame.Resources.Time.Workday2,
            RoadGame.Resources.Time.Workday3,
            RoadGame.Resources.Time.Workday4,
            RoadGame.Resources.Time.Workday5,
            RoadGame.Resources.Time.Weekend1
        ];

        _months = [
            RoadGame.Resources.Time.Month1,
            RoadGame.Resources.Time.Month2,
            RoadGame.Resources.Time.Month3,
            RoadGame.Resources.Time.Month4,
        ];
    }

    public static ImmutableArray<LocalizedString> FirstLetterDaysOfWeek
    {
        get
        {
            if (_firstLetterDaysOfWeek is null)
            {
                InitializeTimeResources();
            }

            return _firstLetterDaysOfWeek.Value;
        }
    }

    public static ImmutableArray<LocalizedString> DaysOfWeek
    {
        get
        {
            if (_daysOfWeek is null)
            {
                InitializeTimeResources();
            }

            return _daysOfWeek.Value;
        }
    }

    public static ImmutableArray<LocalizedString> Months
    {
        get
        {
            if (_months is null)
            {
                InitializeTimeResources();
            }

            return _months.Value;
        }
    }

    public static ImmutableArray<LocalizedString> TimeNames
    {
        get
        {
            if (_timeNames is null)
            {
                InitializeTimeResources();
            }

            return _timeNames.Value;
        }
    }

    /// <summary>
    /// Yields each set flag in a fixed Spring-to-Winter order, whatever order the flags were
    /// combined in. For example, Winter|Summer yields Summer, then Winter.
    /// </summary>
    public static IEnumerable<MonthsOfYear> BreakInAllMonths(MonthsOfYear monthFlags)
    {
        if (monthFlags.HasFlag(MonthsOfYear.Spring))
        {
            yield return MonthsOfYear.Spring;
        }

        if (monthFlags.HasFlag(MonthsOfYear.Summer))
        {
            yield return MonthsOfYear.Summer;
        }

        if (monthFlags.HasFlag(MonthsOfYear.Fall))
        {
            yield return MonthsOfYear.Fall;
        }

        if (monthFlags.HasFlag(MonthsOfYear.Winter))
        {
            yield return MonthsOfYear.Winter;
        }
    }

    /// <summary>
    /// Any value other than the first three cases gives 3, including Winter and combined flags such
    /// as Spring|Summer.
    /// </summary>
    public static int MonthInNumber(this MonthsOfYear month) => month switch
    {
        MonthsOfYear.Spring => 0,
        MonthsOfYear.Summer => 1,
        MonthsOfYear.Fall => 2,
        _ => 3,
    };

    /// <summary>
    /// Any number outside 0 to 2 gives Winter, negatives included. That is why the calendar
    /// coroutine wraps month + 1 with % 4 before calling this.
    /// </summary>
    public static MonthsOfYear MonthFromNumber(int month) => month switch
    {
        0 => MonthsOfYear.Spring,
        1 => MonthsOfYear.Summer,
        2 => MonthsOfYear.Fall,
        _ => MonthsOfYear.Winter
    };

    /// <summary>
    /// Moonsday maps to 1 and Starend to 6. Every value not listed falls to 7.
    /// </summary>
    public static int WeekDayInNumber(this Road.Core.DaysOfWeek day) => day switch
    {
        Road.Core.DaysOfWeek.Wavesday => 3,
        Road.Core.DaysOfWeek.Treeday => 2,
        Road.Core.DaysOfWeek.Moonsday => 1,
        Road.Core.DaysOfWeek.Thorneday => 4,
        Road.Core.DaysOfWeek.Flamedawn => 5,
        Road.Core.DaysOfWeek.Starend => 6,
        _ => 7
    };

    /// <summary>
    /// Picks the coarsest format that still fits: 0.5 seconds gives "0.50s", 90 seconds gives
    /// "01:30", and a day or more adds the day count before the clock.
    /// </summary>
    public static string FormatTimeSpanDynamically(TimeSpan timeSpan)
    {
        // Under one second, the escaped dot in s\.ff prints seconds and hundredths. Below a
        // minute, %s prints whole seconds only, so 12.7 seconds gives 12.
        if (timeSpan.TotalSeconds < 1)
        {
            return RoadGame.Resources.Time.Seconds.FormatSafe($"{timeSpan:s\\.ff}");
        }
        else if (timeSpan.TotalMinutes < 1)
        {
            return RoadGame.Resources.Time.Seconds.FormatSafe($"{timeSpan:%s}");
        }
        else if (timeSpan.TotalHours < 1)
        {
            // mm and ss print components of the span rather than totals. That is correct here
            // because the span is under an hour.
            return $"{timeSpan:mm\\:ss}";
        }
        else if (timeSpan.TotalDays < 1)
        {
            return $"{timeSpan:hh\\:mm\\:ss}";
        }
        else
        {
            // dd prints the day component as two digits, so 1 day and 2 hours gives the day text
            // for 01, followed by 02:00:00.
            return $"{RoadGame.Resources.Time.Days.FormatSafe($"{timeSpan:dd}")}, {timeSpan:hh\\:mm\\:ss}";
        }
    }

    public static int ToDayOfMonth(int day)
    {
        // A remainder of 0 is mapped to 21, so days 1 to 21 give 1 to 21, day 22 gives 1 and day
        // 42 gives 21.
        int calcDay = Calculator.FloorToInt(day % DaysPerMonth);
        return calcDay == 0 ? DaysPerMonth : calcDay;
    }

    /// <summary>
    /// Checks rules in index order and skips those already recorded in the save. It returns the
    /// slot of the first rule whose conditions hold and records that rule, so each rule fires at
    /// most once per save. It returns null when no rule applies.
    /// </summary>
    public static TimeSlot? TimeSlotOnDayChange(World world)
    {
        var options = LibraryServices.GetRoadLibrary().OnAdvancedDayTracker.Asset;
        var save = SaveServices.GetOrCreateSave();
        // Once every rule has been recorded, the loop is skipped entirely.
        if (save.TimeSlotOnDayChangeRulesActivated.Count == options.OnBeforeAdvancedDayNotification.Length)
        {
            return null;
        }

        for (int i = 0; i < options.OnBeforeAdvancedDayNotification.Length; ++i)
        {
            if (!save.TimeSlotOnDayChangeRulesActivated.Contains(i))
            {
                var changeOptions = options.OnBeforeAdvancedDayNotification[i];
                // An empty SkipCheckingWhen means the rule is never skipped. The length check
                // keeps an empty list from being matched against the world.
                if (changeOptions.SkipCheckingWhen.Length > 0 && world.Match(changeOptions.SkipCheckingWhen))
                {
                    continue;
                }

                if (RoutineServices.HasConditions(world, changeOptions.Conditions))
                {
                    save.TimeSlotOnDayChangeRulesActivated.Add(i);
                    // Make sure we always unlock this one before returning.
                    return changeOptions.Slot;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Unlike TimeSlotOnDayChange, this does not stop at the first hit. Every unrecorded cutscene
    /// whose CheckAndPlay returns true gets recorded in the same pass. Records are keyed by Name,
    /// so cutscenes that share a name count as played together.
    /// </summary>
    public static void MaybeTriggerOnSlotChange(World world)
    {
        var options = LibraryServices.GetRoadLibrary().OnAdvancedDayTracker.Asset;
        var save = SaveServices.GetOrCreateSave();
        if (save.OnTimeSlotChangeCutscenesActivated.Count == options.OnTimeSlotChangeCutscenes.Length)
        {
            return;
        }

        for (int i = 0; i < options.OnTimeSlotChangeCutscenes.Length; ++i)
        {
            var cutscene = options.OnTimeSlotChangeCutscenes[i];
            string name = cutscene.Name;
            if (!save.OnTimeSlotChangeCutscenesActivated.Contains(name))
            {
                if (StoryServices.CheckAndPlay(world, cutscene))
                {
                    save.OnTimeSlotChangeCutscenesActivated.Add(name);
                }
            }
        }
    }

    public static int FromDayToSlots(int day)
    {
        // Three slots per day: day 2 starts at slot 6.
        return day * 3;
    }

    public static int FromSlotToDay(int totalOfSlots)
    {
        // Slots 0 to 2 give day 0, slots 3 to 5 give day 1, and slot 7 gives day 2.
        return Calculator.FloorToInt(totalOfSlots / 3f);
    }

    /// <summary>
    /// Returns how long it takes until the next day begins.
    /// </summary>
    public static int SlotsUntilNextDay(int totalOfSlots) => 3 - (totalOfSlots % 3);

    public static bool IsReadyTomorrow(int currentTimeInSlots, int deltaSlots)
    {
        // True only when the move crosses exactly one day boundary. From slot 2, adding 1 gives
        // days 1 and 0, so true. From slot 0, adding 1 stays on day 0, so false. From slot 2,
        // adding 4 reaches day 2, so false.
        return FromSlotToDay(currentTimeInSlots + deltaSlots) - FromSlotToDay(currentTimeInSlots) == 1;
    }

    public static void BuildCalendar(ref List<CalendarEvent>[] info)
    {
        var save = SaveServices.GetOrCreateSave();
        BuildCalendar(ref info, save.Time.MonthOfYear, save.Time.YearWithoutBase);
    }

    public static void BuildCalendar(ref List<CalendarEvent>[] info, int day)
    {
        var time = new DayTime(day);
        BuildCalendar(ref info, time.MonthOfYear, time.YearWithoutBase);
    }

    /// <summary>
    /// Callers reuse the same array across calls. Null entries are allocated and existing lists are
    /// cleared, so BuildEventsForMonth only ever adds to empty lists.
    /// </summary>
    public static void BuildCalendar(ref List<CalendarEvent>[] info, MonthsOfYear month, int year)
    {
        // First, let's make sure each day is empty before working with it.
        for (int i = 0; i < info.Length; ++i)
        {
            if (info[i] == null)
            {
                info[i] = new();
            }
            else
            {
                info[i].Clear();
            }
        }

        var save = SaveServices.GetOrCreateSave();
        save.BuildEventsForMonth(month, year, ref info);
    }

    /// <summary>
    /// Disposes any earlier masks, then builds this month and next month, and installs a per-frame
    /// draw callback that reads the local timers. Timed waits play the sounds and shake the camera.
    /// It then waits for Cancel and sets exitStart, which starts the exit animation and cleanup
    /// inside the callback.
    /// </summary>
    public static IEnumerator<Wait> CreateCalendarForMoth(RoadRenderContext render, Entity e, Guid calendarEventGuid)
    {
        if (_calendar != null)
        {
            _calendar?.Dispose();
        }

        if (_nextCalendar != null)
        {
            _nextCalendar?.Dispose();
        }

        CalendarEventAsset? @event = Game.Data.TryGetAsset<CalendarEventAsset>(calendarEventGuid);
        if (@event is null)
        {
            yield return Wait.Stop;
            yield break;
        }

        var save = SaveServices.GetOrCreateSave();

        var sizes = new UiCalendarSizes(render.Camera.Size / 2f);

        var monthDays = new List<CalendarEvent>[22];
        var nextMonthDays = new List<CalendarEvent>[22];

        BuildCalendar(ref monthDays);
        // The month after the current one wraps from Winter to Spring of the following year.
        bool wrapsYear = MonthInNumber(save.Time.MonthOfYear) == 3;
        // Winter of year 2 is followed by Spring of year 3. Fall is followed by Winter of the same
        // year.
        BuildCalendar(ref nextMonthDays, MonthFromNumber((MonthInNumber(save.Time.MonthOfYear) + 1) % 4), wrapsYear ? save.Time.YearWithoutBase + 1 : save.Time.YearWithoutBase);

        _calendar = UiServices.CreateCalendarBackground(sizes, save.Time.Day, monthDays);
        _nextCalendar = UiServices.CreateCalendarBackground(sizes, -1, nextMonthDays);

        float startCalendar = Game.NowUnscaled;
        // A value of -1 means the calendar is not exiting. The callback only starts the exit
        // timeline once this becomes positive at the end of the coroutine.
        float exitStart = -1f;
        float exitDuration = 0.8f;
        float advanceMonthDelay = 1.5f;
        float mothDelay = 1.5f;

        var ui = LibraryServices.GetUiSkin();
        var sounds = LibraryServices.GetUiSoundDatabase();

        // Example: today is day 20 and the event is 3 days away, so mothDay is 23. Then 22 / 21 =
        // 1 is greater than 19 / 21 = 0, so advanceMonth is true, and ToDayOfMonth(23) = 2 puts
        // the highlight on day 2 of the next calendar.
        int mothDay = save.Time.Day;
        if (@event.Time.InDays is int inDays)
        {
            mothDay += inDays;
        }
        else
        {
            GameLogger.Warning("Unsupported event day for " + @event.Name);
        }

        // Landing in a later 21-day month than today slides the view to the next month's calendar.
        bool advanceMonth = (mothDay - 1) / 21 > (save.Time.Day - 1) / 21;

        _ = SoundServices.Play(sounds.Calendar.Open);

        e.SetCustomDraw((r) =>
        {
            float now = Game.NowUnscaled - startCalendar;
            // When advancing, this rises from 0 to 1 over 0.8 seconds, starting 1.5 seconds after
            // opening. Otherwise it stays 0.
            float calendarTransition = advanceMonth ? Calculator.ClampTime(Game.NowUnscaled - (startCalendar + advanceMonthDelay), 0.8f, EaseKind.CubeOut) : 0;
            float exit = exitStart > 0f ? Game.NowUnscaled - exitStart : 0;

            // This is negative until both delays have passed, which is 3 seconds in, so the
            // highlight appears at the same moment the stamp sound plays.
            float dayHightlightTime = Game.NowUnscaled - (startCalendar + mothDelay + advanceMonthDelay);

            const int separation = 20;

            // The slide-out takes 0.8 seconds, but cleanup waits for a full second. At that point
            // both masks are disposed and cleared, and the callback removes itself.
            if (exit >= 1f)
            {
                _calendar?.Dispose();
                _nextCalendar?.Dispose();
                _nextCalendar = null;
                _calendar = null;
                e.RemoveCustomDraw();
                return;
            }

            // X moves left by one calendar width plus the gap, so the next calendar, drawn to the
            // right, slides into view. Y starts 300 below, eases up to 0 within 0.8 seconds, and
            // on exit BackIn pushes it back down by up to 300.
            var offset = new Point(-calendarTransition * (_calendar!.Size.X + separation), (1f - Ease.BackOut(Calculator.ClampTime(now, 0.8f)) + Ease.BackIn(Calculator.ClampTime(exit, exitDuration))) * 300);

            int dayCalendarDrawn = ToDayOfMonth(mothDay);
            var todayHiglight = sizes.GetDayGridRect(dayCalendarDrawn);

            if (advanceMonth)
            {
                // A next-month highlight is moved onto the second calendar so it slides along with
                // it.
                todayHiglight.X += _calendar.Size.X + separation;
            }

            // Today's outline always sits on the first calendar.
            var today = sizes.GetDayGridRect(save.Time.DayOfMonth);

            if (dayHightlightTime > 0f)
            {
                // The outline starts expanded by 18 pixels and shrinks to fit within 0.9 seconds,
                // while fading in over 1 second.
                r.UiBatch.DrawRectangleOutline(todayHiglight.Expand((1f - Calculator.ClampTime(dayHightlightTime, 0.9f, EaseKind.SineInOut)) * 18) + offset, Palette.Colors[7] * Calculator.ClampTime(dayHightlightTime, 1f), 1, 0.7f);
                r.UiBatch.DrawPortrait(@event.Event.Icon, todayHiglight.Center + offset, new DrawInfo(0.72f) with { Color = Color.White * Calculator.ClampTime(dayHightlightTime, 0.9f, EaseKind.QuadOut) });
                render.UiZoom = 1f + Ease.ToAndFrom(Calculator.ClampTime(dayHightlightTime, 0.29f, EaseKind.QuadOut)) * 0.08f;
            }

            r.UiBatch.DrawTexture(_calendar.RenderTarget, sizes.TotalArea.TopLeft + offset, new DrawInfo(0.8f));
            if (advanceMonth)
            {
                r.UiBatch.DrawTexture(_nextCalendar!.RenderTarget, sizes.TotalArea.TopLeft + offset + new Point(_calendar.Size.X + separation, 0), new DrawInfo(0.8f));
            }
            r.UiBatch.DrawRectangleOutline(today + offset, Palette.Colors[5] * Calculator.ClampTime(now, 1f), 1, 0.71f);
        });

        // These waits follow the draw timeline: the scroll sound plays at 1.5 seconds as the slide
        // begins, and the shake and stamp come at 3 seconds with the highlight.
        yield return Wait.ForSeconds(advanceMonthDelay);
        _ = SoundServices.Play(sounds.Calendar.Scroll);

        yield return Wait.ForSeconds(mothDelay);
        render.Camera.Shake(0.5f, 0.25f);

        if (@event.Event.OnStampEvent is SoundEventId stamp)
        {
            _ = SoundServices.Play(stamp);
        }

        yield return Wait.ForSeconds(1f);

        // Input is checked once per frame, and only after at least 4 seconds in total.
        while (!Game.Input.Pressed(InputButtons.Cancel))
        {
            yield return Wait.NextFrame;
        }

        _ = SoundServices.Play(sounds.Calendar.Close);
        exitStart = Game.NowUnscaled;
        render.UiZoom = 1f;
    }

    /// <summary>
    /// Called when a break activity is to be used again. Returns the total of slots until it
    /// can be used again.
    /// </summary>
    public static int CanBreakActivityBeUsed(BreakActivityUseAgainAfter? canUseAfter, int currentTimeInSlots, int lastTimeUsedInSlots)
    {
        // A missing option, or -1 for either time, means no wait is needed.
        if (canUseAfter is not { } options ||
            currentTimeInSlots == -1 ||
            lastTimeUsedInSlots == -1)
        {
            // Break activity can be used.
            return 0;
        }

        // AfterSlots takes priority if both options are set. Example: with afterSlots 4, last use
        // at slot 10 and now slot 12, delta is 2 and this returns 2. A delta equal to afterSlots
        // also gives 0, through the subtraction.
        if (options.AfterSlots is int afterSlots)
        {
            int deltaSlots = currentTimeInSlots - lastTimeUsedInSlots;
            if (deltaSlots > afterSlots)
            {
                return 0;
            }

            int remainingSlots = afterSlots - deltaSlots;
            return remainingSlots;
        }

        // Counts day boundaries crossed, not slots elapsed. Example: afterDays 2, last use at slot
        // 4 (day 1), now slot 5 (day 1): remaining is 2 - 0 - 1 = 1, so the result is 3 + (3 - 2)
        // = 4. That lands on slot 9, which is day 3, where delta reaches 2.
        if (options.AfterDays is int afterDays)
        {
            int daysNow = FromSlotToDay(currentTimeInSlots);
            int daysThen = FromSlotToDay(lastTimeUsedInSlots);
            int delta = daysNow - daysThen;

            if (delta >= afterDays)
            {
                return 0;
            }

            int remainingDays = afterDays - delta - 1;

            return TimeServices.FromDayToSlots(remainingDays) + SlotsUntilNextDay(currentTimeInSlots);
        }

        // When neither option is set, the activity can be used right away.
        return 0;
    }

    /// <summary>
    /// Shared between CreateCalendarForMoth and its draw callback. Only the newest pair is kept.
    /// </summary>
    static Mask2D? _calendar = null;
    static Mask2D? _nextCalendar = null;
}
