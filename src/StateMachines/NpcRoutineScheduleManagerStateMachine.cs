using System.Collections.Immutable;
using Bang;
using Bang.Components;
using Bang.Entities;
using Murder;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Diagnostics;
using Murder.Serialization;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Messages;
using Road.Services;
using Bang.StateMachines;
using Murder.Assets;
using Murder.Components;
using Murder.Core;
using Murder.Messages;
using Murder.Utilities.Attributes;

namespace Road.StateMachines;

[Requires(typeof(RoutineManagerComponent))]
public partial class NpcRoutineScheduleManagerStateMachine : StateMachine
{

    /// <summary>
    /// Whether it's dirty and needs recalculation.
    /// </summary>
    [Serialize]
    private bool _calculatedSinceTimeSlotChange = false;

    /// <summary>
    /// Last time slot we calculated routines. Useful for serialization.
    /// </summary>
    [Serialize, HideInEditor]
    private DayTime _lastTimeSlotCalculated;

    /// <summary>
    /// Routine information is stored during map change.
    /// </summary>
    [Serialize]
    private readonly ComplexDictionary<NpcId, string> _npcToRoutines = new ();
    /// <summary>
    /// Tracker entity id per NPC, filled only while empty by InitializeNpcIdToTrackers and read
    /// back through TryGetTracker.
    /// </summary>
    [Serialize]
    private readonly Dictionary<NpcId, int> _npcIdToTrackerEntityId = new();

    /// <summary>
    /// Holds a snapshot of the routine map, but nothing in this class reads or writes it yet.
    /// </summary>
    private readonly ComplexDictionary<NpcId, string> _cachePreviousNpcToRoutines = new();

    /// <summary>
    /// NPCs whose routine counts as changed, so OnRuleOrQuestChange only skips trackers for NPCs
    /// listed here.
    /// </summary>
    private readonly HashSet<NpcId> _npcToModifiedRoutines = new();

    private readonly HashSet<string> _routines = new();

    /// <summary>
    /// Routines queued for the required-NPC check in CalculateEligibleRoutines; each one is dropped
    /// once it has been validated.
    /// </summary>
    private readonly HashSet<string> _routinesThatMustBeChecked = new();

    /// <summary>
    /// Determines how to carry on with the routines given the last event changed.
    /// </summary>
    private ForwardRoutineType _forwardToNextRoutineType;

    /// <summary>
    /// Whether it should persist its state when a game is saved while this is running.
    /// This should really be false in this case.
    /// </summary>
    protected override bool PersistStateOnSave => false;
    /// <summary>
    /// The machine starts in OnTimeSlotChange, so routines are calculated once on creation before
    /// any message arrives.
    /// </summary>
    public NpcRoutineScheduleManagerStateMachine()
    {
        State(OnTimeSlotChange);
    }

