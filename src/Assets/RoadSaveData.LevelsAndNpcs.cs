/*
 * Tracks attribute levels, a weekly mortgage, per-NPC relationship state and NPC jobs for the
 * save. Experience grants go through a multiplier and roll over level thresholds taken from trace
 * assets. After each grant the total level and the highest attribute are recomputed, and the day's
 * totals are recorded. Mortgage figures are derived from the current day each time they are read;
 * paying spends gold, lowers the balance and clears the late flag. NPC records in _npcs are
 * created on demand by the GetOrCreate helpers, while the Try helpers return null for NPCs without
 * a record; profiles are looked up through the library's NpcProfiles map.
 */
using Bang;
using Bang.Entities;
using Murder;
using Murder.Assets;
using Murder.Components;
using Murder.Core;
using Murder.Core.Dialogs;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Serialization;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Runtime.InteropServices;
using Road.Services;
using Road.Assets.Inventory;
using Road.Core.Npcs;
using Road.Core;
using Road.Core.Inventory;
using Road.Components;

namespace Road.Assets;

public partial class RoadSaveData : SaveData
{
    #region Level Information

    /// <summary>
    /// Returns true when at least one level was gained. An empty Guid logs an error and returns
    /// false before any record is created. Example: the record holds 8 XP, the grant is 15 after
    /// the multiplier, and level 2 needs 10. Then 23 becomes 13 at level 3; if level 3 needs 12 it
    /// becomes 1 at level 4, and the loop stops once 1 falls short of level 4's threshold.
    /// </summary>
    internal bool GainExperienceWithoutNotification(World world, Entity? target, Guid attribute, int experience)
    {
        if (attribute == Guid.Empty)
        {
            GameLogger.Error("Invalid attribute added?");
            return false;
        }

        bool leveledUp = false;
        if (!_attributeLevels.TryGetValue(attribute, out var attributeToApply))
        {
            attributeToApply = new LevelData(attribute);
            // The record is stored before any experience is added, so even a zero grant leaves an
            // entry that AllLevels will return.
            _attributeLevels[attribute] = attributeToApply;
        }

        // The multiplied value is used both for levelling and for the day's tally below, so the
        // two always agree.
        experience = GetExperienceAfterMultiplier(experience);

        // save the level and experience before
        int previousLevel = attributeToApply.Level;
        int newExperience = attributeToApply.ExperiencePoints + experience;
        // A missing trace asset yields int.MaxValue here, which no grant can reach, so the loop
        // below is skipped.
        int currentNecessaryExperience = ExperienceForLevelUp(attribute, attributeToApply.Level);

        // The sum is stored before the loop so that a grant without a level-up still keeps its
        // experience.
        attributeToApply.ExperiencePoints = newExperience;
        while (newExperience >= currentNecessaryExperience)
        {
            leveledUp = true;
            newExperience -= currentNecessaryExperience;
            LevelUp(attributeToApply);

            // save the experience
            attributeToApply.ExperiencePoints = newExperience;
            // The threshold is re-read at the new level because each level can need a different
            // amount.
            currentNecessaryExperience = ExperienceForLevelUp(attribute, attributeToApply.Level);
        }

        // Runs after every grant, not only on level-ups, which keeps _level and _highestAttribute
        // in step with _attributeLevels.
        UpdateLevel();

        // If this actually added experience to this attribute guid, send a refresh request
        if (leveledUp && target is not null)
        {
            // Only a level-up triggers a refresh; plain experience gains do not.
            target.SendRefreshMessage();
        }

        // Save this for UI up usages
        if (ExperienceOnDay.TryGetValue(attribute, out var result))
        {
            // The entry is replaced by a copy made with `with`: Experience accumulates over the
            // day and LastLevel tracks the newest level.
            ExperienceOnDay[attribute] = result with
            {
                Experience = result.Experience + experience,
                LastLevel = attributeToApply.Level
            };
        }
        else
        {
            // InitialLevel is set only on the first grant of the day, so later grants update only
            // the amount and LastLevel.
            ExperienceOnDay.Add(attribute, new(experience: experience, initialLevel: previousLevel, lastLevel: attributeToApply.Level));
        }

        return leveledUp;
    }

    /// <summary>
    /// Only bumps the level; the caller subtracts the consumed experience.
    /// </summary>
    private void LevelUp(LevelData data)
    {
        data.Level++;
    }

