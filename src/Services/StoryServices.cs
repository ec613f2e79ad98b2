/*
 * Story-state helpers over the save: advancing, regressing and starting NPC quests; testing
 * routine schedules against the save's day and time slot; setting sound-blackboard combat values;
 * and playing conditional cutscenes. Quest changes write the save first, then message the routine
 * manager if one exists. CheckAndPlay filters an event by world through PlaysIn, requires all its
 * conditions to hold, attaches the state machine through PlayOn, then runs the optional action
 * with the player. PreprocessCutscenes applies this to each conditional cutscene of a world's
 * events.
 */
using Bang;
using Bang.Entities;
using Microsoft.Xna.Framework.Graphics;
using Murder;
using Murder.Assets;
using Murder.Components;
using Murder.Core;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Components.Interactions;
using Road.Core;
using Road.Core.Sounds;
using Murder.Core.Sounds;
using System.Collections.Immutable;
using Murder.Serialization;
using System;
using Murder.Core.Dialogs;
using Bang.StateMachines;
using Bang.Interactions;

namespace Road.Services;
internal static class StoryServices
{
    /// <summary>
    /// Completes and advances the NPC's quest in the save, then tells the routine manager, if
    /// present, that rules changed.
    /// </summary>
    public static void AdvanceQuestForNpc(NpcId id, World world)
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        save.CompleteAndAdvanceNpcQuest(world, id);

