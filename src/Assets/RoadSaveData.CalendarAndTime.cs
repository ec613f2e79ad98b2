/*
 * Keeps the save's equipment queries, a calendar of one-time, recurring and birthday events,
 * incoming emails, the in-game clock with its Neverway detour, and daily rain. Clock changes go
 * through ApplyAfterAdvanceTime or AdvanceDay. These reset slot or day blackboard values, run
 * CheckCalendar to apply today's buffs and interactions, and refresh time-driven blackboard flags
 * in TrackTimeEvents. They then message every entity that carries TimeSlotChangeTrackerComponent.
 * Calendar events live in two dictionaries keyed by event asset guid: one-time events map to an
 * absolute day, and recurring ones map to the day they were added. _timeBeforeNeverway holds the
 * clock saved on entering Neverway until ApplyAfterAdvanceTime clears it.
 */
using Bang;
using Bang.Entities;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Road.Components;
using Road.Core;
using Road.Core.Inventory;
using Road.Core.Skills;
using Road.Core.Sounds;
using Road.Data;
using Road.Services;
using Murder;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Core.Geometry;
using Murder.Data;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using System.Numerics;
using Murder.Save;
using Murder.Services;
using Murder.Core.Dialogs;

namespace Road.Assets;

public partial class RoadSaveData : SaveData
{

    /// <summary>
    /// Resolves the item equipped at the slot, loads its SkillAsset and returns a level. Returns
    /// null when the slot is empty, the asset is not found, or the asset has no levels.
    /// </summary>
    internal CharacterSkill? TryGetSkillAt(EquipmentSlot slot)
    {
        if (TryGetEquippedItemAt(slot)?.Item is not { } item)
        {
            return null;
        }

        var skillGuid = item.Skill;
        var asset = Game.Data.TryGetAsset<SkillAsset>(skillGuid);
        if (asset is null || asset.Levels.Length == 0)
        {
            return null;
        }
        // Only level zero is returned; later levels in the asset are not consulted here.
        return asset.Levels[0];
    }

    /// <summary>
    /// Assigns the pocket-tracker flag and returns the value just assigned, so the result always
    /// equals activate.
    /// </summary>
    internal bool SetSkillStatus(bool activate) => _pocketTracker = activate;

    /// <summary>
    /// Sword is checked against its own guid field. Armour slots are checked against _equippedItems
    /// by index, where an index of -1 or past the array end counts as unequipped. Every other slot
    /// falls through to the Pocket guid.
    /// </summary>
    internal bool IsSlotEquipped(EquipmentSlot slot)
    {
        if (slot == EquipmentSlot.Sword)
        {
            return _sword != Guid.Empty;
        }

        if (ItemServices.IsArmour(slot))
        {
            var index = slot.ToIndex();
            if (index == -1 || index >= _equippedItems.Length)
            {
                return false;
            }
            return _equippedItems[index] != Guid.Empty;
        }

        return Pocket != Guid.Empty;
    }

