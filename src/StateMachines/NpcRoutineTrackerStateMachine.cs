using Murder.Core.Sounds;
using System.Numerics;
using Bang;
using Bang.Components;
using Bang.Entities;
using Murder;
using Murder.Attributes;
using Murder.Serialization;
using Road.Assets;
using Road.Components;
using Road.Services;
using Bang.StateMachines;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Core;
using Road.Messages;

namespace Road.StateMachines;

/// <summary>
/// This guy is freaking complicated. His job is to receive forward messages from routine bosses
/// and tell them to either skip to the next one immediately, or wait it to finish. In the first
/// case, he will destroy the current routine entity and then spawn the next one immediately.
/// In the second case, he will only spawn the next one after the current one is completed.
/// </summary>
[RuntimeOnly]
[PersistOnSave]
[Requires(typeof(ActiveRoutineTrackerComponent))]
public partial class NpcRoutineTrackerStateMachine : StateMachine
{
    /// <summary>
    /// Routine id being processed right now.
    /// </summary>
    [Serialize, HideInEditor]
    private string? _nextRoutineIndex;

    /// <summary>
    /// Entity id of the current routine.
    /// </summary>
    [Serialize, HideInEditor]
    private int _entityIdRoutine = -1;

    /// <summary>
    /// Cancel waiting and move to next routine if now is a certain time.
    /// This is calculated when we start this schedule.
    /// </summary>
    [Serialize, HideInEditor]
    private int _triggerNextRoutineAfter = -1;

    /// <summary>
    /// Not serialized, so after a load it falls back to Stop and CancelOngoingRoutine sends a stop
    /// rather than a skip.
    /// </summary>
    private ForwardRoutineType _previousRoutineOperation = ForwardRoutineType.Stop;

    public NpcRoutineTrackerStateMachine()
    {
        State(WaitForNextRoutine);
    }

    /// <summary>
    /// While the routine entity is running, this checks once a second whether the trigger time has
    /// passed.
    /// </summary>
    public IEnumerator<Wait> WaitForNextRoutine()
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();

        // NpcId.None is used when the tracker component is already gone.
        NpcId id = Entity.TryGetActiveRoutineTracker()?.Id ?? NpcId.None;

        if (World.TryGetEntity(_entityIdRoutine) is { } routineEntity)
        {
            // Let's just wait until routineEntity dies.
            while (routineEntity.HasStateMachine())
            {
                yield return Wait.ForSeconds(1.0f);
                if (_triggerNextRoutineAfter == -1)
                {
                    // Don't bother.
                    continue;
                }

                var seconds = save.Time.ToSeconds();
                // The switch happens only strictly after the trigger second; a trigger of -1 means
                // there is no deadline.
                if (seconds <= _triggerNextRoutineAfter)
                {
                    // We're not there yet.
                    continue;
                }

                if (FetchRoutine() is { } routine)
                {
                    // If the queued routine cannot start yet, wait and check again instead of
                    // cancelling the current one.
                    if (!CanRunNextRoutine(routine, seconds, id))
                    {
                        yield return Wait.NextFrame;
                        continue;
                    }
                }
                _previousRoutineOperation = ForwardRoutineType.Next;
                CancelOngoingRoutine();
                yield return GoTo(SwitchToNextRoutine);
            }

            // The routine entity lost its state machine before any deadline, so the manager is
            // asked to re-pick this NPC.
            SendNpcFinishedEarlyNotification();
        }