    /// <summary>
    /// Idle state that yields every frame, and all work here is started from OnMessage.
    /// </summary>
    public IEnumerator<Wait> WaitForNextChange()
    {
        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    /// <summary>
    /// Responsible for updating the npcs whenever the time slot has changed.
    /// </summary>
    public IEnumerator<Wait> OnTimeSlotChange()
    {
        using PerfTimeRecorder recorder = new("OnRuleOrQuestChanged", new () { PrintEvery = 10f });
        // If the save time is earlier than the last slot calculated, as after loading an older
        // save, the stored routines are stale.
        RoadSaveData save = SaveServices.GetOrCreateSave();

        if (save.Time < _lastTimeSlotCalculated)
        {
            // The time actually changed, reset.
            _npcToRoutines.Clear();
        }

        // Decide before the reset below, because that reset sets _forwardToNextRoutineType to Stop
        // for the next pass.
        bool shouldForwardToNext = _forwardToNextRoutineType != ForwardRoutineType.Stop;
        // Assess quest flags on rules changed
        QuestTreeRule[] rules = save.TestRuleAssessment();
        // Each rule is keyed by NpcId through ToDictionary, so two rules for the same NPC make
        // this throw.
        rules.Select(s => (s.NpcId, new RoutineQuestFlags {
            If = s.If,
            Enable = s.Enable,
            Disable = s.Disable
        }))
            .ToDictionary() 
            .ApplyQuestFlags();

        // Assess route schedules on rules and time changed
        string[] routines = save.TestRoutinesAssessment(forwardToNext: shouldForwardToNext);

        // Set before yielding so OnMessage accepts the next time-slot, rule or early-finish
        // messages.
        _calculatedSinceTimeSlotChange = true;
        _forwardToNextRoutineType = ForwardRoutineType.Stop;
        _lastTimeSlotCalculated = save.Time;

        // The save picks the best routine per NPC for the current map and time; npcIdPerId maps
        // each routine id to its NPC.
        Dictionary<NpcId, (RoutineSchedule, string)> bestRoutines = save.GetRoutinesAt(
            save.CurrentMapId,
            save.Time,
            out Dictionary<RoutineSchedule, string[]> schedules,
            out Dictionary<string, NpcId> npcIdPerId).ToDictionary();

        // Any NPC named in a routine but given no best routine gets the Missing marker, so it
        // keeps an entry with no real schedule.
        foreach (var routine in npcIdPerId)
        {
            // The player's routine is handled elsewhere and never receives the Missing marker.
            if (routine.Value == NpcId.Player)
            {
                continue;
            }

            if (!bestRoutines.ContainsKey(routine.Value))
            {
                bestRoutines[routine.Value] = new(RoutineSchedule.Empty, RoutineConstants.Missing);
            }
        }

        // With the best results, lets calculate the final array
        _npcToRoutines.Clear();
        // Only the routine id is kept per NPC; the schedule half of the tuple is dropped.
        _npcToRoutines.AddRange(bestRoutines.Select(s => new KeyValuePair<NpcId, string>(s.Key, s.Value.Item2)));

        // A tracker whose NPC has no entry, or only a default one, for this slot is destroyed.
        foreach (var entity in World.GetEntitiesWith(typeof(ActiveRoutineTrackerComponent)))
        {
            NpcId id = entity.GetActiveRoutineTracker().Id;
            if (id == NpcId.Player)
            {
                // Control goes elsewhere.
                continue;
            }

            // An entry filled with the Missing marker is not default, so that tracker is kept
            // alive.
            if (!bestRoutines.ContainsKey(id) || bestRoutines[id].Equals(default(RoutineSchedule)))
            {
                GameLogger.Verbose($"[Checking removal] {id} didn't have a routine this time slot... It could have been deleted.");
                entity.Destroy();
            }
            else if (bestRoutines[id].Item2 != RoutineConstants.Missing)
            {
                entity.SendForwardRoutineMessage(bestRoutines[id].Item2, shouldForwardToNext ? ForwardRoutineType.Next : ForwardRoutineType.Stop);
            }
        }

        // The method always ends back in the idle state.
        yield return GoTo(WaitForNextChange);
    }

    /// <summary>
    /// Runs on a rule change: it recalculates, then forces an immediate skip for every NPC whose
    /// routine was marked modified.
    /// </summary>
    public IEnumerator<Wait> OnRuleOrQuestChange()
    {
        RecalculateEligibleRoutines();
        // The idea is to check if the NPCs changed routine, and if yes
        // we should message the routine managers of said npcs so that they can
        // recheck the routine right away.
        ImmutableArray<Entity> trackers = World.GetEntitiesWith(typeof(ActiveRoutineTrackerComponent));
        foreach (var tracker in trackers)
        {
            // Could be done better by checking if the route changed, but whatever.
            var id = tracker.GetActiveRoutineTracker().Id;
            // A null routine id is filtered out so no message ever carries null.
            if (_npcToModifiedRoutines.Contains(id) && _npcToRoutines.TryGetValue(id, out string? routineId) && routineId is not null)
            {
                tracker.SendForwardRoutineMessage(routineId, ForwardRoutineType.ImmediatelySkip);
            }
        }
        // The player has no tracker path here, so its routine is started directly.
        RoadSaveData save = SaveServices.GetOrCreateSave();
        // we also want to check if the player tracking should be changed
        if (_npcToModifiedRoutines.Contains(NpcId.Player) && _npcToRoutines.TryGetValue(NpcId.Player, out var playerRoutineId))
        {
            var routine = save.GetRoutineAt(playerRoutineId);
            if (routine is { } playerRoutine)
            {
                PlayRoutineForPlayer(playerRoutine);
            }
        }

        yield return GoTo(WaitForNextChange);
    }

    /// <summary>
    /// This clears all three collections first, so an early return on a missing day or slot leaves
    /// every NPC with no routine.
    /// </summary>
    private void CalculateEligibleRoutines()
    {
        _routines.Clear();
        _npcToRoutines.Clear();
        _routinesThatMustBeChecked.Clear();

        RoadSaveData save = SaveServices.GetOrCreateSave();
        // First, we're looking at the current time
        if (!save.SchedulePerDayOfWeek.TryGetValue(save.Time.DayOfWeekKind,
            out var dayOfWeek))
        {
            GameLogger.Error($"Unable to retrieve schedules on day {save.Time.DayOfWeekKind}");
            return;
        }

        if (!dayOfWeek.TryGetValue(save.Time.Slot, out var perId))
        {
            GameLogger.Error($"Unable to retrieve schedules on day {save.Time.DayOfWeekKind} at {save.Time.Slot}");
            return;
        }

        // Initialize our npcs with the basic routines
        foreach (var (id, routines) in perId)
        {
            // Every NPC gets its first choice before any requirement is checked, because the
            // checks compare NPCs against each other's picks.
            string bestRoutine = ChooseBestRoutine(routines);
            _npcToRoutines[id] = bestRoutine;
        }

        foreach (var (id, routines) in perId)
        {
            // Only routines queued in _routinesThatMustBeChecked are validated, and each one only
            // once per pass.
            if (_npcToRoutines.TryGetValue(id, out string? routine) && routine is not null && _routinesThatMustBeChecked.Contains(routine))
            {
                // Let's validate what NPCs are required to the be in a certain location for this routine to be available.
                if (save.GetRoutineAt(routine) is { } schedule)
                {
                    ValidateRequiredNpcsForSchedule(id, perId, schedule, routine);
                    _routinesThatMustBeChecked.Remove(routine);
                }
            }
        }

        // This builds the set of distinct routine ids in use, skipping null or empty entries.
        foreach (var (_, routine) in _npcToRoutines)
        {
            if (!string.IsNullOrEmpty(routine))
            {
                _routines.Add(routine);
            }
        }
    }

    /// <summary>
    /// Returns the NPC's final routine after the requirement checks, or null when there is no
    /// schedule for the day, the slot, the NPC or the routine.
    /// </summary>
    private string? RecalculateRoutineForNpc(NpcId targetId)
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        // First, we're looking at the current time
        if (!save.SchedulePerDayOfWeek.TryGetValue(save.Time.DayOfWeekKind,
            out var dayOfWeek))
        {
            GameLogger.Error($"Unable to retrieve schedules on day {save.Time.DayOfWeekKind}");
            return null;
        }

        if (!dayOfWeek.TryGetValue(save.Time.Slot, out var perId))
        {
            GameLogger.Error($"Unable to retrieve schedules on day {save.Time.DayOfWeekKind} at {save.Time.Slot}");
            return null;
        }

        if (!perId.TryGetValue(targetId, out var routines))
        {
            return null;
        }

        string bestRoutine = ChooseBestRoutine(routines);
        RoutineSchedule? bestSchedule = save.GetRoutineAt(bestRoutine);
        if (bestSchedule is not { } bestSchedule2)
        {
            return null;
        }

        _npcToRoutines[targetId] = bestRoutine;
        ValidateRequiredNpcsForSchedule(targetId, perId, bestSchedule2, bestRoutine);

        // This reads back from the map instead of returning bestRoutine, because the validation
        // may have changed the entry.
        return _npcToRoutines[targetId];
    }

