/*
 * Wraps the active save: creates one on demand, sends reads and writes of named blackboard fields
 * through the save's blackboard tracker, and records world entrances, deaths, experience,
 * tutorials, journey entries and demo progress. Most writers call GetOrCreateSave, which makes a
 * new save when none is active. The readers built on TryGetSave instead return false, 0 or
 * default, or do nothing, when no save exists. Demo statistics and Barduc wins live on the
 * tracker's DemoBlackboard, which is created on first write, and those wins unlock each Barduc
 * difficulty in turn. Entrances recorded by TrackNextWorldEntrance are read back by
 * LoadAndSetSpawnPosition once the next world loads.
 */
using System.Numerics;
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Components;
using Murder.Core;
using Murder.Core.Dialogs;
using Murder.Core.Sounds;
using Murder.Data;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Assets.Save;
using Road.Barduc;
using Road.Core;
using Road.Core.Blackboards;
using Road.Core.Dialogs;
using Road.Core.Sounds;
using Road.Core.Ui;
using Road.Components;
using Road.Data;
using Road.StateMachines;
using Road.Systems;
using Road.ThirdParty;

namespace Road.Services;
public static class SaveServices
{
    /// <summary>
    /// Called when the intent is something relevant (moving the character).
    /// </summary>
    /// <returns>Returns true if this is the first try of two.</returns>
    public static bool TrackFailedHoldButton()
    {
        // The new time is stored before the comparison, so every call, whether it returns true or
        // false, becomes the reference point for the next call.
        var save = GetOrCreateSave();
        var lastTime = save.LastFailedHoldButton;
        var now = Game.NowUnscaled;

        save.LastFailedHoldButton = now;

        // Returns true when this call comes less than 1.8 unscaled seconds after the previous one;
        // for example, calls at 10.0 and 11.5 give 1.5 < 1.8 and true, while calls at 10.0 and
        // 12.0 give 2.0 and false.
        return (now - lastTime) < 1.8f;
    }

    public static RoadSaveData GetOrCreateSave()
    {
        // A save that exists but is not a RoadSaveData is treated like no save and replaced
        // through CreateSave; the cast below throws InvalidCastException if CreateSave returns any
        // other type.
        if (Game.Data.TryGetActiveSaveData() is not RoadSaveData save)
        {
            save = (RoadSaveData)Game.Data.CreateSave();
        }
        return save;
    }

    /// <summary>
    /// These two getters create a save when none is active, unlike TryGetSave, which returns null
    /// in that case.
    /// </summary>
    public static GameplayBlackboard GetGameplay() => GetOrCreateSave().GameplayBlackboard;

    public static SoundBlackboard GetSoundBlackboard() => GetOrCreateSave().SoundBlackboard;

    public static RoadSaveData? TryGetSave() => Game.Data.TryGetActiveSaveData() as RoadSaveData;

    /// <summary>
    /// Resolves an instance guid in two steps, first guid to entity id through the world's unique
    /// lookup component and then id to entity; it returns null with a warning when the lookup is
    /// absent, the guid is unknown or no entity has that id.
    /// </summary>
    public static Entity? GuidToEntity(World world, Guid guid)
    {
        if (world.TryGetUniqueInstanceToEntityLookup() is not { } lookup)
        {
            GameLogger.Warning("How does this world do not have InstanceToEntityLookupComponent setup?");
            return null;
        }

        if (lookup.InstancesToEntities.TryGetValue(guid, out int entityId) && world.TryGetEntity(entityId) is { } entity)
        {
            return entity;
        }

        GameLogger.Warning($"KeyComponent has to be set on a root entity.");
        return null;
    }

    public static void TrackNextWorldEntrance(Guid world, string entranceId)
    {
        var save = GetOrCreateSave();
        save.TrackWorldEntrance(world, entranceId);
    }

    /// <summary>
    /// Passes both ends of the transition to the save, the world and entrance being left as well as
    /// the ones being entered.
    /// </summary>
    public static void TrackNextWorldEntrance(Guid fromWorld, string fromEntranceId, Guid toWorld, string toEntranceId)
    {
        var save = GetOrCreateSave();
        save.TrackWorldEntrance(fromWorld, fromEntranceId, toWorld, toEntranceId);
    }