        // Whenever we want to force abort our waiting.
        while (true)
        {
            // This will possibly send another routine message to the npc.
            if (_triggerNextRoutineAfter != -1 && save.Time.ToSeconds() > _triggerNextRoutineAfter && FetchRoutine() is not null)
            {
                yield return GoTo(SwitchToNextRoutine);
            }

            yield return Wait.NextFrame;
        }
    }

    private void SendNpcFinishedEarlyNotification()
    {
        // Reset before notifying, so a queued routine or deadline cannot fire the switch a second
        // time.
        _entityIdRoutine = -1;
        _triggerNextRoutineAfter = -1;
        _nextRoutineIndex = null;

        if (World.TryGetUniqueEntityRoutineManager() is not { } schedulerManager)
        {
            return;
        }

        schedulerManager.SendOnNpcFinishedEarlyMessage(Entity.GetActiveRoutineTracker().Id);
    }

    public IEnumerator<Wait> SwitchToNextRoutine()
    {
        Entity.RemoveActiveRoutineTrackerRoutineId();

        // The part of the queued routine for now starts on its own entity, when it plays in this
        // map; the tracker then waits on it until the next part is due.
        RoadSaveData save = SaveServices.GetOrCreateSave();
        int seconds = save.Time.ToSeconds();
        if (_nextRoutineIndex is not null && FetchRoutine() is { } schedule &&
            FetchRoutine(schedule, seconds, Entity.GetActiveRoutineTracker().Id) is { Routine: { } routine } part &&
            StoryServices.PlaysIn(part.CutsceneEntity, Murder.Services.WorldServices.Guid(World)))
        {
            // The routine runs on the part's cutscene entity of this world (with its anchors and targets) when it names one.
            Entity cutscene = StoryServices.PlayOn(World, part.CutsceneEntity, routine);
            cutscene.SetRoutinePlayingId(_nextRoutineIndex);
            _entityIdRoutine = cutscene.EntityId;
            _triggerNextRoutineAfter = schedule.Info.GetTimeRoutineEndsDuring(seconds);
            Entity.SetActiveRoutineTrackerRoutineId(_nextRoutineIndex, save.Time);
        }

        yield return GoTo(WaitForNextRoutine);
    }

    private RoutineSchedule? FetchRoutine()
    {
        if (_nextRoutineIndex is null)
        {
            return null;
        }

        return SaveServices.GetOrCreateSave().GetRoutineAt(_nextRoutineIndex);
    }

    protected RoutineInformationOnTime? FetchRoutine(RoutineSchedule schedule, int time, NpcId id)
    {
        if (!CanRunNextRoutine(schedule, time, id))
        {
            // When the next routine cannot run yet, the entry at time 0 is returned instead of the
            // entry for the current time.
            return schedule.Info.GetRoutineAt(0);
        }
        return schedule.Info.GetRoutineAt(time);
    }

    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);
        switch (message)
        {
            case ForwardRoutineMessage message2:
            {
                // A repeat of the same target routine is ignored, so its running entity is not
                // cancelled again.
                if (_nextRoutineIndex == message2.TargetRoutineIndex)
                {
                    // We already got it and are processing it.
                    return;
                }

                _nextRoutineIndex = message2.TargetRoutineIndex;
                _previousRoutineOperation = message2.Type;
                break;
            }
            case PauseMessage:
            {
                PauseActiveRoutine();
                return;
            }

            case ContinueMessage:
            {
                ResumeActiveRoutine();
                return;
            }

            default:
                return;
        }

        // Only ForwardRoutineMessage reaches this point; pause and continue return early above.
        CancelOngoingRoutine();
        GoTo(SwitchToNextRoutine);
    }

    private void PauseActiveRoutine()
    {
        var entity = World.TryGetEntity(_entityIdRoutine);
        if (entity is null)
        {
            return;
        }

        entity.SetPauseStateMachineUpdate();
    }

    private void ResumeActiveRoutine()
    {
        var entity = World.TryGetEntity(_entityIdRoutine);
        if (entity is null)
        {
            return;
        }

        entity.RemovePauseStateMachineUpdate();
    }

    /// <summary>
    /// A skip message is sent only for ImmediatelySkip; every other type sends a stop. When there
    /// is no live entity, it switches state directly.
    /// </summary>
    private void CancelOngoingRoutine()
    {
        Entity.RemoveActiveRoutineTrackerRoutineId();
        if (_entityIdRoutine == -1 || World.TryGetEntity(_entityIdRoutine) is not { } routineEntity)
        {
            SwitchState(SwitchToNextRoutine);
            return;
        }

        try
        {
            if (_previousRoutineOperation == ForwardRoutineType.ImmediatelySkip)
            {
                routineEntity.SendSkipMessage();
            }
            else
            {
                routineEntity.SendStopMessage();
            }
            // The pause is lifted so a paused routine can still handle the skip or stop message.
            routineEntity.RemovePauseStateMachineUpdate();
        }
        catch (InvalidStateMachineException)
        {
            // Sometimes this is executed in the end of a frame and the routine tracker got destroyed.
            // Skip this portion... It's ok.
        }
    }
}
