using Murder.Assets;
using Murder.Diagnostics;
using Murder.Serialization;
using Murder.Utilities;
using Road.Assets;
using Road.Services;
using System.Text.Json.Serialization;

namespace Road.Core;

/// <summary>
/// Represents an exact day and time.
/// </summary>
public readonly struct DayTime
{
    /// <summary>
    /// Every constructor sets this to zero.
    /// </summary>
    public readonly float SlotChangeTime;
    public readonly TimeSlot Slot;
    public readonly int Day;
    public DayTimeFlags Flags { get; init; } = DayTimeFlags.None;
    public readonly float TimeRatio;
    public float Total => Day + TimeRatio;
    public static DayTime Zero => new(0, 0f, DayTimeFlags.None);

    public DayTime() 
    {
        SlotChangeTime = 0;
        Day = 0;
        TimeRatio = 0f;
        Slot = TimeSlot.Invalid;
    }

    /// <summary>
    /// Chains to the parameterless constructor, so Slot stays Invalid and TimeRatio stays zero.
    /// </summary>
    public DayTime(int day) : this() { Day = day; }
    public DayTime(int day, float timeRatio, DayTimeFlags flags)
    {
        SlotChangeTime = 0;
        Day = day;
        TimeRatio = timeRatio;
        // Slot is derived from the ratio: 0.5 gives Afternoon, a negative ratio gives Never.
        Slot = GetSlotFromTime(timeRatio);
        Flags = flags;
    }

    public DayTime(int day, TimeSlot timeSlot, DayTimeFlags flags)
    {
        SlotChangeTime = 0;            
        Day = day;
        // Slot Never or Invalid maps to ratio 1, the end of the day.
        TimeRatio = GetTimeFromSlot(timeSlot);
        Slot = timeSlot;
        Flags = flags;
    }

    public float FloatDifference(DayTime other) => FloatDifference(other, this);
    public DayTime ToNeverway() => new(Day, TimeSlot.Never, Flags);
    /// <summary>
    /// Recomputes the slot from TimeRatio, so a Never slot becomes Night again while the Never flag
    /// marks Neverway.
    /// </summary>
    public DayTime KeepSlotInNeverway() => new(Day, TimeRatio, Flags | DayTimeFlags.Never);
    public DayTime KeepSlotOutOfNeverway() => new(Day, TimeRatio, Flags & ~DayTimeFlags.Never);
    public DayTime GoToSlot(TimeSlot slot) => new(Day, GetTimeFromSlot(slot), Flags);


    /// <summary>
    /// Advances to the next day, at the given wake up time.
    /// </summary>
    /// <param name="wakeUpTime">Time ratio of the new day.</param>
    public DayTime AdvanceDay(float wakeUpTime) => new(Day + 1, wakeUpTime, Flags);

    /// <summary>
    /// Advances to the start of the next slot of the same day.
    /// </summary>
    public DayTime AdvanceTime()
    {
        if(Slot == TimeSlot.Night)
        {
            GameLogger.Warning("Advancing time from night, this should not happen unless your are debugging.");
            return AdvanceDay(0);
        }

        // Relies on Morning, Afternoon and Night having consecutive enum values.
        return new(Day, (TimeSlot)((int)Slot + 1), Flags);
    }

    /// <summary>
    /// Keeps the day, but exactly at midnight. Useful for advancing to the next day in a precise manner.
    /// </summary>
    internal DayTime AtMidnight() => new(Day, 1, Flags);

    /// <summary>
    /// Treats DaysOfWeek as bit flags, so a combined mask matches any of its days.
    /// </summary>
    internal bool HasFlag(DaysOfWeek availableAtDay) => (DayOfWeekKind & availableAtDay) != 0;

    internal bool HasFlag(TimeSlotFlags availableAtTime) => (ConvertToTimeSlotFlags(Slot) & availableAtTime) != 0;
    /// <summary>
    /// Month starts at 0 and can go up to 11
    /// </summary>
    public int Month => Calculator.FloorToInt((float)Day / TimeServices.DaysPerMonth) % RoadSaveData.Months.Length;

    /// <summary>
    /// Day of the week starts at 0 and can go up to <see cref="RoadSaveData.DaysOfWeekNames"/>
    /// </summary>
    public int DayOfWeek => Calculator.FloorToInt(Day % RoadSaveData.DaysOfWeekNames.Length);

    /// <summary>
    /// Day of the month starts at 0 and can go up to 20 (based on <see cref="TimeServices.DaysPerMonth"/>)
    /// </summary>
    public int DayOfMonth => TimeServices.ToDayOfMonth(Day);

    /// <summary>
    /// Year of the epoch, starting at year 78.
    /// </summary>
    public int Year => YearWithoutBase + 78;

    /// <summary>
    /// Year of the epoch, starting at year 0.
    /// </summary>
    public int YearWithoutBase => Calculator.FloorToInt((float)Day / RoadSaveData.DaysInYear);
    /// <summary>
    /// Neverway holds either through the slot or through the flag kept by KeepSlotInNeverway.
    /// </summary>
    public bool IsNeverway => Slot == TimeSlot.Never || Flags.HasFlag(DayTimeFlags.Never); 
    
    /// <summary>
    /// Month of the year
    /// </summary>
    public MonthsOfYear MonthOfYear => TimeServices.MonthFromNumber(Month);

    /// <summary>
    /// Which of the days of the week is today?
    /// </summary>
    public DaysOfWeek DayOfWeekKind => DaysOfWeekProperties.ToDayOfWeek(DayOfWeek);

    /// <summary>
    /// What is the name of the month?
    /// </summary>
    public LocalizedString MonthName => RoadSaveData.Months[Month];

    /// <summary>
    /// What is the string name of the day? I.e. Monday.
    /// </summary>
    public LocalizedString DayOfWeekName => TimeServices.DaysOfWeek[DayOfWeek];

    /// <summary>
    /// Calculate seconds inside the current slot.
    /// </summary>
    public int ToSeconds()
    {
        float seconds = DurationForSlot(Slot) * TimeServices.OneMinute;

        // Fraction of the slot elapsed times the slot's length in seconds; halfway through a slot
        // of 120 seconds gives 60.
        return Calculator.RoundToInt((TimeRatio - GetTimeFromSlot(Slot)) / (1f / 3) * seconds);
    }

    public float MinimumTimeRatioForSlot => GetTimeFromSlot(Slot);
    /// <summary>
    /// Uses the next enum value, so for Night it reaches the fallback ratio of 1.
    /// </summary>
    public float MaximumTimeRatioForSlot => GetTimeFromSlot(Slot + 1);

    public override string ToString() => $"{Day}, {DayOfWeekKind}, {Slot} at {TimeRatio}";
    public override int GetHashCode() => Total.GetHashCode();

    public static bool operator ==(DayTime a, DayTime b)
    {
        // Equality tolerates small float error in the ratio, but GetHashCode and Equals(DayTime)
        // use exact Total.
        if (a.Day != b.Day)
        {
            return false;
        }

        return Calculator.AlmostEqual(a.TimeRatio, b.TimeRatio);
    }
    public static bool operator !=(DayTime a, DayTime b) => !(a == b);
    public static bool operator <(DayTime a, DayTime b)
    {
        if (a.Day == b.Day)
        {
            return a.TimeRatio < b.TimeRatio;
        }

        return a.Day < b.Day;
    }

    public static bool operator >(DayTime a, DayTime b) => b < a;

    public static bool operator <=(DayTime a, DayTime b)
    {
        // Exact float comparison here, unlike the tolerant ==.
        if (a.Day == b.Day && a.TimeRatio == b.TimeRatio)
        {
            return true;
        }

        return a < b;
    }

    public static bool operator >=(DayTime a, DayTime b) => b <= a;

    public static DayTime operator +(DayTime daytime, float time)
    {
        float ratio = daytime.TimeRatio + time;

        // The day only carries when ratio is above 1; negative ratios do not roll back a day.
        int day = ratio > 1 ? Calculator.FloorToInt(ratio) : 0;
        // The remainder is used as the ratio, so 0.2 plus 0.1 gives
        // ratio 0.3 on the same day.
        return new(daytime.Day + day, ratio - day, daytime.Flags);
    }

    public static DayTime operator -(DayTime daytime, float time) => daytime + -time;
    public override bool Equals(object? obj)
    {
        if (obj is DayTime dayTime)
        {
            return this == dayTime;
        }
        return false;
    }

    public bool Equals(DayTime other)
    {
        return Total.Equals(other.Total);
    }

    public static float FloatDifference(DayTime start, DayTime end)
    {
        return end.Total - start.Total;
    }

    private static TimeSlot GetSlotFromTime(float time) => time switch
    {
        < 0 => TimeSlot.Never,
        < 1f / 3 => TimeSlot.Morning,
        < 2f / 3 => TimeSlot.Afternoon,
        _ => TimeSlot.Night,
    };

    private static float GetTimeFromSlot(TimeSlot slot) => slot switch
    {
        TimeSlot.Morning => 0,
        TimeSlot.Afternoon => 1f / 3,
        TimeSlot.Night => 2f / 3,
        _ => 1,
    };

    /// <summary>
    /// Counts slots since day zero; a Never slot counts one less than the day's base.
    /// </summary>
    internal int CalculateTimeInSlots() => Day * 3 + (Slot == TimeSlot.Never ? -1 : (int)Slot - 1);

    public static TimeSlotFlags ConvertToTimeSlotFlags(TimeSlot slot) => slot switch
    {
        TimeSlot.Morning => TimeSlotFlags.Morning,
        TimeSlot.Afternoon => TimeSlotFlags.Afternoon,
        TimeSlot.Night => TimeSlotFlags.Night,
        TimeSlot.Never => TimeSlotFlags.Never,
        _ => TimeSlotFlags.Invalid,
    };

    public static float DurationForSlot(TimeSlot slot)
    {
        // Reads slot lengths from the road library asset on every call.
        RoadLibraryAsset rd = LibraryServices.GetRoadLibrary();
        return slot switch
        {
            TimeSlot.Morning => rd.MorningDuration,
            TimeSlot.Afternoon => rd.AfternoonDuration,
            _ => rd.NightDuration
        };
    }
}