    public static Guid? TrackNextWorldEntrance(World world, Entity e)
    {
        // Both a transition area and an entrance id are needed; if either is missing, nothing is
        // tracked and null is returned.
        if (e.TryGetTransitionArea() is not { } transition || e.TryGetEntranceId() is not { } entrance)
        {
            return null;
        }

        // The entity's own entrance id marks the origin, while the transition area supplies the
        // target world and entrance.
        var currentWorldGuid = world.Guid();
        var entranceId = entrance.Id;
        var nextWorldGuid = transition.TargetWorld;
        var nextEntranceId = transition.TargetEntranceId;

        TrackNextWorldEntrance(currentWorldGuid, entranceId, nextWorldGuid, nextEntranceId);

        // Returns the target world so the caller knows which world to load next.
        return nextWorldGuid;
    }

    /// <summary>
    /// Called when the world was just loaded and we need to load where the player needs to go.
    /// </summary>
    public static Vector2? LoadAndSetSpawnPosition(World world, out bool isCheckpoint)
    {
        // Assigned first so the out parameter is set on every return path; no path in this method
        // sets it to true.
        isCheckpoint = false;

        var currentGuid = world.Guid();
        var save = GetOrCreateSave();
        // Reads back the entrance that the save holds for this world; with none, the method
        // returns null.
        if (save.TryGetTargetEntrance(world) is { } entrance)
        {
            // An entrance with a cutscene entity hands the arrival to
            // MoveFromEntranceStateMachine; without one, the target entity gets arrived, interact
            // and start messages in that order.
            if (entrance.Cutscene is not null)
            {
                // While initializing, we actually need to tick the state machine immediately so we can move
                IStateMachineComponent stateMachine = new StateMachineComponent<MoveFromEntranceStateMachine>();
                // The state machine is attached to the cutscene entity before the tick, because
                // ticking a detached machine would have no entity to move.
                entrance.Cutscene.SetStateMachine(stateMachine);
                stateMachine.Tick(Game.DeltaTime);
            }
            else
            {
                entrance.Target.SendArrivedMessage();
                entrance.Target.SendInteractMessage();
                entrance.Target.SendStartMessage();
            }
            // Both branches return the entrance's start position as the spawn point.
            return entrance.Start;
        }

        return null;
    }

    public static void QuickSave(World? world = null)
    {
        // Persisting the world first copies its current entity state into the save data before
        // Game.Data.QuickSave writes it; with no world, only the save data as it already stands is
        // written.
        if (world is not null)
        {
            PersistWorld(world);
        }

        Game.Data.QuickSave();
    }

    public static bool UnlockDemo()
    {
        // Demo unlocks are held on the tracker, not on a single save, so the call goes to
        // Game.Data.Tracker; an error is logged when that is not a RoadSaveDataTracker.
        if (Game.Data.Tracker is not RoadSaveDataTracker tracker)
        {
            GameLogger.Error("Unable to find save tracker to record data?");
            return true;
        }

        return tracker.UnlockDemo();
    }

    public static bool TrackFirstEndOfDemoData(RoadSaveData save)
    {
        // Track the last village name
        var currentVillageName = save.GameplayBlackboard.VillageName;

        // The village name is read before this check, but nothing reaches the tracker or the
        // statistics when this returns false.
        if (Game.Data.Tracker is not RoadSaveDataTracker tracker)
        {
            GameLogger.Error("Unable to find save tracker to record data?");
            return false;
        }

        // DemoBlackboard is created on first use, as in the other demo methods, so a fresh tracker
        // does not fail on the writes below.
        tracker.DemoBlackboard ??= new();

        tracker.DemoBlackboard.SetLastTrackedVillageName(currentVillageName);

        // Track what characters were talked to
        tracker.DemoBlackboard.SawHelena = save.HasTalkedToNpc(NpcId.Helena);
        tracker.DemoBlackboard.SawHenchman = save.HasTalkedToNpc(NpcId.Henchman);
        tracker.DemoBlackboard.AcceptedMoneyFromHenchman = save.GameplayBlackboard.AcceptedTenDollarsFromHenchman;

        // send some stats
        if (save.GameplayBlackboard.GaveCornToHelenaAtWork)
        {
            StatisticsServices.RecordStat(StatisticsServices.StatsSupported.GiftedCornToHelena);
        }

        if (save.GameplayBlackboard.HasPlanted)
        {
            StatisticsServices.RecordStat(StatisticsServices.StatsSupported.PlantedACrop);
        }

        // FinishedFirstPart is recorded on every successful call, while the gift and planting
        // stats depend on their blackboard flags.
        StatisticsServices.RecordStat(StatisticsServices.StatsSupported.FinishedFirstPart);

        return true;
    }

