/*
 * Sends an interact message to its own entity once the player has stood still inside its area for
 * a set number of seconds. Collision messages drive it: an enter switches to the counting state,
 * any other movement returns to idle. Before that, guards drop messages when the world is frozen,
 * when the collider is not the player, during combat, or when a rule component does not match. The
 * counting state samples the player's cell every 0.1 seconds and restarts its timer on movement or
 * while the world is frozen. Flags choose whether it counts again, parks until the map reloads, or
 * stops, and its state is not saved.
 */
using Bang.Components;
using Bang.StateMachines;
using Murder;
using Murder.Components;
using Murder.Core.Geometry;
using Murder.Messages;
using Murder.Messages.Physics;
using Murder.Utilities.Attributes;
using Murder.Attributes;

using Murder.Utilities;
using Murder.Services;
using Bang.Entities;
using Murder.Serialization;
using Murder.Data;
using Murder.Core;
using Bang;
using System;


namespace Road.StateMachines;

public class InteractWhenStoppedOnAreaStateMachine : StateMachine
{
    /// <summary>
    /// With the default of 5, a timer started at 10.0 fires once Game.Now passes 15.0 with no cell
    /// change.
    /// </summary>
    [Tooltip("How many seconds stopped before it triggers")]
    public readonly float Seconds = 5f;

    /// <summary>
    /// RepeatCheck loops the counting after each interaction, and RepeatEveryMapLoad parks the
    /// machine instead.
    /// </summary>
    public readonly InteractWhenStoppedOnAreaFlags Flags = InteractWhenStoppedOnAreaFlags.None;

    /// <summary>
    /// Set once the machine parks in WaitUntilReload; from then on every message is ignored after
    /// the base handling, so the trigger cannot restart during this map load.
    /// </summary>
    private bool _ignoreMessages;

    protected override bool PersistStateOnSave => false;

    public InteractWhenStoppedOnAreaStateMachine()
    {
        State(WaitForEnterArea);
    }

    public IEnumerator<Wait> WaitForEnterArea()
    {
        yield return Wait.ForMessage<InteractMessage>();
    }

    public IEnumerator<Wait> EnteredArea()
    {

        var player = World.GetUniqueEntityPlayer();

        do
        {
            // Position is compared at cell granularity, so small moves within one cell do not
            // reset the timer.
            float stoppedStartedAt = Game.Now;
            // Possible optimization for GetGlobalPosition
            var playerPosition = player.GetGlobalPosition().ToCellPoint();

            while (stoppedStartedAt + Seconds > Game.Now)
            {
                if (World.TryGetUniqueEntityFreezeWorld() is not null)
                {
                    // Keep the check alive while world is frozen.
                    // This can happen when your transitioned from another screen or the HUD opened.
                    stoppedStartedAt = Game.Now;
                }

                if (!player.IsActive)
                {
                    // When player is Deactivated
                    yield return GoTo(WaitForEnterArea);
                }

                if (player.GetGlobalPosition().ToCellPoint() is var found && found != playerPosition)
                {
                    playerPosition = found;
                    stoppedStartedAt = Game.Now;
                }

                yield return Wait.ForSeconds(0.1f);
            }

            Entity.SendInteractMessage();

            // This is checked before the loop condition, so when both flags are set the machine
            // parks rather than counting again.
            if(Flags.HasFlag(InteractWhenStoppedOnAreaFlags.RepeatEveryMapLoad))
            {
                yield return GoTo(WaitUntilReload);
            }
        } while (Flags.HasFlag(InteractWhenStoppedOnAreaFlags.RepeatCheck));
        // Reached only when RepeatCheck is not set, so a single interaction ends the machine.
        yield return Wait.Stop;
    }

    public IEnumerator<Wait> WaitUntilReload()
    {
        // Loops forever without yielding control elsewhere; only the ignore flag and a reload take
        // it out of play.
        _ignoreMessages = true;
        while(true)
        {
            yield return Wait.NextFrame;
        }
    }

    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);
        if (_ignoreMessages)
        {
            return;
        }

        // Only collision messages can change state.
        if (message is not OnCollisionMessage collision)
            return;

        // We don't want to do this if the world is frozen. But that check is done on the start only
        if (World.TryGetUniqueEntityFreezeWorld() is not null)
            return;

        if(World.TryGetUniqueEntityPlayer() is not Entity player)
        {
            return;
        }
        
        if(collision.EntityId != player.EntityId)
        {
            return;
        }

        // No counting starts while the save's sound blackboard reports combat.
        if (Road.Services.SaveServices.GetOrCreateSave().SoundBlackboard.IsPlayerInCombat)
            return;

        // When a rule component is present, the world's blackboard must match it, or the collision
        // is ignored.
        if(Entity.TryGetOnlyApplyOnRule() is OnlyApplyOnRuleComponent only)
        {
            if(!BlackboardHelpers.Match(World, only))
            {
                return;
            }
        }

        if (collision.Movement == CollisionDirection.Enter)
        {
            // When collides, start counting...
            SwitchState(EnteredArea);
        }
        else
        {
            // ... Otherwise, stop and wait for another collision to happen
            SwitchState(WaitForEnterArea);
        }
    }
}