        var routineManager = world.TryGetUniqueEntityRoutineManager();
        routineManager?.SendOnRuleChangedMessage();
    }

    public static void RegressQuestForNpc(World world, NpcId id)
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        save.RegressNpcQuest(id);

        // The story progression is updated on the routine manager system
        var routineManager = world.TryGetUniqueEntityRoutineManager();
        routineManager?.SendOnRuleChangedMessage();
    }
    
    /// <summary>
    /// Only updates the save; unlike advancing or regressing, no rule-changed message is sent.
    /// </summary>
    public static void StartNpcQuest(NpcId id)
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        save.StartNpcQuest(id);
    }

    /// <summary>
    /// True as soon as any entry matches the save's current day and slot; an empty array gives
    /// false.
    /// </summary>
    public static bool IsValidSchedule(ImmutableArray<RoutineWhen> allTimes)
    {
        RoadSaveData saveData = SaveServices.GetOrCreateSave();

        foreach (RoutineWhen whenTime in allTimes)
        {
            if (IsValidSchedule(saveData, whenTime))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Both the current day and the current time slot must be among the entry's flags. An entry
    /// allowing several days but one slot fails at any other slot, even on those days.
    /// </summary>
    public static bool IsValidSchedule(RoadSaveData save, RoutineWhen when)
    {
        DaysOfWeek timeOfDay = save.DayOfWeekEnum;

        if (!when.DayOfWeek.HasFlag(timeOfDay))
        {
            return false;
        }

        TimeSlotFlags timeSlotOfDay = save.Time.Slot.ToSlotFlag();
        if (!when.Slot.HasFlag(timeSlotOfDay))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// A missing When or missing Conditions skips that check, so a schedule with neither is always
    /// valid.
    /// </summary>
    public static bool IsValidSchedule(World world, AdvancedSchedule schedule)
    {
        if (schedule.When is RoutineWhen when)
        {
            var save = SaveServices.GetOrCreateSave();
            if (!IsValidSchedule(save, when))
            {
                return false;
            }
        }

        if (schedule.Conditions is ImmutableArray<ICondition> conditions)
        {
            if (!world.IsSatisfied(conditions))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Each sound value is written only when it changes. Scary and Boss raise the stress level;
    /// Common leaves it as it is.
    /// </summary>
    public static void StartedCombatForPlayer(
        ThreatKind kind = ThreatKind.Common)
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        
        if(!save.SoundBlackboard.IsPlayerInCombat)
            SaveServices.SetSoundValue(nameof(SoundBlackboard.IsPlayerInCombat), true);
        
        if (kind == ThreatKind.Scary && save.SoundBlackboard.FionaStressLevel != FionaStressLevel.Scary)
            SaveServices.SetSoundValue(nameof(SoundBlackboard.FionaStressLevel), FionaStressLevel.Scary);

        if (kind == ThreatKind.Boss && save.SoundBlackboard.FionaStressLevel != FionaStressLevel.Boss)
            SaveServices.SetSoundValue(nameof(SoundBlackboard.FionaStressLevel), FionaStressLevel.Boss);
    }

    public static void EngageInCombat(
        ThreatKind kind = ThreatKind.Common)
    {
        // Marks combat first, then sets the attacking flag, so both flags end up set.
        StartedCombatForPlayer(kind);
        RoadSaveData save = SaveServices.GetOrCreateSave();

        if (!save.SoundBlackboard.IsPlayerInCombatAndAttacking)
            SaveServices.SetSoundValue(nameof(SoundBlackboard.IsPlayerInCombatAndAttacking), true);
    }

    /// <summary>
    /// Clears both combat flags unconditionally. Stress resets to None only from Scary or Boss;
    /// other levels are kept.
    /// </summary>
    public static void QuitCombat()
    {
        SaveServices.SetSoundValue(nameof(SoundBlackboard.IsPlayerInCombat), false);
        SaveServices.SetSoundValue(nameof(SoundBlackboard.IsPlayerInCombatAndAttacking), false);
        RoadSaveData save = SaveServices.GetOrCreateSave();

        if (save.SoundBlackboard.FionaStressLevel == FionaStressLevel.Scary ||
            save.SoundBlackboard.FionaStressLevel == FionaStressLevel.Boss)
            SaveServices.SetSoundValue(nameof(SoundBlackboard.FionaStressLevel), FionaStressLevel.None);
    }

    /// <summary>
    /// Creates the component when missing, and writes back a copy with the cutscene added to
    /// Played.
    /// </summary>
    public static void MarkAsPlayed(Entity target, string cutscene)
    {
        PreviouslyPlayedCutscenesComponent component = target.TryGetPreviouslyPlayedCutscenes() ?? new PreviouslyPlayedCutscenesComponent();
        component = component with { Played = component.Played.Add(cutscene) };
        target.SetPreviouslyPlayedCutscenes(component);
    }

    /// <summary>
    /// The area is dirty when any entity in its collision cache still exists and has the Dirty
    /// component. Without a cache, it counts as clean.
    /// </summary>
    public static bool IsAreaDirty(World world, Entity area)
    {
        if (area.TryGetCollisionCache() is not CollisionCacheComponent cache)
        {
            return false;
        }

        foreach (var collidingWith in cache.CollidingWith)
        {
            if (world.TryGetEntity(collidingWith) is Entity e && e.HasDirty())
            {
                return true;
            }
        }

        return false;
    }

    public static void OnTimeAdvanceCheckForMothTracker(World world)
    {
        Entity? player = world.TryGetUniqueEntityPlayer();
        RoadLibraryAsset library = LibraryServices.GetRoadLibrary();
        RoadSaveData save = SaveServices.GetOrCreateSave();
        DayTime time = save.Time;
    }

    public static bool IsMothToday()
    {
        return false;
    }

    /// <summary>
    /// A line of dialogue is on screen.
    /// </summary>
    public static bool IsSpeaking(World world) => world.TryGetUniqueLine() is not null;

    /// <summary>
    /// When every condition holds, starts the cutscene and runs the action. Returns whether it did.
    /// An event whose entity names a world plays only in that world, its cutscene on that entity.
    /// </summary>
    public static bool CheckAndPlay(World world, PlayOnlyWhen when)
    {
        // Rejects events whose entity names a world other than this world's guid.
        if (!PlaysIn(when.Entity, Murder.Services.WorldServices.Guid(world)))
        {
            return false;
        }

        // Stops at the first failing condition, so later conditions are not evaluated; an empty
        // list passes.
        foreach (ICondition condition in when.Conditions)
        {
            if (!condition.IsSatisfiedBy(world))
            {
                return false;
            }
        }

        // Stays null when the event has no cutscene, and the action then receives null.
        Entity? cutscene = null;
        if (when.Cutscene is IStateMachineComponent machine)
        {
            cutscene = PlayOn(world, when.Entity, machine);
        }
        // Without a player the action is skipped, but the call still returns true.
        if (when.Action is IInteractiveComponent action && world.TryGetUniqueEntityPlayer() is Entity player)
        {
            action.Interact(world, player, cutscene);
        }

        return true;
    }

    /// <summary>Whether what <paramref name="entity"/> names plays in the world asset <paramref name="world"/>: it names
    /// that world, or none.</summary>
    public static bool PlaysIn(WorldAssetEntityInfo entity, Guid world) => entity.World == Guid.Empty || entity.World == world;

    /// <summary>Puts <paramref name="machine"/> on the world's entity made from <paramref name="entity"/>'s instance, else
    /// on a new entity, and returns that entity.</summary>
    public static Entity PlayOn(World world, WorldAssetEntityInfo entity, IStateMachineComponent machine)
    {
        // An empty guid skips the lookup. Passing the machine's runtime type lets
        // AddOrReplaceComponent replace a machine of that type already on the entity.
        if (entity.Entity != Guid.Empty && SaveServices.GuidToEntity(world, entity.Entity) is Entity e)
        {
            e.AddOrReplaceComponent(machine, machine.GetType());
            return e;
        }

        // Creates a new entity holding only the machine when no entity is named or none is found.
        return world.AddEntity(machine);
    }

    /// <summary>
    /// Plays the conditional cutscenes of the world events as the world loads.
    /// </summary>
    public static void PreprocessCutscenes(World world, RoadWorldEventsAsset events)
    {
        // Results are ignored, and events are checked in their array order.
        foreach (PlayOnlyWhen when in events.ConditionalCutscenes)
        {
            CheckAndPlay(world, when);
        }
    }
}