    public static bool TrackSecondEndOfDemoData(RoadSaveData save)
    {
        // send some stats
        if (save.GameplayBlackboard.TotalFishCaught > 0)
        {
            StatisticsServices.RecordStat(StatisticsServices.StatsSupported.FishedInSimulation);
        }

        StatisticsServices.RecordStat(StatisticsServices.StatsSupported.FinishedSecondPart);

        // track in the cloud
        if (Game.Data.Tracker is not RoadSaveDataTracker tracker)
        {
            GameLogger.Error("Unable to find save tracker to record data?");
            return false;
        }

        tracker.DemoBlackboard ??= new();

        // Track death information
        var timesDied = save.GameplayBlackboard.TotalTimesDiedInsideSimulation;
        // Only a new maximum is stored and reported; with a stored maximum of 3, a run with 5
        // deaths stores and records 5, while a run with 2 changes nothing.
        if (timesDied > tracker.DemoBlackboard.MaxTimesDiedOnSimulation)
        {
            tracker.DemoBlackboard.MaxTimesDiedOnSimulation = timesDied;
            StatisticsServices.RecordStat(StatisticsServices.StatsSupported.TotalOfDeaths, timesDied);
        }

        return true;
    }

    public static void TrackBarducWin(BarducGameManager.BarducAiDificulty difficulty)
    {
        TrackAndSaveBarducWinDemoData(difficulty);
    }

    /// <summary>
    /// Raises the win counter that matches the difficulty and then quick saves; a difficulty
    /// outside the four cases changes no counter but still saves. Without a RoadSaveDataTracker it
    /// returns false before saving.
    /// </summary>
    private static bool TrackAndSaveBarducWinDemoData(BarducGameManager.BarducAiDificulty difficulty)
    {
        // track in the cloud
        if (Game.Data.Tracker is not RoadSaveDataTracker tracker)
        {
            return false;
        }

        tracker.DemoBlackboard ??= new();

        switch (difficulty)
        {
            case BarducGameManager.BarducAiDificulty.Easy:
                tracker.DemoBlackboard.Barduc_WonLearner++;
                break;

            case BarducGameManager.BarducAiDificulty.Medium:
                tracker.DemoBlackboard.Barduc_WonAdvanced++;
                break;

            case BarducGameManager.BarducAiDificulty.Hard:
                tracker.DemoBlackboard.Barduc_WonMaster++;
                break;

            case BarducGameManager.BarducAiDificulty.Grandmaster:
                tracker.DemoBlackboard.Barduc_WonThaumerian++;
                break;
        }

        QuickSave();

        return true;
    }

    public static bool IsBarducLocked(BarducGameManager.BarducAiDificulty difficulty)
    {
        return IsBarducLockedForDemo(difficulty);
    }

    /// <summary>
    /// Easy is always open. Each higher level opens after at least one win at the level below:
    /// Medium needs Barduc_WonLearner above 0, Hard needs Barduc_WonAdvanced above 0 and
    /// Grandmaster needs Barduc_WonMaster above 0.
    /// </summary>
    private static bool IsBarducLockedForDemo(BarducGameManager.BarducAiDificulty difficulty)
    {
        if (difficulty == BarducGameManager.BarducAiDificulty.Easy)
        {
            return false;
        }

        // track in the cloud
        if (Game.Data.Tracker is not RoadSaveDataTracker tracker || tracker.DemoBlackboard is null)
        {
            return true;
        }

        switch (difficulty)
        {
            case BarducGameManager.BarducAiDificulty.Medium:
                if (tracker.DemoBlackboard.Barduc_WonLearner > 0)
                {
                    return false;
                }
                break;
            
            case BarducGameManager.BarducAiDificulty.Hard:
                if (tracker.DemoBlackboard.Barduc_WonAdvanced > 0)
                {
                    return false;
                }
                break;
            
            case BarducGameManager.BarducAiDificulty.Grandmaster:
                if (tracker.DemoBlackboard.Barduc_WonMaster > 0)
                {
                    return false;
                }
                break;
        }

        // Reached when the needed counter is still 0 or the difficulty has no case above, so such
        // a difficulty stays locked.
        return true;
    }