    /// <summary>
    /// bestScheduleIndex is a routine id, not a number. The schedule holds only if every required
    /// NPC, other than id itself, is on that same routine.
    /// </summary>
    private void ValidateRequiredNpcsForSchedule(NpcId id, ImmutableDictionary<NpcId, ImmutableArray<string>> routines,
        RoutineSchedule bestSchedule, string bestScheduleIndex)
    {
        // Let's validate what NPCs are required to the be in a certain location for this routine to be available.
        bool everyNpcInRequirementCorrectRoutine = true;
        foreach (NpcId requiredNpcId in bestSchedule.Requirements.NpcsRequired)
        {
            if (id == requiredNpcId)
            {
                // Skip ourselves.
                continue;
            }

            if (!_npcToRoutines.TryGetValue(requiredNpcId, out string? requiredNpcRoutine)
                || requiredNpcRoutine != bestScheduleIndex)
            {
                // There's a NPC that's not even in the same routine!
                everyNpcInRequirementCorrectRoutine = false;
                // One mismatch is enough to rule the schedule out, so there is no need to look
                // further.
                break;
            }
        }

        if (everyNpcInRequirementCorrectRoutine)
        {
            // Just carry on, all is fine.
            return;
        }

        // We've found something invalid.
        foreach (var requiredNpcId in bestSchedule.Requirements.NpcsRequired)
        {
            // Required NPCs that are already on a different routine are left alone; only those on
            // this routine are re-chosen.
            if (!_npcToRoutines.TryGetValue(requiredNpcId, out string? requiredNpcRoutine)
                || requiredNpcRoutine != bestScheduleIndex)
            {
                continue;
            }

            // Recalculate.
            if (!routines.TryGetValue(requiredNpcId, out var requiredNpcRoutines))
            {
                GameLogger.Warning($"How could we not found routines for npc {requiredNpcId}?");
                continue;
            }
            string newBest = ChooseBestRoutine(requiredNpcRoutines, skipValidation: false);
            _npcToRoutines[requiredNpcId] = newBest;
        }
    }