    /// <summary>
    /// Recomputes lazily when nothing is cached. It can still return null when no attribute has a
    /// level above zero, or when the cached Guid has no entry.
    /// </summary>
    public LevelData? GetHighestAttribute()
    {

        if (_highestAttribute is null)
        {
            UpdateLevel();
        }

        if (_highestAttribute is null)
        {
            return null;
        }

        _attributeLevels.TryGetValue(_highestAttribute.Value, out var humanityData);

        return humanityData;
    }

    /// <summary>
    /// The total level is 1 plus the sum of all levels, so levels 2 and 3 give 6. Because the
    /// comparison is strict, a tie keeps the attribute enumerated first, and attributes at level 0
    /// never become the highest.
    /// </summary>
    private void UpdateLevel()
    {
        _level = 1;

        int highestLevel = 0;

        foreach ((Guid attribute, LevelData data) in _attributeLevels)
        {
            _level += data.Level;

            if (data.Level > highestLevel)
            {
                highestLevel = data.Level;
                _highestAttribute = attribute;
            }
        }
    }

    /// <summary>
    /// Unknown attributes report 0 rather than throwing; GetLevelForTrace below does the same for
    /// levels.
    /// </summary>
    public int GetExperience(Guid attribute) => _attributeLevels.TryGetValue(attribute, out var result) ? result.ExperiencePoints : 0;

    public int GetLevelForTrace(Guid attribute) => _attributeLevels.TryGetValue(attribute, out var result) ? result.Level : 0;

    /// <summary>
    /// Example: 6 XP held, a modifier of 3 and 12 needed gives 9/12 = 0.75. The result is clamped
    /// to 0..1, so a previewed overflow shows as full. An unknown attribute gives 0 and a zero
    /// threshold gives 1.
    /// </summary>
    public float GetExperienceRatioForLevelUp(Guid attribute, int modifierExperience = 0)
    {
        if (!_attributeLevels.TryGetValue(attribute, out var result))
        {
            return 0f;
        }

        int experienceForLevelUp = ExperienceForLevelUp(attribute, result.Level);
        if (experienceForLevelUp == 0)
        {
            GameLogger.Warning("No experience for level up? Is this expected?");
            return 1;
        }

        return Calculator.Clamp01((result.ExperiencePoints + modifierExperience) / (float)experienceForLevelUp);
    }

    /// <summary>
    /// An attribute with no record uses the level 0 threshold.
    /// </summary>
    public int ExperienceForLevelUp(Guid attribute)
    {
        int level = 0;

        if (_attributeLevels.TryGetValue(attribute, out var data))
        {
            level = data.Level;
        }

        return ExperienceForLevelUp(attribute, level);
    }

    /// <summary>
    /// The cost of a level comes from the attribute's TraceAsset, found by the same Guid.
    /// </summary>
    public int ExperienceForLevelUp(Guid attribute, int level)
    {
        var traceData = Game.Data.TryGetAsset<TraceAsset>(attribute);

        if (traceData is null)
        {
            GameLogger.Error($"Unable to find a trace asset for {attribute}");
            return int.MaxValue;
        }

        return traceData.GetExperienceForLevel(level);
    }

    /// <summary>
    /// Returns all the levels the player has, even if they're empty or just seen.
    /// </summary>
    public IEnumerable<LevelData> AllLevels()
    {
        // This is the dictionary's live value view, so granting experience to a new attribute
        // while enumerating it will throw.
        return _attributeLevels.Values;
    }

    /// <summary>
    /// When absent, the new LevelData is returned without being stored, so changes to it are not
    /// kept in the save.
    /// </summary>
    public LevelData GetLevelData(Guid skill)
    {
        if (_attributeLevels.TryGetValue(skill, out var skillLevel))
        {
            return skillLevel;
        }

        return new LevelData(skill);
    }

    #endregion

    #region Mortgage Information

    /// <summary>
    /// The outstanding balance; PayMortgage lowers it by the principal part of each payment.
    /// </summary>
    [Serialize]
    public int MortgageOwned { get; set; }
    private int InitialMonthlyMortgagePayment => 10;
    private int InitialInterestMortgagePayment => 10;