    public static void SaveAndApplyDeathStatus(World world)
    {
        // Track the amount of times we died
        SaveServices.AddGameplayValue("TotalOfDeaths", 1);
        
        // The death count is added through the tracker before the save is fetched; both calls use
        // the same active save, creating it first if needed.
        var save = GetOrCreateSave();

        // HasDied is written only on the first death; after that the flag is already true.
        if (!save.GameplayBlackboard.HasDied)
        {
            SaveServices.SetGameplayValue("HasDied", true);
        }

        // Death clears all poison and sets DiedYesterday.
        save.Poison = 0;
        SetGameplayValue("DiedYesterday", true);

        // FoundSword is forced to true on death if it was still false.
        if (!save.QuestBlackboard.FoundSword)
        {
            SetQuestValue("FoundSword", true);
        }

        // Make sure we're respawning at the correct location
        TrackNextWorldAndSave(LibraryServices.GetCurrentRespawnWorld(), false);

        // The respawn world above is tracked with shouldSave false, so no quick save happens
        // during death handling. Each death appends the current day to Deaths.
        save.Deaths.Add(save.Time.Day);
        // Stamina returns at half the modified maximum without an alert; a maximum of 100 gives
        // 50.
        save.SetStamina(world, save.MaxStaminaWithModifiers / 2, StaminaAlertStyle.NoAlert);
        // Tracked entrances are cleared so the next world load does not use an entrance recorded
        // before the death.
        save.ClearEntrances();

        // Health is restored to the full modified maximum.
        save.SetPlayerHealth(world, save.MaxHealthWithModifier);

        ApplyDeathLosses();
    }

    private static void ApplyDeathLosses()
    {
        // The only loss applied here is setting LostOneLevel to false.
        SetGameplayValue("LostOneLevel", false);
    }

    /// <summary>
    /// Add-kind writes add to the stored int, so adding 1 to a field holding 4 leaves 5;
    /// SetGameplayValue with an int replaces the value.
    /// </summary>
    internal static void AddGameplayValue(string fieldName, int value)
    {
        var save = GetOrCreateSave();
        save.BlackboardTracker.SetInt("Gameplay", fieldName, BlackboardActionKind.Add, value);
    }

    internal static void AddStateValue(string fieldName, int value)
    {
        var save = GetOrCreateSave();
        save.BlackboardTracker.SetInt("State", fieldName, BlackboardActionKind.Add, value);
    }

    /// <summary>
    /// Self values are kept per character, keyed by the guid in the NPC profile's status; an NpcId
    /// with no profile gives 0 before any save is read or created.
    /// </summary>
    public static int GetSelfInt(NpcId id, string fieldName)
    {
        var npcProfile = LibraryServices.TryGetNpcProfile(id);
        if (npcProfile is null)
        {
            return 0;
        }

        var status = npcProfile.Status;
        var save = GetOrCreateSave();
        return save.BlackboardTracker.GetInt("Self", fieldName, status.Character);
    }

    /// <summary>
    /// Returns false only when the NpcId has no profile; otherwise it forwards to the guid
    /// overload, which always returns true.
    /// </summary>
    public static bool AddSelfValue(NpcId id, string fieldName, int value)
    {
        var npcProfile = LibraryServices.TryGetNpcProfile(id);
        if (npcProfile is null)
        {
            return false;
        }
        var status = npcProfile.Status;

        return AddSelfValue(status.Character, fieldName, value);
    }

    public static bool AddSelfValue(Guid character, string fieldName, int value)
    {
        var save = GetOrCreateSave();
        save.BlackboardTracker.SetInt("Self", fieldName, BlackboardActionKind.Add, value, character);
        return true;
    }

    /// <summary>
    /// Same profile lookup as GetSelfInt; with no profile it returns false and writes nothing.
    /// </summary>
    public static bool SetSelfValue<T>(NpcId id, string fieldName, T value)
    {
        var npcProfile = LibraryServices.TryGetNpcProfile(id);
        if (npcProfile is null)
        {
            return false;
        }
        var status = npcProfile.Status;
        var save = GetOrCreateSave();
        save.BlackboardTracker.SetValue("Self", fieldName, value, status.Character);
        return true;
    }

    /// <summary>
    /// The character guid comes from the dialog situation, not from an NPC profile.
    /// </summary>
    public static T GetSelfValue<T>(SituationComponent situation, string fieldName)
    {
        var save = GetOrCreateSave();
        return save.BlackboardTracker.GetValue<T>("Self", fieldName, situation.Character);
    }

    public static void SetSelfValue<T>(Guid character, string fieldName, T value)
    {
        var save = GetOrCreateSave();
        save.BlackboardTracker.SetValue("Self", fieldName, value, character);
    }

    /// <summary>
    /// Bool and int gameplay writes use the Set kind, which replaces the stored value; the string
    /// overload passes no action kind.
    /// </summary>
    public static void SetGameplayValue(string fieldName, bool value)
    {
        var save = GetOrCreateSave();
        save.BlackboardTracker.SetBool("Gameplay", fieldName, BlackboardActionKind.Set, value);
    }

