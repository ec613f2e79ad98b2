/*
 * A cutscene that closes every door target on interact, then watches the player inside the
 * collider-out area. If the player attacks there, it plays an upset animation. After three
 * seconds, if the player faces the set direction, it plays the first dialog under a cinematic
 * freeze. The entity destroys itself once both reactions have happened or when there is no active
 * player.
 */
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Core.Geometry;
using Murder.Messages;
using Murder.Serialization;
using Murder.Services;
using System.Collections.Generic;
using Murder.Helpers;
using Murder;
using Road.Services;
using Type = System.Type;
using Road.Assets;
using Bang;

namespace Road.StateMachines;

/// <summary>
/// WARNING: This cutscene has a unique setup! We want some reaction when a door closes!
/// </summary>
public class CloseDoorAndReactStateMachine : CutsceneStateMachine
{
    private bool _closed = false;

    public CloseDoorAndReactStateMachine()
    {
        State(WaitBeforeClose);
    }

    public IEnumerator<Wait> WaitBeforeClose()
    {
        yield return Wait.ForMessage<InteractMessage>();
        yield return GoTo(Close);
    }

    public IEnumerator<Wait> Close()
    {
        foreach (int id in Entity.FindAllTargets("door"))
        {
            World.TryGetEntity(id)?.SendCloseMessage();
        }

        // ReactAfterClosed goes on only once this flag is set.
        _closed = true;
        yield return GoTo(ReactAfterClosed);
    }

    public IEnumerator<Wait> ReactAfterClosed()
    {
        if (!_closed)
        {
            yield return Stop();
        }

        var nearDoor = this.FetchRequiredTarget("collider-out", nameof(ReactAfterClosed));

        while (!nearDoor.HasPlayerInside())
        {
            yield return Wait.NextFrame;
        }

        var save = SaveServices.GetOrCreateSave();

        bool reactedUpset = false;
        bool reactedDialogue = false;
        var player = World.TryGetUniqueEntityPlayer();
        if (player is null)
        {
            yield return Stop();
            yield break;
        }

        // The dialog plays only while the player faces this direction, which is
        // LookAtEntity(player, nearDoor) rounded to four directions.
        var target = DirectionHelper.RoundTo4Directions(DirectionHelper.LookAtEntity(player, nearDoor));
        // The dialog may start only 3 s after the player was first seen inside the area.
        float waitUntil = Game.Now + 3f;
        while (nearDoor.HasPlayerInside())
        {
            if (!player.IsActive)
            {
                yield return Stop();
                yield break;
            }

            if (!reactedUpset && save.StateBlackboard.IsAttacking)
            {
                yield return Wait.ForSeconds(0.4f);
                player.SendAnimationEventMessage("upset");
                reactedUpset = true;
            }

            if (!reactedDialogue && Game.Now > waitUntil)
            {
                if (player.GetFacing().Direction == target)
                {
                    // These disposables end with the if-block, right after the dialog routine
                    // finishes.
                    using var _ = new CinematicBorder(World);
                    using var __ = new FreezeForCutscene(World, FreezeForCutsceneFlags.ForcePlayerCollider);
                    yield return Wait.ForRoutine(Talk(_dialogs[0]));
                    reactedDialogue = true;
                }
            }

            if (reactedUpset && reactedDialogue)
            {
                yield return Stop();
            }

            yield return Wait.NextFrame;
        }

        // Leaving the area restarts this state, so the entry wait, the 3 s timer and both reaction
        // flags all begin again.
        yield return GoTo(ReactAfterClosed);
    }

    /// <summary>
    /// Destroys the entity and returns Wait.Stop for the caller to yield.
    /// </summary>
    public Wait Stop()
    {
        Entity.Destroy();
        return Wait.Stop;
    }
}
