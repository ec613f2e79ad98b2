/*
 * Base for routines tied to one NPC's quest. On start, TargetNpc is marked as waiting for a quest
 * when ShowQuest is true. On stop, or when RecordPlayed is modified, the quest is advanced at most
 * once and the mark is cleared. Subclasses override the three flags to choose whether the quest
 * advances, whether the next quest starts, and whether the marker shows.
 */
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Assets;
using Murder.Attributes;
using Murder.Messages;
using Murder.Services;
using Road.Assets;
using Road.Core;
using Road.Services;

namespace Road.StateMachines;

public abstract class RoutineQuestStateMachine : RoutineStateMachine
{
    [SerializeAttribute]
    protected NpcId TargetNpc;

    [SerializeAttribute]
    [Murder.Attributes.HideInEditor]
    // Make sure that the quest is advance only once.
    private bool _advanced;

    protected virtual bool AdvanceQuest => true;
    protected virtual bool StartNextQuest => false;
    protected virtual bool ShowQuest => true;

    public RoutineQuestStateMachine() { }

    protected override void OnStartImpl()
    {
        var target = FetchRequiredActor(TargetNpc, caller: nameof(OnStartImpl));
        if (ShowQuest)
        {
            // ShowQuest is always true inside this branch, so the value passed is true.
            target.SetWaitingForQuest(ShowQuest);
        }
    }

    protected override void OnStopImpl()
    {
        OnAfterRecordPlayedModified();
    }

    protected override void OnAfterRecordPlayedModified()
    {
        Advance();

        var target = FetchRequiredActor(TargetNpc, caller: nameof(OnAfterRecordPlayedModified));
        target.RemoveWaitingForQuest();
    }

    protected void Advance()
    {
        if (_advanced)
        {
            return;
        }

        // The flag is set before the RecordPlayed check. A call made while the routine is not yet
        // played therefore uses up the single advance, and later calls do nothing.
        _advanced = true;

        if (!RecordPlayed)
        {
            return;
        }

        if (AdvanceQuest)
        {
            StoryServices.AdvanceQuestForNpc(TargetNpc, World);
        }
        if (StartNextQuest)
        {
            StoryServices.StartNpcQuest(TargetNpc);
        }
    }

    protected Entity FetchRequiredActor()
    {
        return FetchRequiredActor(TargetNpc, caller: nameof(FetchRequiredActor));
    }

}