    public static void SetSelfValue(Guid speaker, string fieldName, bool value)
    {
        var save = GetOrCreateSave();
        save.BlackboardTracker.SetBool("Self", fieldName, BlackboardActionKind.Set, value, speaker);
    }

    public static void SetGameplayValue(string fieldName, int value)
    {
        var save = GetOrCreateSave();
        save.BlackboardTracker.SetInt("Gameplay", fieldName, BlackboardActionKind.Set, value);
    }

    public static void SetGameplayValue(string fieldName, string value)
    {
        var save = GetOrCreateSave();
        save.BlackboardTracker.SetString("Gameplay", fieldName, value);
    }

    public static void SetGameplayValue<T>(string fieldName, T value)
    {
        var save = GetOrCreateSave();
        save.BlackboardTracker.SetValue("Gameplay", fieldName, value);
    }

    /// <summary>
    /// With no active save, the value goes straight to SoundParameterTrackerSystem.OnModified and
    /// nothing is stored; with a save, it is stored on the Sound blackboard.
    /// </summary>
    public static void SetSoundValue<T>(string fieldName, T value)
    {
        var save = TryGetSave();
        if (save == null)
        {
            SoundParameterTrackerSystem.OnModified(fieldName, value);
            return;
        }
        
        save.BlackboardTracker.SetValue("Sound", fieldName, value);
    }

    /// <summary>
    /// Quest reads create a save if none is active, unlike the gameplay readers below.
    /// </summary>
    public static T GetQuestValue<T>(string fieldName)
    {
        var save = GetOrCreateSave();
        return save.BlackboardTracker.GetValue<T>("Quest", fieldName);
    }

    public static void SetQuestValue<T>(string fieldName, T value)
    {
        var save = GetOrCreateSave();
        save.BlackboardTracker.SetValue("Quest", fieldName, value);
    }

    public static void SetStateValue<T>(string fieldName, T value)
    {
        var save = GetOrCreateSave();
        save.BlackboardTracker.SetValue("State", fieldName, value);
    }

    /// <summary>
    /// These readers use TryGetSave, so with no active save they return false, 0 or default and
    /// never create one.
    /// </summary>
    internal static bool GetGameplayBoolean(string fieldName)
    {
        var save = TryGetSave();
        if (save is null)
        {
            return false;
        }

        return save.BlackboardTracker.GetBool("Gameplay", fieldName);
    }

    internal static int GetGameplayInt(string fieldName)
    {
        var save = TryGetSave();
        if (save is null)
        {
            return 0;
        }

        return save.BlackboardTracker.GetInt("Gameplay", fieldName);
    }

    /// <summary>
    /// A Fact carries both the blackboard name and the field name; with no save this returns
    /// default(T), which is null for reference types.
    /// </summary>
    internal static T? GetValue<T>(Fact fact)
    {
        var save = TryGetSave();
        if (save is null)
        {
            return default;
        }

        return save.BlackboardTracker.GetValue<T>(fact.Blackboard, fact.Name);
    }

    /// <summary>
    /// With no active save the write is dropped without any log.
    /// </summary>
    internal static void TrySetValue<T>(Fact fact, T value)
    {
        var save = TryGetSave();
        if (save is null)
        {
            return;
        }

        save.BlackboardTracker.SetValue<T>(fact.Blackboard, fact.Name, value);
    }

    public static void ForceQuestValueResetOnDay<T>(string fieldName)
    {
        var save = GetOrCreateSave();

        // Only a RoadBlackboardTracker supports day resets; with any other tracker the call does
        // nothing.
        if (save.BlackboardTracker is not RoadBlackboardTracker roadTracker)
        {
            return;
        }

        roadTracker.ForceResetOnDay<T>("Quest", blackboardGuid: null, fieldName);
    }

    internal static void PersistWorld(World world)
    {
        // The cast needs a MonoWorld; any other World type throws InvalidCastException.
        Game.Data.SaveWorld((MonoWorld)world);
    }

    internal static bool IsWorldPersisted(World world)
    {
        var save = TryGetSave();
        if (save == null)
        {
            return false;
        }
        // A world counts as persisted when the save holds an entry under its asset guid.
        return save.SavedWorlds.ContainsKey(((MonoWorld)world).WorldAssetGuid);
    }

    public static void TrackNextWorldAndSave(Guid nextWorld, bool shouldSave = true)
    {
        // Does nothing when no save is active; otherwise it marks nextWorld as current and, unless
        // shouldSave is false, quick saves without persisting any world.
        var save = TryGetSave();
        if (save != null)
        {
            save.TrackCurrentWorld(nextWorld);

            if (shouldSave)
            {
                SaveServices.QuickSave();
            }
        }
    }

