/*
 * Keeps the per-save game state for NPC closeness and quests, pets, recipes, NPC routine
 * schedules, scenario and UI-state stacks, attribute levels and equipment. Most methods read or
 * mutate private fields kept together on this partial class: the _pets array, the recipe sets, the
 * lazily built schedule caches, the _scenarios and _uiState stacks, and the _equippedItems array
 * with the Pocket item. Pet feeding and produce run through ApplyPetsOnEndOfDay, which is guarded
 * so it acts at most once per in-game day. Schedule lookups fill both routine caches from the
 * tracker asset on first use. Scenario and UI-state changes are mirrored into the "Sound"
 * blackboard.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Murder;
using Game = Murder.Game;
using Murder.Assets;
using Murder.Core;
using Murder.Data;
using Murder.Diagnostics;
using Murder.Save;
using Murder.Serialization;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Road.Assets.Inventory;
using Road.Components;
using Road.Components.Player;
using Road.Core;
using Road.Core.Blackboards;
using Road.Core.Dialogs;
using Road.Core.Inventory;
using Road.Core.Npcs;
using Road.Messages;
using Road.Services;
using Road.ThirdParty;
using System;

namespace Road.Assets;

public partial class RoadSaveData : SaveData
{
    #region NPCS
    /// <summary>
    /// Sets a new mark on how close the player and NPC should be for that NPC to affect the DialogData of the player.
    /// </summary>
    public ClosenessLevelInfo? UnlockClosenessBeatRequirement(NpcId id)
    {
        // A null profile means the NPC has no closeness table. The runtime info is still fetched
        // or created, so later reads work.
        var (profile, info) = GetOrCreateNpcProfileAndInfo(id);
        if (profile == null)
        {
            GameLogger.Warning($"Unable to find a profile for {id}.");
            return null;
        }

        // Beats are unlocked strictly in order. For example, with LastBeatUnlocked at 2 and five
        // closeness levels, beat 3 unlocks. Once LastBeatUnlocked is 4, the next index is 5, which
        // is not below 5, so null is returned.
        int nextClosenessBeat = info.LastBeatUnlocked + 1;
        if (nextClosenessBeat >= profile.ClosenessLevels.Length)
        {
            // Unable to find more beats.
            return null;
        }

        var closenessBeat = profile.ClosenessLevels[nextClosenessBeat];
        // Only a beat carrying a non-empty soulbond Guid grants an ability. Beats without one
        // still advance the counter below.
        if (closenessBeat.UnlockAbility is Guid unlockedSoulbond && unlockedSoulbond != Guid.Empty)
        {
            EnableSoulbond(unlockedSoulbond);
        }

        // The index is stored only after any soulbond is enabled. The returned level lets the
        // caller act on the beat that was just reached.
        info.LastBeatUnlocked = nextClosenessBeat;
        return closenessBeat;
    }

    /// <summary>
    /// Whether the charm with the NPC reached the milestone of its next closeness beat.
    /// </summary>
    public bool ReachedNextClosenessBeat(NpcId id)
    {
        // This is read-only and uses the same LastBeatUnlocked + 1 index as
        // UnlockClosenessBeatRequirement. With Charm 30 and a next milestone of 25 it returns
        // true. It returns false when there is no profile or no beat left.
        var (profile, info) = GetOrCreateNpcProfileAndInfo(id);
        int next = info.LastBeatUnlocked + 1;
        return profile is not null && next < profile.ClosenessLevels.Length && info.Charm >= profile.ClosenessLevels[next].CharmMilestone;
    }

    private void EnableSoulbond(Guid soulbondGuid)
    {
        // The gameplay counter grows only when CurrentBuffs.EnableSoulbond returns true.
        if (CurrentBuffs.EnableSoulbond(soulbondGuid))
        {
            SaveServices.AddGameplayValue("TotalOfUnlockedSoulbonds", 1);
        }
    }

    public void StartNpcQuest(NpcId id)
    {
        // Creates the runtime info if it is missing and only flips StartedQuest. The quest at the
        // current QuestProgress then counts as ongoing for GetOngoingNpcQuest.
        var (profile, info) = GetOrCreateNpcProfileAndInfo(id);
        info.StartedQuest = true;
    }

    public int GetNpcIdQuestProgress(NpcId id)
    {
        // Uses the non-creating lookup, so reading progress adds no entry. An NPC with no runtime
        // info reads as progress 0.
        var info = TryGetRuntimeNpcInfo(id);
        if (info is null)
        {
            return 0;
        }
        return info.QuestProgress;
    }

    public bool CompleteAndAdvanceNpcQuest(World world, NpcId id)
    {
        var (profile, info) = GetOrCreateNpcProfileAndInfo(id);
        if (profile == null)
        {
            GameLogger.Error($"Unable to find profile for {id}");
            return false;
        }

        // Completion runs only when a quest was started and exists at the current progress.
        // Progress still advances when nothing was ongoing.
        var ongoingQuest = GetOngoingNpcQuest(profile, info);
        if (ongoingQuest != null)
        {
            CompleteQuest(world, id, ongoingQuest.Value);
        }

        // Advance to the next quest
        info.QuestProgress++;
        // The next quest begins already started only when its properties include ImmediatelyStart.
        // For example, progress 2 becomes 3, and if quest 3 has that flag, StartedQuest is true.
        // Otherwise StartedQuest stays false until StartNpcQuest is called.
        info.StartedQuest = profile?.TryFetchQuestAt(info.QuestProgress) is { Properties: { } props } && props.HasFlag(QuestProperties.ImmediatelyStart);

        return true;
    }

    public bool RegressNpcQuest(NpcId id)
    {
        var (profile, info) = GetOrCreateNpcProfileAndInfo(id);
        if (profile == null)
        {
            GameLogger.Error($"Unable to find profile for {id}");
            return false;
        }

        // Clamped so progress never goes below 0. Marking StartedQuest makes the quest at the
        // lowered index ongoing again.
        info.QuestProgress = Math.Max(0, info.QuestProgress - 1);
        info.StartedQuest = true;
        return true;
    }

    public ImmutableArray<NpcClothesInfo> FetchUnlockedClothesForNpc(NpcId id)
    {
        var (profile, info) = GetOrCreateNpcProfileAndInfo(id);
        if (profile == null)
        {
            GameLogger.Error($"Unable to find profile for {id}");
            return [];
        }

        var unlockedClothes = info.UnlockedClothes();
        var builder = ImmutableArray.CreateBuilder<NpcClothesInfo>();
        // Walks the unlocked list from its end, so the result is in reverse unlock order. Clothes
        // kinds the profile has no info for are skipped.
        for (int i = unlockedClothes.Count - 1; i >= 0; i--)
        {
            ClothesKind kind = unlockedClothes[i];
            if (profile.FetchClothesInfo(kind) is NpcClothesInfo unlockedClothe)
            {
                builder.Add(unlockedClothe);
            }
        }

        return builder.ToImmutable();
    }

    /// <summary>
    /// Completes a quest for an NPC.
    /// </summary>
    /// <returns>True if the quest completion has given the player an incentive reward.</returns>
    private bool CompleteQuest(World world, NpcId id, Quest quest)
    {
        // A quest with no completion handler reports false.
        var result = quest.OnQuestComplete?.OnComplete(world, id);
        return result ?? false;
    }

    private bool CanCompleteQuest(World world, NpcId id, Quest quest)
    {
        // A quest with no completion handler can never be completed through this check.
        return quest.OnQuestComplete?.IsComplete(world, id) ?? false;
    }

    /// <summary>
    /// Null when the quest was not started or the profile has no quest at the current progress
    /// index.
    /// </summary>
    private Quest? GetOngoingNpcQuest(NpcProfileAsset profile, RuntimeNpc info) => info.StartedQuest ? profile?.TryFetchQuestAt(info.QuestProgress) : null;

    public bool CanCompleteNpcQuest(World world, NpcProfileAsset profile)
    {
        // Read-only: three things must all hold. There must be runtime info, a started quest at
        // the current progress, and a handler whose IsComplete is true.
        var info = TryGetRuntimeNpcInfo(profile.Id);
        if (info is null)
        {
            return false; // There is no NPC to complete the quest for.
        }

        var ongoingQuest = GetOngoingNpcQuest(profile, info);
        if (ongoingQuest == null)
        {
            return false;
        }

        if (!CanCompleteQuest(world, profile.Id, ongoingQuest.Value))
        {
            return false;
        }

        return true;
    }

    private void OnNpcInfoUpdated(World world)
    {
        // The pending flag stays set until OnNpcInfoVisualized clears it. The notification is sent
        // only when a world and a unique player entity exist.
        _hasPendingNpcInfo = true;

        Entity? player = world?.TryGetUniqueEntityPlayer();
        player?.SendBottomUiNotificationMessage(BottomUiNotificationKind.Npc);
    }

    public bool HasNpcInfoUpdates() => _hasPendingNpcInfo;
    public void OnNpcInfoVisualized() => _hasPendingNpcInfo = false;
#endregion
#region End of day
    public bool FireEventToday(string @event) => _eventsFiredToday.Add(@event);
    #endregion
    #region Pets

    [Serialize]
    public int TotalPets { get; private set; } = 0;

    public int Adopt(PetKind kind, string name)
    {
        // Takes the first unoccupied slot. With slots 0 and 1 occupied and slot 2 free it returns
        // 2. It returns -1 without changing TotalPets when every slot is taken.
        int index = -1;
        for (int i = 0; i < _pets.Length; ++i)
        {
            if (!_pets[i].IsOccupied)
            {
                index = i;
                break;
            }
        }
        if (index == -1)
        {
            return -1;
        }

        TotalPets++;
        _pets[index].Adopt(kind, name);
        return index;
    }

    public void ApplyFoodStatus(bool consume = false)
    {
        RoadLibraryAsset libraryAssets = LibraryServices.GetRoadLibrary();
        // Both food flags of every occupied pet are cleared first, so the flags reflect only this
        // run over the feeder chest.
        for (int i = 0; i < _pets.Length; i++)
        {
            if (_pets[i].IsOccupied)
            {
                _pets[i].HasFoodToday = false;
                _pets[i].HasGoodFoodToday = false;
            }
        }

        int currentIndex = 0;
        int totalFedYet = 0;
        // Items are ordered by descending food quality, so the best food goes to the lowest-index
        // pets. Items with no PetFood have a null quality, which sorts last. OrderByDescending
        // buffers the source on first iteration, so removing chest items inside the loop does not
        // disturb the enumeration.
        foreach (RuntimeItem preferredFoodKind in FetchAndInitializeChestItems(libraryAssets.Pets.FeederChest).OrderByDescending(v => v.Item.PetFood?.Quality))
        {
            RuntimeItem currentItem = preferredFoodKind;
            // currentIndex is shared across items and is not reset, so each unit feeds the next
            // occupied pet. For example, with pets in slots 0, 1 and 2, and one good food plus
            // five regular foods, pet 0 gets the good food and pets 1 and 2 get regular food.
            for (int toConsume = currentItem.Quantity; currentIndex < _pets.Length && toConsume > 0; ++currentIndex)
            {
                if (_pets[currentIndex].IsOccupied)
                {
                    // Any quality other than GoodQuality, including an item with no PetFood data,
                    // sets the plain food flag.
                    if (currentItem.Item.PetFood?.Quality == ItemFoodQuality.GoodQuality)
                    {
                        _pets[currentIndex].HasGoodFoodToday = true;
                    }
                    else
                    {
                        _pets[currentIndex].HasFoodToday = true;
                    }

                    if (consume)
                    {
                        // With consume set, one unit leaves the feeder chest per pet fed, and the
                        // item entry is removed when it reaches zero. Without it, the flags are
                        // only previewed.
                        RemoveItemFromChest(null, libraryAssets.Pets.FeederChest, currentItem.AssetGuid, 1, removeOnZero: true);
                    }

                    --toConsume;
                    ++totalFedYet;
                }
            }

            // Stops walking items once the fed count reaches TotalPets, so no further food is
            // touched.
            if (totalFedYet >= TotalPets)
            {
                // No pets left to feed.
                break;
            }
        }
    }

    public bool PetWasHeldToday(int index)
    {
        // Returns true only the first time a valid pet is held, until its WasHeldToday flag is
        // cleared. An out-of-range index or a repeat hold returns false.
        if (index >= _pets.Length || index < 0)
        {
            return false;
        }

        if (_pets[index].WasHeldToday)
        {
            return false;
        }

        _pets[index].WasHeldToday = true;
        return true;
    }

    public PetInformation GetPetAt(int index)
    {
        // An out-of-range index gets a new PetInformation built with -1 instead of an array
        // element.
        if (index >= _pets.Length || index < 0)
        {
            return new PetInformation(-1);
        }

        return _pets[index];
    }

    private void ApplyPetsOnEndOfDay()
    {
        // Guards against running twice for the same day. If day 5 was already checked, a second
        // call on day 5 returns immediately.
        if (Time.Day <= _lastDayCheckedForPets)
        {
            return;
        }
        _lastDayCheckedForPets = Time.Day;

        if (TotalPets == 0)
        {
            return;
        }

        // Apply the end of day logic to the pets. They may visit the feeder chest!
        ApplyFoodStatus(consume: true);
        // Each occupied pet's happiness is adjusted from the day's flags. For example, a pet at
        // 0.3 that was held (+0.05), went outside (+0.05) and had no food with the barn open
        // (-0.1, -0.1) ends at 0.2.
        bool barnIsOpen = GameplayBlackboard.IsBarnDoorOpened;
        for (int i = 0; i < _pets.Length; i++)
        {
            if (_pets[i].IsOccupied)
            {
                if (_pets[i].WasHeldToday)
                {
                    _pets[i].Happiness += 0.05f;
                }

                if (_pets[i].WasOutsideToday)
                {
                    _pets[i].Happiness += 0.05f;
                }

                if (barnIsOpen)
                {
                    _pets[i].Happiness -= 0.1f;
                }

                if (_pets[i].WasOutsideTodayWhileRaining)
                {
                    _pets[i].Happiness -= 0.05f;
                }

                // A pet fed plain food gets no change here. A pet with only good food gains 0.05,
                // and a pet with no food loses 0.1.
                if (!_pets[i].HasFoodToday)
                {
                    if (_pets[i].HasGoodFoodToday)
                    {
                        _pets[i].Happiness += 0.05f;
                    }
                    else
                    {
                        _pets[i].Happiness -= 0.1f;
                    }
                }

                // Happiness is clamped only at 0. Then the daily flags are reset, after they have
                // been read for this day.
                _pets[i].Happiness = Math.Max(0, _pets[i].Happiness);
                _pets[i].ResetForDay();
            }
        }


        // Advancing by zero days gives today's DayTime, including its weekday, without moving
        // time.
        DayTime todayTime = Time.AdvanceDay(0);
        RoadLibraryAsset libraryAssets = LibraryServices.GetRoadLibrary();
        // Try to drop items
        for (int i = 0; i < _pets.Length; i++)
        {
            if (_pets[i].IsOccupied && libraryAssets.Pets.Info.TryGetValue(_pets[i].Kind, out var petData))
            {
                // Heart entries run from 0 up to and including TotalHearts. With TotalHearts 2,
                // entries 0, 1 and 2 are tried, stopping early if the table is shorter.
                for (int heartsOfCurrentPet = _pets[i].TotalHearts, eachHeart = 0; eachHeart <= heartsOfCurrentPet; eachHeart++)
                {
                    if (petData.OnEveryDayPerHeart.Length <= eachHeart)
                    {
                        break; // We reached the end.
                    }

                    // Evaluate if this pet should drop an item.
                    RoadLibraryAsset.PetOutputResourceData petOutputFeedback = petData.OnEveryDayPerHeart[eachHeart];
                    // Each heart entry produces only on its configured day of the week.
                    if (todayTime.DayOfWeekKind != petOutputFeedback.At)
                    {
                        continue;
                    }

                    List<Road.Assets.Inventory.ChestAsset.ItemsInChest> items = new();
                    foreach (Road.Assets.Inventory.ChestAsset.ItemsInChest petFeedback in petOutputFeedback.Output)
                    {
                        // Outputs whose Properties is null skip the roll and are always included.
                        // The others survive only if their chance roll succeeds.
                        if (petFeedback.Properties is { Chance: var petFeedbackChance } && !Game.Random.TryWithChanceOf(petFeedbackChance))
                        {
                            continue;
                        }

                        // We ignore the properties, as they are not used.
                        items.Add(new Road.Assets.Inventory.ChestAsset.ItemsInChest(petFeedback.Guid, petFeedback.Quantity));
                    }

                    // When something dropped, one random item may gain a unit. With [A×2, B×1] and
                    // luckyIndex 1, the list becomes [A×2, B×2]. The element is read out and
                    // written back so the increment lands in the list.
                    if (items.Count > 0 && Game.Random.TryWithChanceOf(ChanceOfExtraProduce))
                    {
                        // Extra drop.
                        int luckyIndex = Game.Random.Next(items.Count);
                        Road.Assets.Inventory.ChestAsset.ItemsInChest luckyItem = items[luckyIndex];
                        luckyItem.Quantity++;
                        items[luckyIndex] = luckyItem;
                    }

                    // Now submit the items to the chest.
                    AddChestItems(null, libraryAssets.Pets.ProduceChest, items);
                }
            }
        }
    }
    #endregion
    #region Recipes
    public bool HasRecipe(Guid guid) => _unlockedRecipes.Contains(guid);

    /// <summary>
    /// Returns a snapshot, so later LearnRecipe or OnRecipeNotified calls do not change a set
    /// already returned.
    /// </summary>
    public ImmutableHashSet<Guid> GetAllPendingRecipesToNotify() => [.. _pendingRecipesToNotifyAfterLearned];

    /// <summary>
    /// Returns a copy of all the unlocked recipes.
    /// </summary>
    public ImmutableHashSet<Guid> GetAllUnlockedRecipes() => [.. _unlockedRecipes];

    /// <summary>
    /// Falls back to "invalid" when the asset is missing or has no localized name. It is used only
    /// for journey and log text.
    /// </summary>
    private static string GetDiagnosticsRecipeName(Guid guid) => Game.Data.TryGetAsset<CraftingRecipeAsset>(guid)?.LocalizedRecipeName is LocalizedString recipeName ? (string)recipeName : "invalid";

    public bool LearnRecipe(Guid guid)
    {
        // Tutorial, journey and notification side effects happen only on the first learn of a
        // recipe.
        if (_unlockedRecipes.Contains(guid))
        {
            // Don't learn the same recipe multiple times
            return false;
        }

        TutorialServices.OnRecipeLearned(guid);
        SaveServices.RecordJourney(this, JourneyKind.Learn, GetDiagnosticsRecipeName(guid));
        // The recipe stays pending until OnRecipeNotified removes it.
        _pendingRecipesToNotifyAfterLearned.Add(guid);
        _unlockedRecipes.Add(guid);
        return true;
    }

    public void OnRecipeNotified(Guid guid) => _pendingRecipesToNotifyAfterLearned.Remove(guid);

    public bool RemoveRecipe(Guid guid)
    {
        if (!_unlockedRecipes.Contains(guid))
        {
            GameLogger.Warning($"Recipe '{GetDiagnosticsRecipeName(guid)}' cannot be removed as it is not learned");
            return false;
        }

        GameLogger.Log($"Recipe '{GetDiagnosticsRecipeName(guid)}' removed from the learned list");

        // Also clears any pending notification, so a removed recipe is never announced.
        _pendingRecipesToNotifyAfterLearned.Remove(guid);
        _unlockedRecipes.Remove(guid);
        return true;
    }
    #endregion
    #region Schedules
    public ImmutableDictionary<string, RoutineSchedule> Routines
    {
        get
        {
            // Both schedule properties share one initializer that fills both caches at once.
            if (_routines is null)
            {
                InitializeSchedulesFromTracker();
            }

            return _routines;
        }
    }

    public ImmutableDictionary<DaysOfWeek, ImmutableDictionary<TimeSlot, ImmutableDictionary<NpcId, ImmutableArray<string>>>> SchedulePerDayOfWeek
    {
        get
        {
            if (_schedulePerDayOfWeek is null)
            {
                InitializeSchedulesFromTracker();
            }

            return _schedulePerDayOfWeek;
        }
    }
    [MemberNotNull(nameof(_routines))]
    [MemberNotNull(nameof(_schedulePerDayOfWeek))]
    private void InitializeSchedulesFromTracker()
    {
        Guid trackerGuid = LibraryServices.GetRoadLibrary().NpcTracker;
        var asset = Game.Data.TryGetAsset<ScheduleTrackerAsset>(trackerGuid);

        // On a missing tracker both caches become empty instead of null, so the error is not
        // logged again on later reads.
        if (asset is null)
        {
            GameLogger.Error($"No valid ScheduleTrackerAsset was found.");
            _routines = ImmutableDictionary<string, RoutineSchedule>.Empty;
            _schedulePerDayOfWeek = ImmutableDictionary<DaysOfWeek, ImmutableDictionary<TimeSlot, ImmutableDictionary<NpcId, ImmutableArray<string>>>>.Empty;
            return;
        }

        _routines = asset.Routines;
        _schedulePerDayOfWeek = asset.SchedulePerDayOfWeek;
    }

    public RoutineSchedule? GetRoutineAt(string index)
    {
        // Null or empty ids return null before any cache is built.
        if (string.IsNullOrEmpty(index))
        {
            return null;
        }

        if (_routines is null)
        {
            InitializeSchedulesFromTracker();
        }

        return Routines.TryGetValue(index, out RoutineSchedule schedule) ? schedule : null;
    }

    public bool CanPlayRoutineAt(string index)
    {
        // Routines are playable unless they were disabled through SetCanPlayRoutine or recorded by
        // RecordRoutinePlayed as played once.
        return !_noLongerPlayRoutineIndices.Contains(index);
    }

    public void SetCanPlayRoutine(string index, bool value)
    {
        if (value)
        {
            _noLongerPlayRoutineIndices.Remove(index);
        }
        else
        {
            _noLongerPlayRoutineIndices.Add(index);
        }
    }

    /// <summary>
    /// The world the player is in.
    /// </summary>
    public Guid CurrentMapId => CurrentWorld ?? Guid.Empty;

    /// <summary>
    /// The quest tree rules that hold now: those whose NPC is at the rule's quest progress.
    /// </summary>
    public QuestTreeRule[] TestRuleAssessment()
    {
        var tracker = Game.Data.TryGetAsset<QuestTrackerAsset>(LibraryServices.GetRoadLibrary().QuestTracker);
        if (tracker is null)
        {
            return [];
        }

        // NPCs without runtime info read as progress 0, so rules whose If is 0 match them.
        return tracker.Rules.Where(r => GetNpcIdQuestProgress(r.NpcId) == r.If).ToArray();
    }

    /// <summary>
    /// The routines scheduled for the current day and slot that can still play. When the NPCs
    /// forward to them, each is logged.
    /// </summary>
    public string[] TestRoutinesAssessment(bool forwardToNext)
    {
        // Returns empty when the schedule has no entry for today's weekday or current slot.
        if (!SchedulePerDayOfWeek.TryGetValue(Time.DayOfWeekKind, out var day) || !day.TryGetValue(Time.Slot, out var perId))
        {
            return [];
        }

        // Routine ids listed for several NPCs appear once, and disabled ones are dropped.
        string[] routines = perId.Values.SelectMany(r => r).Distinct().Where(CanPlayRoutineAt).ToArray();
        if (forwardToNext)
        {
            foreach (string routine in routines)
            {
                GameLogger.Verbose($"Forwarding to routine {routine}.");
            }
        }

        return routines;
    }

    /// <summary>
    /// The routine of highest priority that each NPC can play at <paramref name="time"/> in the
    /// map <paramref name="mapId"/>. <paramref name="schedules"/> lists each routine of the slot
    /// with the NPCs it is listed for; <paramref name="npcIdPerId"/> maps each routine id to its NPC.
    /// </summary>
    public IEnumerable<KeyValuePair<NpcId, (RoutineSchedule, string)>> GetRoutinesAt(Guid mapId, DayTime time,
        out Dictionary<RoutineSchedule, string[]> schedules, out Dictionary<string, NpcId> npcIdPerId)
    {
        // The out dictionaries are created before the early return, so callers get empty ones when
        // the slot has no schedule.
        schedules = new();
        npcIdPerId = new();
        List<KeyValuePair<NpcId, (RoutineSchedule, string)>> result = new();

        if (!SchedulePerDayOfWeek.TryGetValue(time.DayOfWeekKind, out var day) || !day.TryGetValue(time.Slot, out var perId))
        {
            return result;
        }

        foreach ((NpcId npc, ImmutableArray<string> routines) in perId)
        {
            bool found = false;
            foreach (string id in routines)
            {
                // Ids that do not resolve to a routine are ignored for all three outputs.
                if (GetRoutineAt(id) is not RoutineSchedule schedule)
                {
                    continue;
                }

                // Every resolved routine is recorded, even if it is not chosen. If two NPCs list
                // the same id, the later NPC overwrites the entry.
                npcIdPerId[id] = npc;
                // Builds a new array each time. A schedule listed for NPCs A and then B ends with
                // ["A", "B"].
                schedules[schedule] = schedules.TryGetValue(schedule, out string[]? npcs) ? [.. npcs, npc.ToString()] : [npc.ToString()];

                // The routines are sorted by priority: the first one that can play here wins.
                if (!found && CanPlayRoutineAt(id) &&
                    schedule.Info.Routines.Any(r => StoryServices.PlaysIn(r.CutsceneEntity, mapId)))
                {
                    // Each NPC contributes at most one result: its first routine that is still
                    // playable and has a cutscene playing in mapId.
                    result.Add(new(npc, (schedule, id)));
                    found = true;
                }
            }
        }

        return result;
    }

    public void RecordRoutinePlayed(string index)
    {
        if (GetRoutineAt(index) is not RoutineSchedule routine)
        {
            return;
        }

        // Only OnlyOnce routines are disabled after playing. Others stay playable.
        if (routine.Properties.HasFlag(RoutineScheduleProperties.OnlyOnce))
        {
            _noLongerPlayRoutineIndices.Add(index);
        }
    }
    #endregion
    #region Game Ui State
    public bool TrackedInterior => _trackedInterior;
    public void PushScenario(GameScenario scenario)
    {
        // Pushing Interior sets the tracked flag. Pushing any other scenario on top of it leaves
        // the flag set.
        _scenarios.Push(scenario);
        BlackboardTracker.SetValue("Sound", "GameScenario", scenario);

        if (scenario == GameScenario.Interior)
        {
            _trackedInterior = true;
        }
    }

    public bool PopScenario(GameScenario scenario)
    {
        // A scenario pops only when it is on top. On an empty stack the peek fails, and the pop
        // below returns false instead.
        if (_scenarios.TryPeek(out var peekScenario) && scenario != peekScenario)
        {
            return false;
        }

        var valid = _scenarios.TryPop(out _);
        if (!valid)
        {
            return false;
        }

        // An empty stack after the pop counts as Overworld, and that value is written to the
        // blackboard. The tracked-interior flag survives only if the new top is Interior.
        if (!_scenarios.TryPeek(out peekScenario))
        {
            peekScenario = GameScenario.Overworld;
        }

        if (peekScenario != GameScenario.Interior)
        {
            _trackedInterior = false;
        }

        BlackboardTracker.SetValue("Sound", "GameScenario", peekScenario);
        return valid;
    }

    public void PushScenario(GameUiState state)
    {
        _uiState.Push(state);
        UpdateStateOnBlackboard(state);
        BlackboardTracker.SetValue("Sound", "GameUiState", state);
    }

    public bool PopScenario(GameUiState state)
    {
        // Same rule as scenarios: only the top state can be popped. An empty stack after the pop
        // reports None.
        if (_uiState.TryPeek(out var peekState) && peekState != state)
        {
            return false;
        }

        bool valid = _uiState.TryPop(out var _);
        if (!valid)
        {
            return false;
        }

        if (!_uiState.TryPeek(out peekState))
        {
            peekState = GameUiState.None;
        }

        BlackboardTracker.SetValue("Sound", "GameUiState", peekState);
        UpdateStateOnBlackboard(peekState);
        return valid;
    }

    private void UpdateStateOnBlackboard(GameUiState state)
    {
        if (state == GameUiState.Dialogue || state == GameUiState.Choice)
        {
            BlackboardTracker.SetValue("Sound", "InConversation", true);
        }

        // The blackboard is read first, so false is written only when InConversation is currently
        // true and the new state is neither Dialogue nor Choice.
        if (SoundBlackboard.InConversation && state != GameUiState.Dialogue && state != GameUiState.Choice)
        {
            BlackboardTracker.SetValue("Sound", "InConversation", false);
        }

        if (state == GameUiState.Crafting)
        {
            BlackboardTracker.SetValue("Sound", "InCrafting", true);
        }

        // InCrafting is likewise cleared only when set and the new state is not Crafting.
        if (SoundBlackboard.InCrafting && state != GameUiState.Crafting)
        {
            BlackboardTracker.SetValue("Sound", "InCrafting", false);
        }
    }
    #endregion
    #region Levels
    internal int GetLevel(Guid attribute)
    {
        // An attribute with no stored level data reads as level 0.
        if (!_attributeLevels.TryGetValue(attribute, out LevelData whichPerk))
        {
            return 0;
        }

        return whichPerk.Level;
    }

    internal bool HasLevel(LevelRequirement levelRequirement)
    {
        // An empty requirement is always met. Otherwise the level tracked for the requirement's
        // Trace must reach its Level.
        if (levelRequirement.Empty)
        {
            return true;
        }

        return GetLevelForTrace(levelRequirement.Trace) >= levelRequirement.Level;
    }

    #endregion
    #region Inventory
    [Serialize]
    public Guid Pocket { get; private set; } = default;
    internal bool IsPocketActive => _pocketTracker;
    /// <summary>
    /// The cooldown checks are strict, so nothing triggers at exactly AvailableAt. Equipment
    /// changes share the pocket cooldown.
    /// </summary>
    public bool CanTriggerSword => _sword != default && Game.Now > SwordCooldown.AvailableAt;
    public bool CanTriggerPocketSkill => Pocket != default && Game.Now > PocketCooldown.AvailableAt;
    public bool CanChangeEquipmentOrItems => Game.Now > PocketCooldown.AvailableAt;

    private bool EquipItemIfNoneEquipped(World world, Guid item)
    {
        // Only sword items are auto-equipped. Other slots, or an item whose asset is missing,
        // return false.
        if (Game.Data.TryGetAsset<ItemAsset>(item) is not ItemAsset itemAsset)
        {
            return false;
        }

        switch (itemAsset.Item.Slot)
        {
            case EquipmentSlot.Sword:
                return EquipItem(world, EquipmentSlot.Sword, item);
            default:
                return false;
        }
    }

    public bool EquipItem(World world, EquipmentSlot slot, Guid item)
    {
        if (!slot.CanEquip())
        {
            return false;
        }

        // The sword bypasses the armour array and resets the hit counter, and returns before the
        // inventory cache rebuild.
        if (slot == EquipmentSlot.Sword)
        {
            _sword = item;
            AmountSwordHitEnemy = 0;
            return true;
        }

        bool wasSuccessful = false;

        if (slot.IsArmour())
        {
            int slotIndex = slot.ToIndex();
            // A slot that maps outside the armour array is rejected without changes.
            if (slotIndex == -1 || slotIndex >= _equippedItems.Length)
            {
                return false;
            }

            _equippedItems[slotIndex] = item;
            UpdateEquippedItemModifiers();

            Entity? player = world?.TryGetUniqueEntityPlayer();
            if (player is not null)
            {
                ApplyArmourForPlayerEntity(world, player, slot);
            }

            wasSuccessful = true;
        }
        else
        {
            // Passing default clears the pocket first. The Pocket check below then passes, and
            // EquipHotbar returns early because Pocket already equals default.
            if (item == default)
            {
                UnequipHotbar(world);
            }

            // A new pocket item is equipped only into an empty pocket. Otherwise the call returns
            // false and the current item is kept.
            if (Pocket == default)
            {
                wasSuccessful = true;
                EquipHotbar(world, item);
            }
        }

        CurrentInventory.RebuildItemsIndexCache();
        return wasSuccessful;
    }

    /// <summary>
    /// Unequips an item if it is equipped.
    /// </summary>
    /// <returns>True if it was unequipped, false if it was not equipped.</returns>
    public bool UnequipItem(World world, Guid item, EquipmentSlot slot)
    {
        if (slot == EquipmentSlot.Pocket_Hands)
        {
            // The pocket is unequipped only when the given item is the one in it.
            if (Pocket == item)
            {
                UnequipHotbar(world);
                return true;
            }

            return false;
        }

        int slotIndex = slot.ToIndex();
        if (slotIndex == -1 || slotIndex >= _equippedItems.Length)
        {
            return false;
        }

        // Armour is removed by equipping default into the same slot, which also refreshes
        // modifiers and the player.
        if (_equippedItems[slotIndex] == item)
        {
            // Unequip
            EquipItem(world, slot, default);
            return true;
        }

        return false;
    }

    public bool UnequipSlot(World world, EquipmentSlot slot)
    {
        return EquipItem(world, slot, default);
    }

    /// <summary>
    /// Shortcut to equip hotbar items.
    /// </summary>
    public void EquipHotbar(World world, Guid item)
    {
        // Re-equipping the same item is a no-op, so its equip action does not run twice.
        if (Pocket == item)
        {
            return;
        }

        // The old item is unequipped first so its pocket skill entity is destroyed before the new
        // item's equip action runs.
        UnequipHotbar(world);
        if (Game.Data.TryGetAsset<ItemAsset>(item) is ItemAsset itemAsset)
        {
            if (itemAsset.Item.TriggerOnEquipped is ItemActionOnlyInteraction action && world?.TryGetUniqueEntityPlayer() is Entity player)
            {
                action.Act(world, player, null);
            }

            // I'm not sure if we want this. I think your cooldown shouldn't change when you equip an item.
            SkillServices.GetCooldownForSkill(itemAsset.Item.Skill);
        }

        Pocket = item;
        CurrentInventory.RebuildItemsIndexCache();

        // The UseItem tutorial is requested with true while an item is held and false once the
        // pocket is cleared.
        if (item == default)
        {
            SaveServices.RequestTutorial(Tutorial.UseItem, false);
        }
        else
        {
            SaveServices.RequestTutorial(Tutorial.UseItem, true);
        }
    }

    /// <summary>
    /// To be honest.. we don't need to have a method for this, but we do to check if it is being pressed.
    /// </summary>
    private bool UnequipHotbar(World world)
    {
        // Clears the pocket-active flag and destroys any live pocket skill entity. It returns true
        // in every case.
        _pocketTracker = false;
        if (world?.TryGetUniqueEntityPocketSkill() is Entity pocketSkill)
        {
            pocketSkill.SendSkillCastMessage(SkillCastState.DeactivateAndDestroy);
        }

        Pocket = default;
        CurrentInventory.RebuildItemsIndexCache();
        return true;
    }

    /// <summary>
    /// Applies the logic necessary for this piece of armour.
    /// </summary>
    private void ApplyArmourForPlayerEntity(World world, Entity player, EquipmentSlot slot)
    {
        // Only hat, chest and boots slots trigger a player refresh. Other slots do nothing here.
        switch (slot)
        {
            case EquipmentSlot.Armour_Hat:
            case EquipmentSlot.Armour_Chest:
            case EquipmentSlot.Armour_Boots:
                {
                    player.SendRefreshMessage();
                    break;
                }
        }
    }

    public ItemAsset? TryGetArmourAt(EquipmentSlot slot)
    {
        var guid = GetEquippedArmourGuid(slot);
        if (guid == default)
        {
            return null;
        }

        return Game.Data.TryGetAsset<ItemAsset>(guid);
    }

    public Guid GetEquippedArmourGuid(EquipmentSlot slot)
    {
        // Slots that map to -1 or past the array read as default, which means nothing is equipped.
        int slotIndex = slot.ToIndex();
        if (slotIndex == -1 || slotIndex >= _equippedItems.Length)
        {
            return default;
        }

        return _equippedItems[slotIndex];
    }

    public ItemAsset? TryGetHotbar()
    {
        if (Pocket == default)
        {
            return null;
        }

        return Game.Data.TryGetAsset<ItemAsset>(Pocket);
    }

    public bool HasHotbarGuid(int index)
    {
        // The index is only bounds-checked against the armour array. The answer depends only on
        // whether Pocket is set.
        if (index == -1 || index >= _equippedItems.Length)
        {
            return false;
        }
        return Pocket != default;
    }

    public void RestoreEquippedItems(World world)
    {
        // Needs the player entity to exist. Otherwise it logs an error and restores nothing.
        Entity? player = world.TryGetUniqueEntityPlayer();
        if (player == null)
        {
            GameLogger.Error("Attempted to restore equipped items without a player. Wrong systems order?");
            return;
        }

        for (int i = 0; i < _equippedItems.Length; ++i)
        {
            if (_equippedItems[i] == default)
            {
                continue;
            }
            ApplyArmourForPlayerEntity(world, player, ItemServices.ToArmour(i));
        }

        // If the pocket was active, a UseItem press is simulated so the pocket skill is
        // reactivated.
        if (_pocketTracker)
        {
            player.SendAgentInputMessage(Road.Core.Input.InputButtons.UseItem, InputStyle.Press);
        }

        // Both cooldowns restart so neither the sword nor the pocket skill can trigger during the
        // first half second after the restore.
        SwordCooldown.StartCooldown(0.5f);
        PocketCooldown.StartCooldown(0.5f);
    }

    public Guid GetGuidEquippedItemAt(EquipmentSlot slot)
    {
        // The sword is returned directly, even when it is default.
        if (slot == EquipmentSlot.Sword)
        {

            return _sword;
        }

        // For any non-armour slot other than Sword, an equipped pocket item is returned.
        if (!slot.IsArmour() && TryGetHotbar() is not null)
        {
            return Pocket;
        }

        // An armour Guid is returned only when its asset resolves. A stored Guid with no asset
        // reads as default.
        if (TryGetArmourAt(slot) is not null)
        {
            return GetEquippedArmourGuid(slot);
        }

        return default;
    }

    public ItemAsset? TryGetEquippedItemAt(EquipmentSlot slot)
    {
        Guid guid = GetGuidEquippedItemAt(slot);
        return Game.Data.TryGetAsset<ItemAsset>(guid);
    }
    #endregion
}