    /// <summary>
    /// Compares only against the pocket and sword guids; armour entries in _equippedItems are not
    /// examined by this overload.
    /// </summary>
    internal bool IsItemEquipped(Guid itemAssetGuid)
    {
        if (Pocket == itemAssetGuid)
        {
            return true;
        }

        if (_sword == itemAssetGuid)
        {
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// True only when the guid sits in the pocket and the pocket is active; a sword match does not
    /// count here.
    /// </summary>
    internal bool IsItemEquippedAndCurrentlyInUse(Guid itemAssetGuid) => Pocket == itemAssetGuid && IsPocketActive;

    /// <summary>
    /// Rejects items whose slot reports it cannot be equipped before falling back to the guid-only
    /// comparison.
    /// </summary>
    internal bool IsItemEquipped(Guid itemAssetGuid, Item item)
    {
        if (!item.Slot.CanEquip())
        {
            return false;
        }

        return IsItemEquipped(itemAssetGuid);
    }
    
    internal bool IsItemEquipped(RuntimeItem item)
    {
        return IsItemEquipped(item.AssetGuid, item.Item);
    }

    /// <summary>
    /// Minutes converted into number slots.
    /// </summary>
    public int TimeInSlots => (_timeBeforeNeverway ?? Time).CalculateTimeInSlots();

    public int DayOnMonth => Time.DayOfMonth;
    public int DayOfWeek => Time.DayOfWeek;
    public DaysOfWeek DayOfWeekEnum => DayOfWeek.ToDayOfWeek();
    public LocalizedString DayOfWeekName => Time.DayOfWeekName;

    public LocalizedString Month => Time.MonthName;

    /// <summary>
    /// Slot values of zero or below map to the last entry in TimeNames; any other slot indexes the
    /// array directly by its numeric value.
    /// </summary>
    public LocalizedString TimeName => TimeServices.TimeNames[((int)Time.Slot <= 0) ? TimeServices.TimeNames.Length - 1 :  (int)Time.Slot];
    /// <summary>
    /// Counted from the day-of-week name table, so the week arithmetic in this class follows that
    /// table's length.
    /// </summary>
    public static int TotalDaysOfWeek => DaysOfWeekNames.Length;
    public static ImmutableArray<LocalizedString> FirstLetterDaysOfWeekNames => TimeServices.FirstLetterDaysOfWeek; 
    public static ImmutableArray<LocalizedString> DaysOfWeekNames => TimeServices.DaysOfWeek;
    public static ImmutableArray<LocalizedString> Months => TimeServices.Months;

    /// <summary>
    /// Serialized so the unlock survives saving; in this class only AfterModifiedCalendar sets it.
    /// </summary>
    [Bang.Serialize]
    public bool HasUnlockedCalendar
    {
        get;
        private set;
    }

    /// <summary>
    /// Uses today's day as the base and keeps the asset's own trigger.
    /// </summary>
    public bool AddCalendarEvent(World world, Guid @event) => 
        AddCalendarEvent(world, @event, Time.Day, null);
    
    /// <summary>
    /// This will add a one time event to the calendar at the provided number of slots and into the future.
    /// </summary>
    public bool AddOneTimeCalendarEvent(World world, Guid @event, int inSlots)
    {
        // Builds a trigger from the current slot count plus inSlots; while in Neverway, the
        // current slot count comes from the saved pre-Neverway clock. This trigger replaces the
        // asset's Time trigger in the general overload.
        var overrideTrigger = CalendarTrigger.ToCalendarTrigger(TimeInSlots, inSlots);
        return AddCalendarEvent(world, @event, Time.Day, overrideTrigger);
    }

    /// <summary>
    /// Delays a single use event for a certain number of days.
    /// </summary>
    public bool DelayOneTimeCalendarEvent(World world, Guid @event, int day)
    {
        // Only events already in the one-time dictionary can be delayed; recurring events and
        // unknown guids return false.
        if (!_oneTimeCalendarEvents.TryGetValue(@event, out var totalDay))
        {
            return false;
        }

        // Shifts the stored absolute day and then re-runs CheckCalendar for today. For example, an
        // event due on day 40 delayed by 3 moves to day 43.
        _oneTimeCalendarEvents[@event] = totalDay + day;
        CheckCalendar(world);
        return true;
    }

    /// <summary>
    /// Add an event to the calendar for, with the option to override the "trigger".
    /// </summary>
    public bool AddCalendarEvent(World world, Guid @event, int day, CalendarTrigger? overrideTrigger)
    {
        // Unknown asset guids are rejected before any side effect.
        if (Game.Data.TryGetAsset<CalendarEventAsset>(@event) is not { } calendarEvent)
        {
            return false;
        }

        // OnAdded interactions run against the player as soon as the asset is found, even if no
        // trigger ends up being stored below. When there is no player entity, they are skipped.
        if (calendarEvent.OnAdded is { } onAdded)
        {
            if (world.TryGetUniqueEntityPlayer() is { } player)
            {
                foreach (var interaction in onAdded)
                {
                    interaction.Interact(world, player, null);
                }
            }
        }

        // An override trigger fully replaces the asset's trigger.
        var trigger = overrideTrigger ?? calendarEvent.Time;

        bool added = false;

        // InDays is checked before OnDay, so it wins when both exist. For example, day 12 with
        // InDays 5 stores day 17 as a one-time event.
        if (trigger.InDays is { } inDays)
        {
            _oneTimeCalendarEvents[@event] = day + inDays;
            added = true;
        }
        
        else if (trigger.OnDay is { } onDay)
        {
            // A non-repeating OnDay converts its date to a day number and adds YearWithoutBase. If
            // the date is missing, only a warning is logged, yet added still becomes true.
            if (onDay.Repeat == RepeatEvery.Never)
            {
                if (onDay.Day is not { } time)
                {
                    GameLogger.Warning($"Missing Time.OnDay.Day information for {@event}.");
                }
                else
                {
                    _oneTimeCalendarEvents[@event] = time.ToDay + Time.YearWithoutBase;   
                }
            }
            else
            {
                // Recurring events remember the day they were added; BuildEventsForMonth derives
                // their row from it.
                _recurringCalendarEvents[@event] = day;
            }

            added = true;
        }

        // commmon updates if anything was added as a trigger
        if (added)
        {
            CheckCalendar(world);
            AfterModifiedCalendar();
        }
        
        return added;
    }


    /// <summary>
    /// Remove a calendar event so that when the day or time changes it will no longer trigger.
    /// </summary>
    public void RemoveCalendarEvent(Guid @event)
    {
        // Removing from both dictionaries means callers need not know the event kind; unknown
        // guids are simply not found.
        _oneTimeCalendarEvents.Remove(@event);
        _recurringCalendarEvents.Remove(@event);
    }

    /// <summary>
    /// Fills result, indexed by day of month, from birthdays, deaths, mortgage markers and both
    /// event dictionaries. The caller must supply an existing list in every row, because rows are
    /// cleared and appended to in place.
    /// </summary>
    public void BuildEventsForMonth(MonthsOfYear month, int year, ref List<CalendarEvent>[] result)
    {
        // If DaysInYear were 120 and DaysInMonth 30, then year 1 with month number 2 gives a first
        // day of 120 + 60 + 1 = 181 and a last day of 210.
        int totalDayAtYear = year * DaysInYear;
        int firstDayOfMonth = totalDayAtYear + (int)month.MonthInNumber() * DaysInMonth + 1; // days start at 1
        int lastDayOfMonth = firstDayOfMonth + DaysInMonth - 1; // days start at 1

        var uiSkin = LibraryServices.GetUiSkin();
        
        // Row 1 holds the first day of the month; the loop stops early if result has fewer rows
        // than the month has days.
        int rowIndex = 1;
        for (int i = firstDayOfMonth; i <= lastDayOfMonth && rowIndex < result.Length; i++, rowIndex++)
        {
            List<CalendarEvent> currentDay = result[rowIndex];
            // Only the rows visited by this loop are cleared before being refilled.
            currentDay.Clear();            
            
            // Birthdays are keyed by day within the year, so the year offset is removed here.
            // Deaths and mortgage sets use the absolute day i.
            int totalDay = i - totalDayAtYear;
            
            // birthdays
            if (_npcBirthdays.TryGetValue(totalDay, out NpcId id))
            {
                if (GetProfile(id) is { } profile)
                {
                    var birthday = uiSkin.CalendarData.Birthday;
                    currentDay.Add(birthday with 
                    {
                        Icon = profile.NpcIcon,
                        FormatDescription = GetNpcName(id)
                    });
                }
            }

            if (Deaths.Contains(i))
            {
                currentDay.Add(uiSkin.CalendarData.Death);
            }
            
            // A paid payment wins over a missed one, and either one hides the due marker for that
            // day.
            if (MortgagePaymentsPaid.Contains(i))
            {
                currentDay.Add(uiSkin.CalendarData.MortgagePaid);
            }
            else if (MortgagePaymentsMissed.Contains(i))
            {
                currentDay.Add(uiSkin.CalendarData.MortgageMissed);
            }
            else if (GameplayBlackboard.UnlockedMortgage)
            {
                // The due marker repeats weekly on every day that shares NextMortgageDeadlineDay's
                // remainder modulo the week length. With a 7-day week and deadline day 10, days 3,
                // 17 and 24 all match.
                if ((NextMortgageDeadlineDay) % DaysOfWeekNames.Length == (i) % DaysOfWeekNames.Length)
                {
                    currentDay.Add(uiSkin.CalendarData.MortgageDue);
                }
            }
        }

        foreach (var (@event, sinceBase) in _oneTimeCalendarEvents)
        {
            // One-time events outside the month's absolute day range are skipped.
            if (sinceBase < firstDayOfMonth || sinceBase > lastDayOfMonth)
            {
                continue;
            }

            if (Game.Data.TryGetAsset<CalendarEventAsset>(@event) is not { } ev)
            {
                continue;
            }
            
            // Converts the stored absolute day into the row index for the month view.
            rowIndex = TimeServices.ToDayOfMonth(sinceBase);
            result[rowIndex].Add(ev.Event);
        }
        
        // Recurring events are placed using the asset's own trigger, not any override passed when
        // they were added.
        foreach (var (@event, sinceBase) in _recurringCalendarEvents)
        {
            if (Game.Data.TryGetAsset<CalendarEventAsset>(@event) is not { } ev)
            {
                continue;
            }

            if (ev.Time.OnDay is not { } trigger)
            {
                continue;
            }
            
            // The row comes from the day the event was added, so a monthly event appears on that
            // same day of every month.
            rowIndex = TimeServices.ToDayOfMonth(sinceBase);
            var currentDay = result[rowIndex];
            
            if (trigger.Repeat == RepeatEvery.Year)
            {
                // Yearly events compare the added day's position within its year with the month's
                // range measured from the year start.
                int yearlyTime = sinceBase % DaysInYear;
                if (yearlyTime < firstDayOfMonth - totalDayAtYear || yearlyTime > lastDayOfMonth - totalDayAtYear)
                {
                    continue;   
                }

                currentDay.Add(ev.Event);
            }

            else if (trigger.Repeat == RepeatEvery.Month)
            {
                currentDay.Add(ev.Event);
            }

            else if (trigger.Repeat == RepeatEvery.Week)
            {
                if (trigger.DayOfWeek is {} dayOfWeek)
                {
                    // add to all days of the week until the month ends
                    int offset = Math.Clamp(dayOfWeek.WeekDayInNumber() % DaysOfWeekNames.Length - 1, 0, 20);
                    // The offset is the weekday number modulo the week length, minus one, clamped
                    // to 0..20. The event is then written every week-length rows from there. With
                    // a 7-day week and offset 2, a 28-day month gets rows 2, 9, 16 and 23.
                    for (int itemIndex = offset; itemIndex < DaysInMonth; itemIndex += DaysOfWeekNames.Length)
                    {                   
                        currentDay = result[itemIndex];
                        currentDay.Add(ev.Event);
                    }
                }
                else
                {
                    GameLogger.Warning("Missing day of the week for recurring event.");
                }
            }
        }
    }


    /// <summary>
    /// Flags birthdays as unlocked in the gameplay blackboard and then loads every NPC profile's
    /// birthday into _npcBirthdays, keyed by day within the year. Later calls return at once.
    /// </summary>
    public void UnlockBirthdays()
    {
        if (GameplayBlackboard.UnlockedBirthdays)
        {
            return;
        }

        SaveServices.SetGameplayValue("UnlockedBirthdays", true);
        
        foreach ((var _, var asset) in Game.Data.FilterAllAssets(typeof(NpcProfileAsset)))
        {
            var profile = (NpcProfileAsset)asset;
            if (profile.Birthday is { } time)
            {
                int day = time.ToDay;
                // NPCs sharing a birthday collide on the same key, and the profile enumerated
                // later replaces the earlier one.
                _npcBirthdays[day] = profile.Id;
            }
        }

        AfterModifiedCalendar();
    }

    /// <summary>
    /// Adds a single NPC's birthday. Returns false once all birthdays are unlocked, or when the
    /// profile or its birthday is missing.
    /// </summary>
    public bool UnlockBirthday(NpcId id)
    {
        if (GameplayBlackboard.UnlockedBirthdays)
        {
            return false;
        }
        
        if (GetProfile(id) is not { } profile)
        {
            return false;
        }

        if (profile.Birthday is not {} time)
        {
            return false;
        }

        int day = time.ToDay;
        _npcBirthdays[day] = profile.Id;
        AfterModifiedCalendar();
        return true;
    }

    /// <summary>
    /// Every calendar change raises the pending notification and marks the calendar unlocked for
    /// good.
    /// </summary>
    private void AfterModifiedCalendar()
    {
        HasPendingCalendarNotification = true;
        HasUnlockedCalendar = true;
    }

    /// <summary>
    /// Each email guid is accepted once; emails with unknown assets are refused without being
    /// recorded.
    /// </summary>
    internal bool ReceiveEmail(Guid email)
    {
        if (_emailsReceived.Contains(email))
        {
            return false;
        }

        if (Game.Data.TryGetAsset<EmailAsset>(email) is not {} asset)
        {
            return false;
        }

        _emailsReceived.Add(email);
        // The received day is today plus the asset's delay. The index is the list size before
        // adding, and it serves as a tiebreak when sorting.
        EmailsReceivedWithDate.Add(new EmailReceivedInfo(email, Time.Day + asset.ReceivedAtDay, EmailsReceivedWithDate.Count));
        EmailsReceivedWithDate.Sort(SortEmail); // keep sorted. Note that this is slow but the lists are smol
        
        return true;

        // Sorts the newest received day first, and within the same day puts the email added later
        // first. For example, (day 5, index 0), (5, 1) and (3, 2) sort as (5, 1), (5, 0), (3, 2).
        static int SortEmail(EmailReceivedInfo e1, EmailReceivedInfo e2) {
            if (e1.ReceivedDay == e2.ReceivedDay)
            {
                return e2.IndexWhenAdded.CompareTo(e1.IndexWhenAdded);
            }
            else if (e1.ReceivedDay > e2.ReceivedDay)
            {
                return -1;
            }
            return 1;
        }
    }

    /// <summary>
    /// True only on the exact deadline day, with the mortgage unlocked, that deadline not already
    /// recorded as missed, and the last payment unpaid.
    /// </summary>
    public bool IsMortgageDue => GameplayBlackboard.UnlockedMortgage
                            && !MortgagePaymentsMissed.Contains(NextMortgageDeadlineDay)
                            && Time.Day == NextMortgageDeadlineDay && !PaidLastMortgage;

    /// <summary>
    /// Replaces only the time ratio, keeping the day and flags, and runs none of the after-advance
    /// processing.
    /// </summary>
    public void IncreaseTime(float ratio)
    {
        Time = new DayTime(Time.Day, ratio, Time.Flags);
    }
    
    /// <summary>
    /// A non-time related feature where you enter the game's of Neverway.
    /// </summary>
    public void AdvanceToNeverway()
    {
        // Because ??= keeps the first saved clock, entering Neverway again while already there
        // does not overwrite the real time.
        _timeBeforeNeverway ??= Time;
        Time = Time.ToNeverway();
        
        // The sound flag is written only when it is not already set.
        if (!SoundBlackboard.IsNeverway)
        {
            SaveServices.SetSoundValue("IsNeverway", true);
        }
    }

    /// <summary>
    /// Unlike AdvanceToNeverway, this does not store the pre-Neverway clock.
    /// </summary>
    public void IntoNeverwayTime()
    {
        Time = Time.KeepSlotInNeverway();
        if (!SoundBlackboard.IsNeverway)
        {
            SaveServices.SetSoundValue("IsNeverway", true);
        }
    }

    
    /// <summary>
    /// Remove the player from Neverway.
    /// </summary>
    public void ResumeTimeAfterNeverway(World world)
    {
        // Does nothing outside Neverway, so the misplace flag and notification do not fire.
        if (!Time.IsNeverway)
        {
            return;
        }

        SaveServices.SetStateValue("MisplaceHappenedRecently", true);

        if (_timeBeforeNeverway is { } time)
        {
            // The saved clock is restored before the slot conversion. Passing only Notify runs the
            // calendar, time events and entity messages without the reset branch, then clears the
            // saved clock.
            Time = _timeBeforeNeverway.Value;
        }

        Time = Time.KeepSlotOutOfNeverway();
        ApplyAfterAdvanceTime(world, OnSlotChangeFlags.Notify);
    }

    public void AdvanceTimeTo(World world, int day, float ratio, bool forceNotify = false)
    {
        // Slot counts are compared before and after the change. NotifyAndReset is used only when
        // the slot changed or forceNotify is set; otherwise None is passed.
        int currentTimeInSlots = TimeInSlots;
        Time = new DayTime(day, ratio, Time.Flags);
        OnSlotChangeFlags flags = OnSlotChangeFlags.None;
        if (forceNotify || TimeInSlots != currentTimeInSlots)
            flags = OnSlotChangeFlags.NotifyAndReset;

        ApplyAfterAdvanceTime(world, flags);
    }
    
    public void AdvanceTimeTo(World world, float ratio)
    {
        int currentTimeInSlots = TimeInSlots;
        // Same as the day overload but keeps the current day and has no force option.
        Time = new DayTime(Time.Day, ratio, Time.Flags);
        
        OnSlotChangeFlags flags = OnSlotChangeFlags.None;
        if (TimeInSlots != currentTimeInSlots)
            flags = OnSlotChangeFlags.NotifyAndReset;

        ApplyAfterAdvanceTime(world, flags);
    }

    public void AdvanceTimeToDay(World world, int day)
    {
        // Always resets with the day-switch flag, which also clears pending day values and today's
        // fired events. Unlike AdvanceDay, it does no end-of-day processing.
        Time = new DayTime(day, Time.TimeRatio, Time.Flags);
        ApplyAfterAdvanceTime(world, OnSlotChangeFlags.NotifyAndReset | OnSlotChangeFlags.IsDaySwitch);
    }

    public void AdvanceTime(World world)
    {
        // Lets DayTime step the clock and always notifies with reset.
        Time = Time.AdvanceTime();
        ApplyAfterAdvanceTime(world, OnSlotChangeFlags.NotifyAndReset);
    }
    
    public void AdvanceToMidnight(World world)
    {
        int currentTimeInSlots = TimeInSlots;
        Time = Time.AtMidnight();
        OnSlotChangeFlags flags = OnSlotChangeFlags.None;
        if (TimeInSlots != currentTimeInSlots)
            flags = OnSlotChangeFlags.NotifyAndReset;

        ApplyAfterAdvanceTime(world, flags);
    }

    /// <summary>
    /// The notify block runs when flags contain the Notify bits. The blackboard reset inside it
    /// additionally needs the NotifyAndReset bits. The calendar, time events and entity messages
    /// need only Notify.
    /// </summary>
    public void ApplyAfterAdvanceTime(World world, OnSlotChangeFlags flags)
    {
        if (flags.HasFlag(OnSlotChangeFlags.Notify))
        {
            if (flags.HasFlag(OnSlotChangeFlags.NotifyAndReset))
            {
                ResetBlackboards(flags);
            }

            // events
            CheckCalendar(world);
            TrackTimeEvents(world);

            // notify entities
            NotifyOnTimeSlotChange(world, advancedDay: false);
        }

        // Cleared whatever the flags, so after any call TimeInSlots reads the live clock again.
        _timeBeforeNeverway = null;
    }

    /// <summary>
    /// Pending slot values reset every time, but pending day values and the fired-today set reset
    /// only on a day switch. Both pending resets are skipped when the tracker is not a
    /// RoadBlackboardTracker.
    /// </summary>
    private void ResetBlackboards(OnSlotChangeFlags flags) {
        
        (BlackboardTracker as RoadBlackboardTracker)?.ResetPendingOnSlot();
        if (flags.HasFlag(OnSlotChangeFlags.IsDaySwitch))
        {
            (BlackboardTracker as RoadBlackboardTracker)?.ResetPendingOnDay();
            _eventsFiredToday.Clear();
        }
        
        // The Neverway sound flag is cleared only while the clock is outside Neverway.
        if (!Time.IsNeverway)
        {
            BlackboardTracker.SetValue("Sound", "IsNeverway", false);
        }

        // Month and day of week are republished on every reset.
        BlackboardTracker.SetValue("Gameplay", "Month", Time.MonthOfYear);
        BlackboardTracker.SetValue("Gameplay", "DayOfWeek", Time.DayOfWeek);
    }
    
    /// <summary>
    /// Order matters here. Mortgage lateness and pets are handled on the old day before Time moves.
    /// Rain, blackboards, buffs, calendar and time events then run on the new day.
    /// </summary>
    public void AdvanceDay(World world, float wakeUpTime, AdvanceTimeFlags flags)
    {
        // A ratio of exactly 1, the end of the day, counts as sleeping after midnight.
        if (Time.TimeRatio == 1)
        {
            BlackboardTracker.SetInt("Gameplay", "SleptAfterMidnight", BlackboardActionKind.Add, 1);
        }

        if (IsMortgageDue)
        {
            OnMortgageLate();
        }

        ApplyPetsOnEndOfDay();
        Time = Time.AdvanceDay(wakeUpTime);
        
        CheckWhetherItRains(world);

        BlackboardTracker.SetBool("Gameplay", "SwitchDay", BlackboardActionKind.Set, true);
        BlackboardTracker.SetInt("Gameplay", "Day", BlackboardActionKind.Set, Time.Day);
        // Day-of-week numbers 0 and 6 count as the weekend.
        BlackboardTracker.SetBool("Gameplay", "IsWeekend", BlackboardActionKind.Set, DayOfWeek == 0 || DayOfWeek == 6);
        BlackboardTracker.SetValue("Sound", "IsNeverway", false);

        // -1 means the island move has not happened. Otherwise, moving on day 8 and now being on
        // day 15 stores 7.
        if (GameplayBlackboard.DayMovedToIsland != -1)
        {
            BlackboardTracker.SetValue("Quest", "DaysSinceArrivedToIsland", Time.Day - GameplayBlackboard.DayMovedToIsland);  
        }
        
        // Passing only IsDaySwitch resets pending slot and day values without going through
        // ApplyAfterAdvanceTime.
        ResetBlackboards(OnSlotChangeFlags.IsDaySwitch);
        
        // custom function
        ExperienceOnDay.Clear();
        SellPendingItems();
        ClearItemsShoppingOnDay();
        ClearEntrances();

        CheckTimeSensitiveBuffs(world);
        CheckCalendar(world);
        TrackTimeEvents(world);
        ApplyNextDayStatusAfterDying(world);
        // May move the clock to another slot, or into Neverway, before entities are notified.
        if (!flags.HasFlag(AdvanceTimeFlags.SkipCheckForTimeSlotOnRule))
        {
            MaybeChangeTimeSlotBeforeNotifyOnDayChange(world);
        }
        
        if (!flags.HasFlag(AdvanceTimeFlags.SkipWakeUpFlags))
        {
            SaveServices.SetGameplayValue("ShouldWakeUp", true);
            SaveServices.SetQuestValue("IsWakingUp", true);
        }
        
        BlackboardTracker.SetBool("Quest", "HappenedEventAfterBed", BlackboardActionKind.Set, false);
        
        RoadEntityServices.RefreshPlayer(world);
        // Entities are notified last, after the player refresh, with advancedDay set.
        NotifyOnTimeSlotChange(world, advancedDay: true);
    }

    /// <summary>
    /// Checks if the game should switch immediately to a new <see cref="TimeSlot"/>.
    /// </summary>
    private void MaybeChangeTimeSlotBeforeNotifyOnDayChange(World world)
    {
        // A null result keeps the wake-up slot. TimeSlot.Never diverts into Neverway, which saves
        // the current clock first.
        if (TimeServices.TimeSlotOnDayChange(world) is { } slot)
        {
            if (slot == TimeSlot.Never)
            {
                AdvanceToNeverway();
                return;
            }
            
            Time = Time.GoToSlot(slot);
        }
    }

    /// <summary>
    /// Notify all entities that the time slot has changed in case they have any action depending on such state.
    /// Also check if we need to automatically change the time slot based on a computation.
    /// </summary>
    /// <param name="advancedDay">Determines if the day has advanced too</param>
    private void NotifyOnTimeSlotChange(World world, bool advancedDay)
    {
        // Each tracker entity gets a message. Then slot-change triggers run, the playtime counter
        // since the last slot change resets, and any status stored by TrackPendingStatus is
        // applied.
        var trackers = world.GetEntitiesWith<TimeSlotChangeTrackerComponent>();
        foreach (var e in trackers)
        {
            e.SendOnTimeSlotChangeMessage(advancedDay);
        }

        TimeServices.MaybeTriggerOnSlotChange(world);

        PlaytimeSinceSlotChange = 0;
        ApplyPendingStatus(world);
    }
    
    private void ApplyNextDayStatusAfterDying(World world)
    {
        // Only after a death: adds post-death sickness and a bandage buff and removes hunger,
        // passing null as the entity each time.
        if (GameplayBlackboard.HasDied)
        {
            var road = LibraryServices.GetRoadLibrary();
            AddBuff(world, null, road.Buffs.PostDeathSickness.Guid, false);
            AddBuff(world, null, road.Buffs.Bandage, false);
            RemoveBuff(world, null, road.Buffs.Hunger.Guid, false);
        }
    }

    /// <summary>
    /// While time passes in Neverway, strips time-sensitive permanent buffs and reapplies the
    /// post-death status.
    /// </summary>
    public void OnTimeProgressedOnNeverway(World world)
    {
        RemoveAllTimeSensitivePermanentBuffs(world);
        ApplyNextDayStatusAfterDying(world);
    }
    
    private void CheckCalendar(World world)
    {
        // The cache is rebuilt on every call and indexed by day of month, and only today's row is
        // applied.
        TimeServices.BuildCalendar(ref _cacheCalendarInfo);

        foreach (var item in _cacheCalendarInfo[Time.DayOfMonth])
        {
            if (item.Buffs is { } buffs) {
                foreach (var buff in item.Buffs.Value)
                {
                    // Buffs target the player entity, or null when there is none.
                    AddBuff(world, world.TryGetUniqueEntityPlayer(), buff, false);
                }
            }

            if (item.OnDay is {} onDay)
            {
                // Interactions need an entity, so without a player a new empty entity is added to
                // the world for them.
                var entity = world.TryGetUniqueEntityPlayer() ?? world.AddEntity();
                foreach (var interaction in item.OnDay.Value)
                {
                    interaction.Interact(world, entity, null);
                }
            }
        }
    }

    /// <summary>
    /// True for one-time events scheduled on or before today; recurring and unknown events return
    /// false.
    /// </summary>
    public bool IsEventTodayOrAlreadyHappened(Guid oneTimeCalendarEvent)
    {
        if (!_oneTimeCalendarEvents.TryGetValue(oneTimeCalendarEvent, out int day))
        {
            return false;
        }
        
        var currentDay = Time.Day;
        return day <= currentDay;
    }

    private void TrackTimeEvents(World world)
    {
        // The beach opens only in summer, with no rain, after the first bridge is fixed. The flag
        // is written only when its value changes.
        if (Time.MonthOfYear == MonthsOfYear.Summer && Raining == 0 && QuestBlackboard.FixedFirstAreaBridge)
        {
            if (!QuestBlackboard.IsBeachOkToGo)
                BlackboardTracker.SetValue("Quest", "IsBeachOkToGo", true);
        }
        else if (QuestBlackboard.IsBeachOkToGo)
        {
            BlackboardTracker.SetValue("Quest", "IsBeachOkToGo", false);
        }

        // The season is the month's number and is written only when it differs from the stored
        // value.
        var currentSeason = Time.MonthOfYear.MonthInNumber();
        if (currentSeason != GameplayBlackboard.Season)
        {
            BlackboardTracker.SetValue("Gameplay", "Season", currentSeason);
        }

        // Stress resets to None unless it is at LowHealth.
        if (SoundBlackboard.FionaStressLevel != FionaStressLevel.LowHealth)
        {
            SaveServices.SetSoundValue("FionaStressLevel", FionaStressLevel.None);
        }

        CheckNpcJobsOnSlotAdvance(world);
        TutorialServices.CheckTutorialProgression();
        StoryServices.OnTimeAdvanceCheckForMothTracker(world);
        LoadedFromGame = true;
    }

    #region Rain

    public void ForceRainOnNextDay()
    {
        // Schedules rain without touching today's weather; CheckWhetherItRains acts on it when the
        // day advances.
        _nextRainDay = Time.Day + 1;
    }
    
    /// <summary>
    /// Reschedules only when tomorrow is the planned rain day; any other plan is kept.
    /// </summary>
    public void ForceNoRainOnNextDay()
    {
        // note that this won't cancel rain that is predestined today, so it can lead to it raining instead NY. 
        if (_nextRainDay == Time.Day + 1)
        {
            ChooseRandomDayForNextRain();
        }
    }

    private void ChooseRandomDayForNextRain()
    {
        // Seeded with the day, so the same day always picks the same gap of 3 to 6 days, because
        // Next excludes its upper bound.
        var random = new Random(Time.Day);
        _nextRainDay = Time.Day + random.Next(3, 7);
    }

    /// <summary>
    /// Force rain today which is the same as setting the rain level.
    /// You can set the rain level to zero if you want it to stop.
    /// </summary>
    public void ForceRainToday(World world, float intensity)
    {
        // Uses exact float equality, so setting the current intensity again does nothing.
        if (Raining == intensity)
        {
            return;
        }

        // Only a start from dry counts as new rain: it pushes back the next rain day and tells
        // tracker entities. Changing an existing intensity or stopping the rain does neither.
        var different = Raining == 0 && intensity > 0;
        RoadEffectServices.SetRain(intensity, recordOnSave: true);
        if (different)
        {
            // raining now, we should lower the chance of raining tomorrow
            ChooseRandomDayForNextRain();
            
            var triggers = world.GetEntitiesWith<TimeSlotChangeTrackerComponent>();
            foreach (var e in triggers)
            {
                e.SendOnRainStartMessage();
            }
        }
    }

    private void CheckWhetherItRains(World world)
    {
        if (GameplayBlackboard.StoryProgression == 0)
        {
            // no rain until story starts
            return; 
        }
        
        // Publishes tomorrow's forecast; the flag is cleared only when it was previously set.
        bool isRainingTomorrow = _nextRainDay == Time.Day + 1;
        if (isRainingTomorrow)
        {
            SaveServices.SetStateValue("IsRainingTomorrow", true);
        }
        else if (StateBlackboard.IsRainingTomorrow)
        {
            SaveServices.SetStateValue("IsRainingTomorrow", false);
        }

        // Before the rain day the weather is set dry. On or after it, rain starts and the next day
        // is picked. For example, on day 10 with _nextRainDay 10, intensity falls in 0.3 to 0.5
        // and the next rain lands on day 13 to 16.
        if (Time.Day < _nextRainDay)
        {
            RoadEffectServices.SetRain(0, recordOnSave: true);
            return;
        }
        
        var random = new Random(Time.Day);
        _nextRainDay = Time.Day + random.Next(3, 7); // next in 3 to 6 days
        // Intensity is drawn from the same day-seeded generator after the gap, so a given day
        // always gives the same rain.
        RoadEffectServices.SetRain(random.NextFloat(0.3f, 0.5f), recordOnSave: true);

        if (world is not null) // if the day has just advanced
        {
            var triggers = world.GetEntitiesWith<TimeSlotChangeTrackerComponent>();
            foreach (var e in triggers)
            {
                e.SendOnRainStartMessage();
            }
        }
    }

    #endregion

    #region Pending Apply Status

    /// <summary>
    /// Stores the sets for ApplyPendingStatus at the next slot-change notification; a new call
    /// replaces the previous sets.
    /// </summary>
    public void TrackPendingStatus(ImmutableHashSet<Guid> activitiesUnlocked, ImmutableHashSet<Guid> recipesLearned, ImmutableHashSet<Guid> buffsAdded, ImmutableHashSet<Guid> buffsKept, ImmutableHashSet<Guid> buffsRemoved)
    {
        // NOTE: this requires RoadBlackboardTracker.ResetPendingOnSlot()
        _applyPendingStatus = new(activitiesUnlocked, recipesLearned, buffsAdded, buffsKept, buffsRemoved);
    }

    /// <summary>
    /// With nothing pending, every buff can be removed; otherwise only buffs outside the kept set
    /// can be.
    /// </summary>
    public bool CanRemoveBuffOnTimeSwitch(Guid guid)
    {
        if (_applyPendingStatus == null)
        {
            return true;
        }

        return !_applyPendingStatus.Value.BuffsKept.Contains(guid);
    }
    

    #endregion
}
