/*
 * Runs a break activity at a store. Idle polls each frame until an OnBreakActivityChosenMessage
 * supplies an activity. PassTime then places the player facing down at the "clean1" anchor under a
 * cinematic border and player freeze, and waits for the advance-time UI to close plus one second.
 * After that it advances the slot, clears the pending activity and returns to Idle.
 */
using Bang;
using Bang.StateMachines;
using Murder;
using System.Numerics;
using Bang.Entities;
using Road.Messages;
using Murder.Serialization;
using Bang.Components;
using Murder.Diagnostics;
using Murder.Utilities;
using Road.Components;
using Road.Services;
using Murder.Attributes;

namespace Road.StateMachines;

public class CleanSellmartCutscene : CutsceneStateMachine
{
    /// <summary>
    /// Null means nothing has been chosen yet; it is the only field that is serialized.
    /// </summary>
    [Serialize, HideInEditor]
    private Guid? _activityTaken = null;


    public CleanSellmartCutscene() : base()
    {
        State(Idle);
    }
    public IEnumerator<Wait> Idle()
    {
        while (_activityTaken is null)
        {
            yield return Wait.NextFrame;
        }
        yield return GoTo(PassTime);
    }

    public IEnumerator<Wait> PassTime()
    {
        Entity player = World.GetUniqueEntityPlayer();
        // One frame passes before the border and freeze are created.
        yield return Wait.NextFrame;

        using var border = new CinematicBorder(World);
        using var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);

        Vector2 posAnchor = FetchRequiredAnchor("clean1");
        player.SetPosition(posAnchor);
        player.SetFacing(Murder.Helpers.Direction.Down);


        while (World.TryGetUniqueAdvanceTimeUiShowing() is not null)
        {
            yield return Wait.NextFrame;
        }

        yield return Wait.ForSeconds(1);

        PlayerServices.AfterSlotAdvance();
        // Cleared before returning so that Idle waits for a new message instead of going straight
        // back into PassTime.
        _activityTaken = null;
        yield return GoTo(Idle);
    }

    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);

        if (message is OnBreakActivityChosenMessage takeActivity)
        {

            // A newer choice overwrites any activity still pending.
            _activityTaken = takeActivity.Activity;
        }
    }
}