    public static void EnableFastTravel(World world)
    {
        EnableFastTravel(world.Guid());
    }

    public static void EnableFastTravel(Guid guid)
    {
        // Creates the save if needed before adding the world to the fast travel list.
        var save = GetOrCreateSave();
        save.FastTravelWorlds.Add(guid);
    }

    /// <summary>
    /// Provides the experience ratio round 0-1.
    /// </summary>
    public static float GetExperienceRatio(Guid attribute, int modifierExperience = 0)
    {
        // Returns 0 with no active save; otherwise the save works out the ratio, and
        // modifierExperience is passed through to it unchanged.
        var save = TryGetSave();
        if (save is null)
        {
            return 0;
        }

        return save.GetExperienceRatioForLevelUp(attribute, modifierExperience);
    }

    /// <summary>
    /// Grants info's amount of experience in its trace to target. Returns false, granting nothing,
    /// when info has no trace or no amount; newLevel tells whether a new level was reached.
    /// </summary>
    public static bool IncreaseExperience(this Entity target, World world, ExperienceInfo info, out bool newLevel)
    {
        newLevel = false;
        if (info.Trace == Guid.Empty || info.Amount == 0)
        {
            return false;
        }

        newLevel = GainExperience(world, target, info.Trace, info.Amount);
        return true;
    }

    public static bool GainExperience(World world, Entity? target, Guid attribute, int experience)
    {
        // An empty attribute guid is rejected with a warning, and no experience is applied.
        if (attribute == Guid.Empty)
        {
            GameLogger.Warning($"Attempted to gain experience on an empty trace!");
            return false;
        }

        var save = GetOrCreateSave();
        // The save applies the experience without sending its own notification; the UI message
        // below carries it instead.
        bool newLevel = save.GainExperienceWithoutNotification(world, target, attribute, experience);

        // The UI shows the experience after the save's multiplier, so the number shown can differ
        // from the raw amount; if the multiplier turns 10 into 15, the message carries 15. A null
        // target gets no message.
        int effectiveExperience = save.GetExperienceAfterMultiplier(experience);

        // experience is absolute here because of the potential new level, without it, it's limited to be showed on screen.
        target?.SendLevelExperienceUiMessage(attribute, effectiveExperience, newLevel);

        return newLevel;
    }

    public static Entity CreateSaveGame(World world)
    {
        // The returned entity runs SaveStateMachine and carries DoNotPersistEntityOnSaveComponent;
        // the caller receives it to track the save.
        var e = world.AddEntity([
            new StateMachineComponent<SaveStateMachine>(),
            new DoNotPersistEntityOnSaveComponent(),
        ]);

        return e;
    }

    /// <summary>
    /// Entrance ids of the city and train worlds.
    /// </summary>
    public const string CITY_WORLD = "City";
    public const string TRAIN_WORLD = "Train";

    /// <summary>
    /// Shows the save icon; it fades out once it gets an InteractMessage.
    /// </summary>
    public static Entity DisplaySave(World world)
    {
        // The icon is built from the SaveDisplay asset in the road library and returned so the
        // caller can later send it the InteractMessage.
        return LibraryServices.GetRoadLibrary().SaveDisplay.Asset.CreateAndFetch(world);
    }

    public static bool DidSkipPretendCycle(RoadSaveData save) => save.GameplayBlackboard.SkippedLastCycleBeforeDone;

    /// <summary>
    /// Scenario pushes and pops are skipped when no save is active, and a skipped pop reports
    /// false.
    /// </summary>
    public static void PushScenario(GameScenario scenario)
    {
        TryGetSave()?.PushScenario(scenario);
    }

    public static bool PopScenario(GameScenario scenario)
    {
        return TryGetSave()?.PopScenario(scenario) ?? false;
    }

    public static void PushScenario(GameUiState state)
    {
        TryGetSave()?.PushScenario(state);
    }

    public static bool PopScenario(GameUiState state)
    {
        return TryGetSave()?.PopScenario(state) ?? false;
    }

