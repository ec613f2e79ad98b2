using Bang;
using Bang.Interactions;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Core.Sounds;
using Murder.Services;
using Murder.Utilities;
using Road.Core;
using Road.Services;
using System.Collections.Immutable;

namespace Road.Assets;

public readonly struct CalendarEvent
{
    public CalendarEvent() { }

    /// <summary>
    /// Icon displayed for the event.
    /// </summary>
    public Murder.Core.Portrait Icon { get; init; } = new();

    public readonly bool IconIsBackground = false;

    /// <summary>
    /// Small calendar icon that displays when the event ends.
    /// </summary>
    public Murder.Core.Portrait? SmallCalendarIcon { get; init; } = null;

    /// <summary>
    /// Defines calendar's flags for its entry style.
    /// </summary>
    public readonly CalendarFlags Flags = CalendarFlags.None;

    /// <summary>
    /// List of buffs to apply when event is active.
    /// </summary>
    [GameAssetId<BuffAsset>]
    public readonly ImmutableArray<Guid>? Buffs = null;

    /// <summary>
    /// Description of event.
    /// </summary>
    [Serialize] private readonly LocalizedString? _fixedDescription;

    /// <summary>
    /// Alternative form of serializing dialogs.
    /// </summary>
    [Serialize] private readonly SituationComponent? _dynamicDescription;

    public string Description
    {
        get
        {
            // A fixed description takes priority over the dynamic one. It is formatted with
            // FormatDescription when that is set.
            if (_fixedDescription is not null) return FormatDescription is { } ? StringHelper.FormatSafe((string)_fixedDescription.Value, FormatDescription) : (string)_fixedDescription.Value;

            // The first line of the situation dialogue is used, with no speaker or interactor
            // context.
            if (_dynamicDescription is not null) return DialogueServices.FetchFirstLine(null!, null!, _dynamicDescription.Value);

            // With neither description set, this returns the empty string.
            return string.Empty;
        }
    }

    /// <summary>
    /// If specified, will format the description after localization.
    /// </summary>
    [HideInEditor, Serialize] public LocalizedString? FormatDescription { get; init; } = null;

    public CalendarEventUnlockedInfo ToInfo() =>
        new(Icon, Description);

    /// <summary>
    /// Event that will play a sound once self is stamped on the calendar.
    /// </summary>
    [Tooltip(tooltip: "Sound when stamping this event")] public readonly SoundEventId? OnStampEvent;

    /// <summary>
    /// Optional interaction when it's the day of the event.
    /// </summary>
    [Serialize, Tooltip(tooltip: "Optional actions when it's the day of the event")]
    public readonly ImmutableArray<IInteractiveComponent>? OnDay;
}

public readonly struct CalendarDayTime
{
    [Slider(1, 21)]
    public readonly int DayInMonth = 1;
    public readonly MonthsOfYear Month = MonthsOfYear.Spring;
    /// <summary>
    /// Assumes every month has 21 days, matching the slider range. Day 5 of a month numbered 1
    /// gives day 26.
    /// </summary>
    public int ToDay => DayInMonth + (Month.MonthInNumber()) * 21;

    public CalendarDayTime() { }
}

public readonly struct CalendarEventTime
{
    public readonly RepeatEvery Repeat = RepeatEvery.Never;
    public readonly DaysOfWeek? DayOfWeek;
    public readonly CalendarDayTime? Day;

    public CalendarEventTime() { }
}

public readonly struct CalendarTrigger
{
    public readonly int? InDays;
    [Tooltip("If null, this applies all day")]
    public readonly TimeSlotFlags? DuringSlot;
    public readonly CalendarEventTime? OnDay;

    public CalendarTrigger() { }
    private CalendarTrigger(int inDays) { this.InDays = inDays; }
    /// <summary>
    /// Counts how many day boundaries a wait of pendingTimeInSlots crosses, at three slots per day.
    /// For example, starting at slot 4 (day 1) and waiting 5 slots reaches slot 9 (day 3), so the
    /// trigger fires in 2 days.
    /// </summary>
    public static CalendarTrigger ToCalendarTrigger(int currentTimeInSlots, int pendingTimeInSlots)
    {
        var currentDay = Calculator.FloorToInt(currentTimeInSlots / 3f);
        return new(Calculator.FloorToInt((currentTimeInSlots + pendingTimeInSlots) / 3f) - currentDay);
    }
}