    /// <summary>
    /// Re-picks one NPC's routine, then forces an immediate skip on the trackers of the NPCs that
    /// the new schedule requires.
    /// </summary>
    private void RecalculateNpc(NpcId targetId)
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        string? recalculatedRoutine = RecalculateRoutineForNpc(targetId);
        if (recalculatedRoutine is null || save.GetRoutineAt(recalculatedRoutine) is not { } recalculatedSchedule)
        {
            return;
        }

        // Scroll through all routine trackers, and see if they're in any of schedules.required.
        ImmutableArray<Entity> trackers = World.GetEntitiesWith(typeof(ActiveRoutineTrackerComponent));
        foreach (var tracker in trackers)
        {
            // Could be done better by checking if the route changed, but whatever.
            var id = tracker.GetActiveRoutineTracker().Id;
            if (recalculatedSchedule.Requirements.NpcsRequired.Contains(id))
            {
                tracker.SendForwardRoutineMessage(recalculatedRoutine!, ForwardRoutineType.ImmediatelySkip);
            }
        }
    }

    /// <summary>
    /// Returns null when the id was never mapped or its entity no longer exists.
    /// </summary>
    private Entity? TryGetTracker(NpcId id)
    {
        if (!_npcIdToTrackerEntityId.TryGetValue(id, out var entityId))
        {
            return null;
        }

        return World.TryGetEntity(entityId);
    }

    private void InitializeNpcIdToTrackers()
    {
        // The map is filled only once; trackers created later are not added.
        if (_npcIdToTrackerEntityId.Count == 0)
        {
            var trackers = World.GetEntitiesWith(typeof(ActiveRoutineTrackerComponent));
            foreach (var entity in trackers)
            {
                var tracker = entity.GetActiveRoutineTracker();
                _npcIdToTrackerEntityId[tracker.Id] = entity.EntityId;
            }
        }
    }

    /// <summary>
    /// Check if the save has calculated the routines.
    /// </summary>
    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);
        // All messages are ignored until OnTimeSlotChange has run, so a second message cannot
        // restart a pass that is still in progress.
        if (!_calculatedSinceTimeSlotChange)
        {
            return;
        }

        if (message is OnTimeSlotChangeMessage message2)
        {
            // The time slot was changed, we shouldn't look at save data. Change state immediately.
            _forwardToNextRoutineType = message2.AdvancedDay ? ForwardRoutineType.Next : ForwardRoutineType.Stop;
            _calculatedSinceTimeSlotChange = false;
            SwitchState(OnTimeSlotChange);
            return;

        }

        if (message is OnRuleChangedMessage)
        {
            _forwardToNextRoutineType = ForwardRoutineType.ImmediatelySkip;
            SwitchState(OnRuleOrQuestChange);
            return;
        }
        else if (message is OnNpcFinishedEarlyMessage finishedEarly)
        {
            _forwardToNextRoutineType = ForwardRoutineType.ImmediatelySkip;
            // Handled in place without a state switch, so the machine stays in its idle state.
            RecalculateNpc(finishedEarly.Id);
        }
    }
}