    /// <summary>
    /// With nexttick true, Equip and UseItem are first reset to not completed while they have been
    /// prompted fewer than two times. Each completion raises the count, so after the first
    /// completion (count 1) a request shows the tutorial again, and after the second (count 2) it
    /// stays completed.
    /// </summary>
    public static void RequestTutorial(Tutorial tutorial, bool nexttick = true)
    {
        var roadBlackboard = GetOrCreateSave();

        // Handle resetting the tutorials only once
        if (nexttick)
        {
            if (tutorial == Tutorial.Equip)
            {
                if (roadBlackboard.TutorialBlackboard.TimesPromptedEquipTutorial < 2)
                {
                    ResetTutorial(Tutorial.Equip);
                }
            }
            else if (tutorial == Tutorial.UseItem)
            {
                if (roadBlackboard.TutorialBlackboard.TimesPromptedUseItemTutorial < 2)
                {
                    ResetTutorial(Tutorial.UseItem);
                }
            }
        }

        // Nothing changes when the request flag already equals nexttick, so a repeated request or
        // a repeated cancel does nothing.
        if (roadBlackboard.TutorialBlackboard.IsRequested(tutorial) == nexttick)
        {
            return;
        }

        // Do not show if it was already completed.
        if (nexttick && roadBlackboard.TutorialBlackboard.IsCompleted(tutorial))
        {
            return;
        }

        // Maps the enum to its Tutorial blackboard field; an unmapped value logs a warning and
        // writes nothing.
        var fieldName = tutorial switch
        {
            Tutorial.Sword => "Sword",
            Tutorial.Interact => "Interact",
            Tutorial.Shovel => "Shovel",
            Tutorial.UseItem => "UseItem",
            Tutorial.Dash => "Dash",
            Tutorial.Equip => "Equip",
            Tutorial.Plant => "Plant",
            Tutorial.ShopInfo => "ShopInfo",
            Tutorial.ShopReturn => "ShopReturn",
            Tutorial.Fish => "Fish",
            Tutorial.EquipBackpack => "EquipBackpack",
            Tutorial.MoveBike => "MoveBike",
            _ => null
        };

        if (fieldName == null)
        {
            GameLogger.Warning($"Unsupported tutorial: {tutorial}");
            return;
        }

        // Writes nexttick itself, so passing false clears a pending request.
        GetOrCreateSave().BlackboardTracker.SetValue("Tutorial", fieldName, nexttick);
    }

    public static void ResetTutorial(Tutorial tutorial)
    {
        // A reset is a completion with false, which clears the Completed field and leaves the
        // prompt counts unchanged.
        CompleteTutorial(tutorial, false);
    }

    public static void CompleteTutorial(Tutorial tutorial, bool value = true)
    {
        var roadBlackboard = GetOrCreateSave();
        // Returns early when the completed state already equals value, so repeated completions do
        // not raise the prompt counts.
        if (roadBlackboard.TutorialBlackboard.IsCompleted(tutorial) == value)
        {
            return;
        }

        if (value)
        {
            // Only completing, not resetting, raises the Equip or UseItem prompt count, which
            // stops at 2; RequestTutorial reads this count.
            if (tutorial == Tutorial.Equip)
            {
                if (roadBlackboard.TutorialBlackboard.TimesPromptedEquipTutorial < 2)
                {
                    roadBlackboard.TutorialBlackboard.TimesPromptedEquipTutorial++;
                }
            }
            else if (tutorial == Tutorial.UseItem)
            {
                if (roadBlackboard.TutorialBlackboard.TimesPromptedUseItemTutorial < 2)
                {
                    roadBlackboard.TutorialBlackboard.TimesPromptedUseItemTutorial++;
                }
            }
        }
        
        // Each Completed field name is the request field name with a Completed suffix.
        var fieldName = tutorial switch
        {
            Tutorial.Sword => "SwordCompleted",
            Tutorial.Interact => "InteractCompleted",
            Tutorial.Shovel => "ShovelCompleted",
            Tutorial.UseItem => "UseItemCompleted",
            Tutorial.Dash => "DashCompleted",
            Tutorial.Equip => "EquipCompleted",
            Tutorial.Plant => "PlantCompleted",
            Tutorial.ShopInfo => "ShopInfoCompleted",
            Tutorial.ShopReturn => "ShopReturnCompleted",
            Tutorial.Fish => "FishCompleted",
            Tutorial.EquipBackpack => "EquipBackpackCompleted",
            Tutorial.MoveBike => "MoveBikeCompleted",
            _ => null
        };

        if (fieldName == null)
        {
            GameLogger.Warning($"Unsupported tutorial: {tutorial}");
            return;
        }

        GetOrCreateSave().BlackboardTracker.SetValue("Tutorial", fieldName, value);
    }

	public static void RecordJourney(JourneyKind kind)
	{
		// The overloads without a save return silently when no save is active; the overloads that
		// take a save log the entry and then record it.
		var roadSave = TryGetSave();
		if (roadSave is null)
		{
			return;
		}

		RecordJourney(roadSave, kind);
	}

