/*
 * Turns a player's buffs into display data. It builds a text saying when a buff ends, tests
 * whether a day-limited buff has expired by a given day, and builds the filtered list of buff
 * assets to show for a set of buff ids. The list builder passes each id to
 * ProcessBuffToBeDisplayed, which filters by style flags, drops duplicates and follows stack
 * replacements recursively. Results go into two static collections that are cleared at the start
 * of each call.
 */
using Bang.Entities;
using Murder;
using Murder.Assets.Sounds;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Core.Runtime;
using System;
using System.Collections.Generic;

namespace Road.Services;

public static class BuffServices
{
    /// <summary>
    /// BuffsToBeDisplayed returns this list itself, so a caller must finish using it before the
    /// next call clears and refills it.
    /// </summary>
    private static readonly List<BuffAsset> _cacheBuffsToBeDisplayed = new();
    /// <summary>
    /// Holds the ids visited during the current call. It stops duplicates and ends the recursion if
    /// stack replacements lead back to a buff already visited.
    /// </summary>
    private static readonly HashSet<Guid> _processedBuffs = new();

    /// <summary>
    /// Generate a string with information of when the buff will get removed
    /// </summary>
    public static string? GenerateDuration(RuntimeModifierInfo runtimeInfo)
    {
        ModifierInfo info = runtimeInfo.Info;
        BuffAsset? buff = Game.Data.TryGetAsset<BuffAsset>(info.Id);

        // An unknown asset id gives null rather than text.
        if (buff == null) return null;

        DayTime now = SaveServices.GetOrCreateSave().Time;
        // The style comes from the asset, while the day count comes from the runtime info. A
        // Simple buff without an EndTime falls through to the last arm and gives null. For
        // ResetsAfterDays, the day the buff was added is the time slot divided by three and
        // floored: slot 7 gives day 2, so with 3 days, on day 3 there are 2 days left and the
        // count is shown, while 1 or fewer shows the next-day text.
        return buff.Modifier.DurationStyle switch
        {
            DurationStyle.Simple when runtimeInfo.EndTime is float endTime =>
                RoadGame.Resources.Buffs.ResetsOnTime.FormatSafe(TimeServices.FormatTimeSpanDynamically(new TimeSpan(0, 0, ((float)(endTime - Game.Now)).RoundToInt()))),
            DurationStyle.UntilIsRemoved =>
                RoadGame.Resources.Buffs.ResetsOnRemoved,
            DurationStyle.ResetsOnNextDay =>
                RoadGame.Resources.Buffs.ResetsOnNextDay,
            DurationStyle.ResetsOnRest =>
                RoadGame.Resources.Buffs.ResetsOnRest,
            DurationStyle.ResetsAfterDays when info.Modifier.DurationInDays is int days =>
                ((info.AddedAtTimeSlot / 3f).FloorToInt() + days - now.Day) switch
                {
                    var remainingDays when remainingDays > 1 =>
                        RoadGame.Resources.Buffs.ResetsAfterXDays.FormatSafe(remainingDays),
                    _ => RoadGame.Resources.Buffs.ResetsOnNextDay
                },
            DurationStyle.ResetsAfterDays =>
                RoadGame.Resources.Buffs.ResetsOnNextDay,
            _ =>
                null
        };
    }

    /// <summary>
    /// Is buff is limited, check if it's going to reset
    /// </summary>
    public static bool ShouldResetBuff(int targetDay, BuffAsset buff, ModifierInfo info)
    {
        // Uses the same slot-to-day rule as GenerateDuration: slot 4 is day 1, so with 2 days the
        // buff resets on day 3 or any later day. Every other duration style returns false here.
        if (buff.Modifier.DurationStyle == DurationStyle.ResetsAfterDays && buff.Modifier.DurationInDays is int days)
        {
            int day = (info.AddedAtTimeSlot / 3f).FloorToInt();

            if (day + days <= targetDay)
            {
                return true;
            }
        }

        return false;
    }

    public static List<BuffAsset> BuffsToBeDisplayed(IList<Guid> buffs, BuffListStyle style)
    {
        _cacheBuffsToBeDisplayed.Clear();
        _processedBuffs.Clear();
        RoadSaveData save = SaveServices.GetOrCreateSave();
        BuffsTrackerAsset buffsTracker = LibraryServices.GetBuffTracker();

        foreach (Guid guid in buffs)
        {
            ProcessBuffToBeDisplayed(guid, save, buffsTracker, style);
        }

        return _cacheBuffsToBeDisplayed;
    }

    private static void ProcessBuffToBeDisplayed(Guid guid, RoadSaveData save, BuffsTrackerAsset tracker, BuffListStyle style)
    {
        if (Game.Data.TryGetAsset<BuffAsset>(guid) is not { } buff)
        {
            return;
        }

        // The ShowOnCard filter applies only when neither permanent flag is set.
        if (!style.HasFlag(BuffListStyle.OnlyPermanentBuffs) && !style.HasFlag(BuffListStyle.IncludePermanent) && !buff.ShowOnCard)
        {
            return;
        }

        // A buff is marked as processed only after it passes the ShowOnCard filter.
        if (!_processedBuffs.Add(guid))
        {
            return;
        }

        bool add = true;
        // With IncludePermanent, every duration style passes. Otherwise OnlyPermanentBuffs keeps
        // only permanent buffs, and with neither flag only non-permanent buffs are kept.
        if (!style.HasFlag(BuffListStyle.IncludePermanent))
        {
            if (style.HasFlag(BuffListStyle.OnlyPermanentBuffs))
            {
                if (buff.Modifier.DurationStyle != DurationStyle.Permanent)
                {
                    return;
                }
            }
            else if (buff.Modifier.DurationStyle == DurationStyle.Permanent)
            {
                return;
            }
        }

        // When the save already holds this buff, it is shown only if the tracker has stack info
        // without ReplaceBuffOnStackAdd. The replacement buff is processed before this one is
        // added, so it comes earlier in the list.
        if (style.HasFlag(BuffListStyle.CheckForStack) && save.HasBuff(guid))
        {
            if (tracker.BuffsToActOnStack.TryGetValue(guid, out BuffStackInfo info))
            {
                if (info.Flags.HasFlag(BuffStackFlags.ReplaceBuffOnStackAdd))
                {
                    add = false;
                }
                
                // Try to display the info of the buff that replaced this buff
                ProcessBuffToBeDisplayed(info.To, save, tracker, style);
            }
            else
            {
                add = false;
            }
        }
        
        if (add)
        {
            _cacheBuffsToBeDisplayed.Add(buff);
        }
    }
}