    /// <summary>
    /// Example with no accumulated debt: interest is 10 + 0 = 10, the weekly payment is 20, the
    /// recommended payment is floor(30) = 30, the principal is 10 and the recommended principal is
    /// 20.
    /// </summary>
    public int WeeklyMortgagePayment => InitialMonthlyMortgagePayment + TotalInterestPayment;
    public int RecommendedWeeklyMortgagePayment => Calculator.FloorToInt(WeeklyMortgagePayment * 1.5f);
    /// <summary>
    /// This divides by MortgageOwned, so a balance of zero or less reports a rate of zero. Because
    /// 60 and 100 are floats the division is a float division.
    /// </summary>
    public int CurrentInterestRate => MortgageOwned <= 0 ? 0 : Calculator.RoundToInt(60f * TotalInterestPayment / MortgageOwned * 100f);
    public int TotalInterestPayment => InitialInterestMortgagePayment + TotalInterestAccumulatedDebt;
    /// <summary>
    /// Interest cancels out here, so this always equals InitialMonthlyMortgagePayment, which is 10.
    /// </summary>
    public int WeeklyPrincipalPayment => WeeklyMortgagePayment - TotalInterestPayment;
    /// <summary>
    /// Only this recommended variant grows with debt: floor(1.5 × (10 + T)) − T, which gives 20
    /// when T is 10.
    /// </summary>
    public int RecommendedWeeklyPrincipalPayment => RecommendedWeeklyMortgagePayment - TotalInterestPayment;

    /// <summary>
    /// How much SHOULD the player have paid so far. This increments everytime the player either complete the week or
    /// skip last day from the previous week.
    /// </summary>
    public int TotalInterestAccumulatedDebt
    {
        // Example: with TotalDaysOfWeek 7 and Time.Day 15, floor(15/7) − 1 = 1 week. A DayOfWeek
        // above 2 adds one more, so 2 × MortgageWeeklyIncrease is returned. The Math.Max keeps the
        // first week at zero.
        get
        {
            // Get the time in days of the mortgage, the start is index 0
            int dayWithMortgage = Math.Max(Calculator.FloorToInt(Time.Day / TotalDaysOfWeek) - 1, 0);

            // Finally, if we've passed the last sunday, increment the total debt because we missed monday
            // If we're sat right now, we should be paid already because we're supposed to be paid at that time (Payment ended yesterday).
            if (Time.DayOfWeek > 2)
            {
                dayWithMortgage++;
            }

            return dayWithMortgage * GameplayBlackboard.MortgageWeeklyIncrease;
        }
    }

    /// <summary>
    /// Monday is the day the player sleeps (must be paid), but because we don't want to reset the D.1 counter
    /// to not annoy players, it's wednesday.
    /// </summary>
    public int NextMortgageDeadlineDay =>
        DayOfWeek <= 2 ? // if sun, mon, tue, wed
        Time.Day + 2 - DayOfWeek : // wednesday
        TotalDaysOfWeek - DayOfWeek + 2 + Time.Day; // if thu, fri or sat, go to next week's wednesday

    /// <summary>
    /// Example: on day 11 with DayOfWeek 4 and a 7-day week, the deadline is 7 − 4 + 2 + 11 = 16,
    /// so 5 days remain. On day 8 with DayOfWeek 1 the deadline is day 9.
    /// </summary>
    public int DaysUntilMortgageDeadline => NextMortgageDeadlineDay - Time.Day;
    /// <summary>
    /// One day past the deadline, which is when the next payment window opens.
    /// </summary>
    public int DaysUntilPayMortgageAgain => NextMortgageDeadlineDay - Time.Day + 1;
    /// <summary>
    /// Exactly one week before the next deadline.
    /// </summary>
    public int LastMortgageDeadlineDay => NextMortgageDeadlineDay - TotalDaysOfWeek;
    /// <summary>
    /// A stored day of 0 is treated as "never paid". A payment made on the previous deadline day
    /// itself does not count, because the comparison is strict.
    /// </summary>
    public bool PaidLastMortgage => LastDayPaidForMortgage != 0 && LastDayPaidForMortgage > LastMortgageDeadlineDay;