	public static void RecordJourney(JourneyKind kind, string description)
	{
		var roadSave = TryGetSave();
		if (roadSave is null)
		{
			return;
		}

		RecordJourney(roadSave, kind, description);
	}

	public static void RecordJourney(RoadSaveData save, JourneyKind kind)
	{
		GameLogger.Log($"Journey log: {kind}");
		save.RecordJourney(kind);
	}

	public static void RecordJourney(RoadSaveData save, JourneyKind kind, string description)
	{
		GameLogger.Log($"Journey log: {kind}, {description}");
		save.RecordJourney(kind, description);
	}

	public static void DisplayHeal(World world, Entity entity, int amount)
    {
		// Zero or negative amounts draw nothing.
		if (amount <= 0)
		{
			return;
		}

		// The popup is placed 10 units above the entity's global position and reads +amount.
		Vector2 position = entity.GetGlobalPosition() + new Vector2(0, -10);

		RoadEffectServices.DrawText(world, position, $"+{amount}", new()
		{
			Color = Palette.Colors[7]
		});
	}

    public static void HealPlayer(World world, RoadSaveData save, Entity player, int amount, HealKind kind)
    {
        // Instant heals apply at once and every other kind heals over time; either way the popup
        // shows the requested amount.
        if (kind == HealKind.Instant)
        {
            save.HealPlayerInstantly(world, amount);
        }
        else
        {
            save.HealPlayerSlowly(world, amount);
        }

        DisplayHeal(world, player, amount);
    }

    public static void RecoverStamina(World world, RoadSaveData save, Entity player, float amount, StaminaAlertStyle alert, RecoverEffectFlags flags)
    {
        // Stamina is set to the current value plus amount, so a negative amount lowers it and
        // draws no popup.
        save.SetStamina(world, save.Stamina + amount, alert);

        if (flags.HasFlag(RecoverEffectFlags.PlaySounds))
        {
            LibraryServices.GetUiSoundDatabase().HudSounds.StaminaRaised.Play();
        }

        if (amount > 0)
        { 
            Vector2 position = player.GetPosition().ToVector2() + new Vector2(0, -10);

            // The 0.# format shows at most one decimal, so 1.26 appears as +1.3 and 3.0 as +3.
            RoadEffectServices.DrawText(world, position, $"+{amount:0.#}", new()
            {
				Color = Palette.Colors[9]
			});
        }
    }

    public static void PassiveDamage(World world, RoadSaveData save, Entity player, int amount)
    {
        // Applies non-lethal damage, then a short zoom pulse between 1.0 and 1.02 with pingPong
        // set, then a -amount popup 20 units above the player that moves downward.
        save.NonLethalDamagePlayer(world, amount);
        RoadEffectServices.StartZoom(world, 1.0f, 1.02f, 0.1f, pingPong: true);

        Vector2 position = player.GetPosition().ToVector2() + new Vector2(0, -20);

        RoadEffectServices.DrawText(world, position, $"-{amount}", new()
        {
            Color = Palette.Colors[9],
			Direction = Vector2Helper.Down,
		});
    }
    /// <summary>
    /// Loads all emails that should be received on story nodes.
    /// </summary>
    public static bool FetchLatestEmails(World world)
    {
        bool wasRead = false;
        var save = GetOrCreateSave();
        // An email with a When schedule is skipped unless StoryServices accepts that schedule for
        // this world; an email without one is always passed to ReceiveEmail.
        foreach (var schedule in LibraryServices.GetRoadLibrary().EmailInbox.Asset.Emails)
        {

            if (schedule.When is { } when)
            {
                if (!StoryServices.IsValidSchedule(world, when))
                {
                    continue;
                }
            }

            // Results are combined with OR, so the method returns true if any ReceiveEmail call
            // returned true, and later emails are still processed after a true.
            wasRead |= save.ReceiveEmail(schedule.Email.Guid);
        }
        return wasRead;
    }

    public static bool DoesWeekDayMatch(RoadSaveData save, DaysOfWeek targetDays)
    {
        var requestedNotification = (int)targetDays;

        // DaysOfWeek is used as a bit mask where bit n-1 stands for day n; on day 3 the flag is 1
        // << 2 = 4, so a mask of 5 (bits 0 and 2) matches and a mask of 2 does not.
        var flag = 1 << (save.DayOfWeek - 1);
        if ((requestedNotification & flag) != 0)
        {
            return true;
        }
        return false;
    }
}