    /// <returns>Returns the amount of mortgage points</returns>
    public int PayMortgage(World world, bool isRecommended)
    {
        // The deadline being covered is recorded before anything else changes; OnMortgageLate
        // fills the matching missed list.
        MortgagePaymentsPaid.Add(NextMortgageDeadlineDay);
        LastDayPaidForMortgage = Time.Day;

        // This is assigned, not added, so it holds only the latest payment's amount.
        TotalAmountPaidForMortgage = isRecommended ? RecommendedWeeklyMortgagePayment : WeeklyMortgagePayment;
        SpendGold(TotalAmountPaidForMortgage);

        // Update the current remaining mortgage
        var weeklyPrincipalPayment = isRecommended ? RecommendedWeeklyPrincipalPayment : WeeklyPrincipalPayment;
        // No lower bound is enforced, so MortgageOwned can go to zero or below, in which case
        // CurrentInterestRate reports zero.
        MortgageOwned -= weeklyPrincipalPayment;

        // If you've have paid it, it's not late anymore. The user may miss it again.
        var library = LibraryServices.GetRoadLibrary();
        // Clears the pay-mortgage to-do that lateness keeps open.
        ToDoServices.CompleteTodo(world, this, library.Todo.PayMortgage);

        // Mark as paid
        if (!GameplayBlackboard.PaidMortgageAtLeastOnce)
        {
            // Blackboard values are written only when they change.
            SaveServices.SetGameplayValue(nameof(GameplayBlackboard.PaidMortgageAtLeastOnce), true);
        }

        if (GameplayBlackboard.IsMortgageLate)
        {
            SaveServices.SetGameplayValue(nameof(GameplayBlackboard.IsMortgageLate), false);
        }

        // The recommended payment earns 4 points and the standard one 3. MortgagePointsReceived
        // keeps only the latest award, while MortgagePoints below accumulates.
        int mortgagePoints = isRecommended ? 4 : 3;
        MortgagePointsReceived = mortgagePoints;

        // The floating score feedback needs a unique card entity, but the points are granted even
        // without one.
        if (world.TryGetUniqueEntity<CardComponent>() is Entity card)
        {
            // The counter is spawned at the card's position and owned by the card.
            Entity? feedback = SpawnUtility.SpawnPrefabWithId(world, card.Position, RoadInputGame.Tokens.ScoreCounter.PREFAB_GUID);
            feedback.SetOwnerCard(card.EntityId);

            feedback.SetScoreCounter(new(mortgagePoints));
        }

        MortgagePoints += mortgagePoints;

        return mortgagePoints;
    }

    /// <summary>
    /// Should only be called once we notice that the player didn't pay the mortgage on the
    /// <see cref="NextMortgageDeadlineDay"/> day.
    /// </summary>
    public void OnMortgageLate()
    {
        // Sets the late flag that PayMortgage clears, and logs the missed deadline day.
        MortgagePaymentsMissed.Add(NextMortgageDeadlineDay);
        SaveServices.SetGameplayValue(nameof(GameplayBlackboard.IsMortgageLate), true);
    }
    #endregion

    #region NPCs

    /// <summary>
    /// These are only initialized when players meets them, so it's okay to expect non null
    /// runtime info almost always.
    /// </summary>
    private RuntimeNpc? TryGetRuntimeNpcInfo(NpcId id)
    {
        // Never creates a record, so the query methods that use it have no side effects.
        if (!_npcs.TryGetValue(id, out var info))
        {
            return null;
        }

        return info;
    }

    /// <summary>
    /// Any call with a new id adds an entry to _npcs, even for ids that have no profile.
    /// </summary>
    private RuntimeNpc GetOrCreateRuntimeNpcInfo(NpcId id)
    {
        var runtimeNpc = TryGetRuntimeNpcInfo(id);
        if (runtimeNpc is null)
        {
            runtimeNpc = new RuntimeNpc();
            _npcs[id] = runtimeNpc;
        }

        return runtimeNpc;
    }

    /// <summary>
    /// Returns null when there is no runtime record or no library mapping. It does not create a
    /// record, unlike GetOrCreateNpcProfileAndInfo.
    /// </summary>
    private (NpcProfileAsset Profile, RuntimeNpc Info)? TryGetNpcProfileAndInfo(NpcId id)
    {
        var info = TryGetRuntimeNpcInfo(id);
        if (info is null)
        {
            return null;
        }

        // Setup the default profile
        var lib = LibraryServices.GetRoadLibrary();
        if (!lib.NpcProfiles.TryGetValue(id, out var assetGuid))
        {
            return null;
        }

        return (Game.Data.TryGetAsset<NpcProfileAsset>(assetGuid), info);
    }

    /// <summary>
    /// The runtime record is always created, even when the profile mapping is missing; in that case
    /// an error is logged and the profile comes back null.
    /// </summary>
    private (NpcProfileAsset? Profile, RuntimeNpc Info) GetOrCreateNpcProfileAndInfo(NpcId id)
    {
        var info = GetOrCreateRuntimeNpcInfo(id);

        // Setup the default profile
        var lib = LibraryServices.GetRoadLibrary();
        if (!lib.NpcProfiles.TryGetValue(id, out var assetGuid))
        {
            GameLogger.Error($"Did you forget to add a profile for {id}?");
            return (null, info);
        }

        return (Game.Data.TryGetAsset<NpcProfileAsset>(assetGuid), info);
    }

    /// <summary>
    /// Charm accumulates and is mirrored to a blackboard value when the NPC has a charm name. The
    /// closeness bands are 1–4 E, 5–9 D, 10–19 C, 20–24 B and 25+ A, and a total of 0 or less
    /// leaves Closeness as it was. The internal closeness is promoted only from Acquaintances in
    /// band D and from Friends in band B. For example, a jump from 3 to 22 reaches B while still
    /// Acquaintances, so no promotion happens.
    /// </summary>
    public void AddCharmForNpc(NpcId id, int xp)
    {
        var npcInfo = GetOrCreateRuntimeNpcInfo(id);

        npcInfo.Charm += xp;
        // The property pattern skips both null and empty names.
        if (NpcServices.GetCharmNameForNpc(id) is { Length: > 0 } charmName)
        {
            SaveServices.SetGameplayValue(charmName, npcInfo.Charm);
        }

        // Save the closeness level as well
        var charm = npcInfo.Charm;
        if (charm is > 0 and < 5)
        {
            npcInfo.Closeness = ClosenessLevel.E;
        }
        else if (charm is >= 5 and < 10)
        {
            npcInfo.Closeness = ClosenessLevel.D;
            if (npcInfo.InternalCloseness == ClosenessLevelInternalKind.Acquaintances)
            {
                // Goes through SetClosenessForNpc so that the blackboard copy is updated as well.
                SetClosenessForNpc(id, ClosenessLevelInternalKind.Friends);
            }
        }
        else if (charm is >= 10 and < 20)
        {
            npcInfo.Closeness = ClosenessLevel.C;
        }
        else if (charm is >= 20 and < 25)
        {
            npcInfo.Closeness = ClosenessLevel.B;
            if (npcInfo.InternalCloseness == ClosenessLevelInternalKind.Friends)
            {
                SetClosenessForNpc(id, ClosenessLevelInternalKind.BestFriends);
            }
        }
        else if (npcInfo.Charm >= 25)
        {
            npcInfo.Closeness = ClosenessLevel.A;
        }
    }

    /// <summary>
    /// <see cref="RoadSaveData.AddCharmForNpc(NpcId, int)"/> will call this.
    /// </summary>
    public void SetClosenessForNpc(NpcId id, ClosenessLevelInternalKind level)
    {
        GetOrCreateRuntimeNpcInfo(id).InternalCloseness = level;

        // Also set this for external modifiers
        var externalClosenessName = NpcServices.GetClosenessNameForNpc(id);
        // The NPC's closeness is mirrored to the blackboard only when the NPC has a closeness
        // variable name.
        if (externalClosenessName is not null)
        {
            SaveServices.SetGameplayValue(externalClosenessName, level);
        }
    }

    /// <summary>
    /// Say hi to the NPC. This sets up information like available clothes.
    /// </summary>
    public void MeetNpc(World world, NpcId id, ClothesKind? clothes = null)
    {
        // Ensure that we're unlocking their first clothes so we can see them
        (NpcProfileAsset? profile, RuntimeNpc info) = GetOrCreateNpcProfileAndInfo(id);

        // A missing profile still leaves the runtime record created by the call above.
        if (profile is null)
        {
            GameLogger.Error($"Unable to meet {id}");
            return;
        }

        // Without explicit clothes, the NPC's current clothing is fetched from the world.
        ClothesKind specifiedClothes = clothes ?? NpcServices.FetchNpcClothing(world, id);

        // This unlock runs on every call, including repeat meetings, as long as the profile knows
        // the clothes and they aren't flagged for special unlocking.
        if (profile.FetchClothesInfo(specifiedClothes) is { } clothesInfo && !clothesInfo.Flags.HasFlag(ClothesInfoFlags.DoNotAutomaticallyUnlock))
        {
            // Don't put DoNotAutomaticallyUnlock on things that should be automatic. DoNotAutomaticallyUnlock
            // means that you need a special quest to unlock them.
            info.UnlockClothes(specifiedClothes);
        }

        // If you said hi to the Npc, you "met" the npc, so make this true.
        NpcServices.SaidHiToNpc(SaveServices.GetOrCreateSave(), id);

        // The log and OnNpcInfoUpdated happen only on the first meeting, so clothes unlocked on
        // later calls send no update.
        if (info.HasMet)
        {
            return;
        }

        GameLogger.Log($"Met {id} at day {Time.Day}, slot {Time.Slot}.");

        info.HasMet = true;

        OnNpcInfoUpdated(world);
    }

    /// <summary>
    /// Reads the clothing from the NPC entity and then takes the same path as the overload below.
    /// </summary>
    public void UnlockClothesForNpc(World world, Entity npcEntity, NpcId id)
    {
        UnlockClothesForNpc(world, id, NpcServices.FetchNpcClothing(npcEntity));
    }

    public void UnlockClothesForNpc(World world, NpcId id, ClothesKind kind)
    {
        var data = GetOrCreateRuntimeNpcInfo(id);
        // Listeners are notified only when UnlockClothes reports true.
        bool newUnlock = data.UnlockClothes(kind);

        if (newUnlock)
        {
            OnNpcInfoUpdated(world);
        }
    }

    /// <summary>
    /// The record is fetched first and MeetNpc reuses it through GetOrCreate, so both refer to the
    /// same object. The name is unlocked even if MeetNpc bails out for lack of a profile.
    /// </summary>
    public void UnlockNpcName(World world, NpcId id, ClothesKind? clothes = null)
    {
        var data = GetOrCreateRuntimeNpcInfo(id);

        MeetNpc(world, id, clothes);

        if (data.UnlockedName)
        {
            return;
        }

        data.UnlockedName = true;

        // The blackboard's met flag is set only on the first name unlock.
        var meet = NpcServices.GetMetNpcNameForNpc(id);
        if (meet is not null)
        {
            SaveServices.SetGameplayValue(meet, true);
        }

        OnNpcInfoUpdated(world);
    }

    /// <summary>
    /// Unknown NPCs read as false without a record being created; HasUnlockedNpcName and
    /// IsNpcJobAvailable below behave the same way.
    /// </summary>
    public bool HasTalkedToNpc(NpcId id)
    {
        var data = TryGetRuntimeNpcInfo(id);
        return data is not null && data.HasMet;
    }

    public bool HasUnlockedNpcName(NpcId id)
    {
        var data = TryGetRuntimeNpcInfo(id);
        return data is not null && data.UnlockedName;
    }

    public bool IsNpcJobAvailable(NpcId id)
    {
        var data = TryGetRuntimeNpcInfo(id);
        if (data is null)
        {
            return false;
        }

        return data.IsJobAvailable;
    }

    /// <summary>
    /// Unlike the queries above, this creates a record for an unknown id. It returns Unknown while
    /// the name is locked or when the profile is missing.
    /// </summary>
    public LocalizedString GetNpcName(NpcId id)
    {
        var data = GetOrCreateRuntimeNpcInfo(id);

        if (data.UnlockedName)
        {
            return GetProfile(id)?.LocalizedNpcName ?? RoadGame.Resources.Unknown;
        }

        return RoadGame.Resources.Unknown;
    }

    /// <summary>
    /// The profile is looked up only for its logging; the flag is set on the record even when no
    /// profile exists. LockJob below works the same way.
    /// </summary>
    public void UnlockJob(NpcId id)
    {
        var info = GetOrCreateNpcProfileAndInfo(id);
        info.Info.IsJobAvailable = true;
    }

    public void LockJob(NpcId id)
    {
        var info = GetOrCreateNpcProfileAndInfo(id);
        info.Info.IsJobAvailable = false;
    }

    /// <summary>
    /// Met NPCs without a profile, or whose profile hides them from menus, don't count.
    /// </summary>
    public bool HasMetAnyone()
    {
        foreach ((NpcId id, var info) in _npcs)
        {
            if (info.HasMet)
            {
                var profile = GetProfile(id);
                if (profile is not null && !profile.DisplayInfo.HasFlag(DisplayInformationSettings.HideInMenu))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Called when the player is giving a gift to an NPC.
    /// </summary>
    public SituationComponent? GiftNpc(World world, NpcId id, Guid item, out bool isLiked)
    {
        // The item is removed before the profile lookup, so it is consumed even when no profile
        // exists; in that case the result is null.
        isLiked = false;

        // Remove it
        RemoveItem(world, item, 1);

        // Get the profile
        var (profile, info) = GetOrCreateNpcProfileAndInfo(id);
        // This timestamp is what FetchItemsForGift compares against to allow one present a day.
        info.LastPresentGiven = Time;
        info.GiftedItems.Add(item);

        Murder.Components.SituationComponent? situation = profile?.BoringPresentDialogue; // That's the "boring" reaction, get overridden later on

        // A matching affinity replaces the boring reaction; otherwise isLiked stays false.
        if (profile?.FetchItemAffinity(item) is { } affinity)
        {
            situation = affinity.Reaction;
            isLiked = affinity.IsLiked;
        }

        return situation;
    }
    #endregion

    #region Jobs

    /// <summary>
    /// Requires exactly one requirement and a duration. The job starts at the current TimeInSlots,
    /// and any job already in progress is replaced.
    /// </summary>
    public void StartJob(World a, NpcId id, BreakActivityAsset recipe)
    {
        (NpcProfileAsset? profile, RuntimeNpc info) = GetOrCreateNpcProfileAndInfo(id);

        if (profile is null)
        {
            GameLogger.Error($"Unable to fetch profile for {id}");
            return;
        }

        if (recipe.Requirements.Length != 1 || recipe.NpcJobDuration is not { } timeInSlots)
        {
            GameLogger.Error("Trying to learn a recipe without a book or duration? We didn't code for that.");
            return;
        }

        info.OnProgressJob = new JobStatus(TimeInSlots, timeInSlots.Int)
        {
            Name = recipe.FetchName(),
            TargetRecipeGuid = recipe.Guid
        };
    }

    /// <summary>
    /// The same as the overload above, but the duration comes from the recipe output's processing
    /// time.
    /// </summary>
    public void StartJob(NpcId id, CraftingRecipeAsset recipe)
    {
        (NpcProfileAsset? profile, RuntimeNpc info) = GetOrCreateNpcProfileAndInfo(id);

        if (profile is null)
        {
            GameLogger.Error($"Unable to fetch profile for {id}");
            return;
        }

        if (recipe.Requirements.Length != 1 || recipe.Output.Info.ProcessingTimeInSlots is not { } timeInSlots)
        {
            GameLogger.Error("Trying to start a job without a processing time?");
            return;
        }

        info.OnProgressJob = new JobStatus(TimeInSlots, timeInSlots)
        {
            Name = recipe.LocalizedRecipeName,
            TargetRecipeGuid = recipe.Guid
        };
    }

    /// <summary>
    /// Only profiles with the Build job are completed automatically once no time remains; other
    /// finished jobs stay in OnProgressJob.
    /// </summary>
    private void CheckNpcJobsOnSlotAdvance(World world)
    {
        foreach ((NpcId id, RuntimeNpc data) in _npcs)
        {
            if (data.OnProgressJob?.GetRuntimeJob(TimeInSlots) is Job progress && progress.RemainingTime == 0)
            {
                var profile = GetProfile(id);

                if (profile is not null && profile.Job == JobKind.Build)
                {
                    CompleteJob(world, id, true);
                }
            }
        }
    }

    /// <summary>
    /// Null when the NPC has no record or no job running.
    /// </summary>
    internal Job? TryFetchJobStatus(NpcId id)
    {
        var info = TryGetRuntimeNpcInfo(id);
        if (info is null)
        {
            return null;
        }

        if (info.OnProgressJob is not { } job)
        {
            return null;
        }

        return job.GetRuntimeJob(TimeInSlots);
    }

    /// <summary>
    /// Passing apply as false discards the job without running its output. Either way,
    /// OnProgressJob is cleared at the end.
    /// </summary>
    public void CompleteJob(World world, NpcId id, bool apply)
    {
        var (profile, info) = GetOrCreateNpcProfileAndInfo(id);

        if (apply) // Apply  output
        {
            if (info.OnProgressJob?.GetRuntimeJob(TimeInSlots) is Job progress && Game.Data.TryGetAsset<CraftingRecipeAsset>(progress.Target) is CraftingRecipeAsset recipe)
            {
                // monotask interaction being called here means that we activate it here like it had
                // been called by StartJob.
                if (recipe.Output.AddInteractionOnComplete is { } monotaskComplete)
                {
                    // Without a player entity, a fresh entity is added to act as the interaction
                    // target.
                    Entity player = world.TryGetUniqueEntityPlayer() ?? world.AddEntity();
                    monotaskComplete.Interact(world, player);
                }
            }
        }

        info.OnProgressJob = null;
    }

    /// <summary>
    /// The daily gate closes when a present was already given today, when an ignore condition
    /// holds, or when the upset condition holds. Items flagged as presents appear only while the
    /// gate is open. Other items need an affinity and must pass its OnlyOnceADay, OnlyWhen and
    /// OnlyOnce rules.
    /// </summary>
    internal List<RuntimeItem> FetchItemsForGift(World world, NpcId id)
    {
        var (profile, info) = GetOrCreateNpcProfileAndInfo(id);

        if (profile is null)
        {
            return new();
        }

        bool canGetItem = info.LastPresentGiven.Day != Time.Day;

        if (canGetItem && profile.IgnorePresentsWhenAny is { } both && BlackboardHelpers.IsAnySatisfied(world, both))
        {
            canGetItem = false;
        }

        if (canGetItem && profile.IsUpsetWhen is { } condition && BlackboardHelpers.IsSatisfied(world, condition))
        {
            canGetItem = false;
        }

        List<RuntimeItem> items = new();

        // DistinctBy keeps the first stack of each asset, so every item appears at most once.
        foreach (RuntimeItem item in FetchItems().DistinctBy(item => item.AssetGuid))
        {
            if (item.Item.IsPresent)
            {
                if (canGetItem)
                {
                    items.Add(item);
                }

                continue;
            }

            if (profile.FetchItemAffinity(item.AssetGuid) is not { } affinity)
            {
                continue;
            }

            if (affinity.OnlyOnceADay && !canGetItem) // We only get this once a day, skip it
            {
                continue;
            }

            // Check if we're able to gift this item
            if (!CanGiftItemWithAffinity(world, affinity))
            {
                continue;
            }

            if (affinity.OnlyOnce && info.GiftedItems.Contains(item.AssetGuid))
            {
                continue;
            }

            items.Add(item);
        }

        return items;
    }

    /// <summary>
    /// An affinity without an OnlyWhen condition can always be gifted.
    /// </summary>
    private bool CanGiftItemWithAffinity(World world, ItemAffinity affinity)
    {
        if (affinity.OnlyWhen is { } both && !BlackboardHelpers.IsSatisfied(world, both))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// There is one entry for each liked affinity that names an item. Items not yet gifted stay
    /// null, so the array length still shows how many liked items exist.
    /// </summary>
    internal ImmutableArray<Item?> FetchLikedKnownItems(NpcId id)
    {
        var (profile, info) = GetOrCreateNpcProfileAndInfo(id);

        if (profile is null)
        {
            return ImmutableArray<Item?>.Empty;
        }

        var items = ImmutableArray.CreateBuilder<Item?>();

        foreach (ItemAffinity affinity in profile.FetchAllItemAffinities()!)
        {
            if (!affinity.IsLiked || affinity.Item is not { } item)
            {
                continue;
            }

            Item? unlockedItem = null; // If the item doesn't exist, we need to set a nullable
            if (info.GiftedItems.Contains(item))
            {
                // Even a gifted item stays null when its asset can't be found.
                unlockedItem = Game.Data.TryGetAsset<ItemAsset>(item)?.Item;
            }

            items.Add(unlockedItem);
        }

        return items.ToImmutable();
    }

    /// <summary>
    /// Reads only the library and assets; it never touches _npcs.
    /// </summary>
    internal NpcProfileAsset? GetProfile(NpcId id)
    {
        var lib = LibraryServices.GetRoadLibrary();
        if (!lib.NpcProfiles.TryGetValue(id, out var assetGuid))
        {
            return null;
        }

        return Game.Data.TryGetAsset<NpcProfileAsset>(assetGuid);
    }

    /// <summary>
    /// Returns null rather than creating a record for an NPC that has none or has no profile.
    /// </summary>
    internal NpcInformation? TryGetNpcInfo(World world, NpcId id)
    {
        var data = TryGetNpcProfileAndInfo(id);
        if (data is not ({ } profile, var info))
        {
            return null;
        }

        return FetchNpcInfo(world, id, profile, info);
    }

    /// <summary>
    /// Creates a record if needed, and returns default when the profile is missing.
    /// </summary>
    internal NpcInformation FetchNpcInfo(World world, NpcId id)
    {
        var (profile, info) = GetOrCreateNpcProfileAndInfo(id);

        if (profile is null)
        {
            GameLogger.Warning($"Unable to find a profile for {id}.");
            return default;
        }

        return FetchNpcInfo(world, id, profile, info);
    }

    private NpcInformation FetchNpcInfo(World world, NpcId id, NpcProfileAsset profile, RuntimeNpc info)
    {
        // CanCompleteQuest is only evaluated when a quest is ongoing, and OngoingJob reflects
        // progress at the current TimeInSlots.
        Quest? ongoingQuest = GetOngoingNpcQuest(profile, info);

        return new()
        {
            UnlockedName = info.UnlockedName,
            HasMet = info.HasMet,
            OngoingQuest = ongoingQuest,
            CanCompleteQuest = ongoingQuest is not null && CanCompleteQuest(world, id, ongoingQuest.Value),
            Status = profile.Status,

            IsJobAvailable = info.IsJobAvailable,
            OngoingJob = info.OnProgressJob?.GetRuntimeJob(TimeInSlots),

            Charm = info.Charm,
            UnlockedClosenessLevelAtIndex = info.LastBeatUnlocked,
            Closeness = info.Closeness
        };
    }
    #endregion

}
