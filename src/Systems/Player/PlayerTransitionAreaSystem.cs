/*
 * Starts a map transition when the player enters a transition area, unless the area blocks entry
 * with a dialogue. Collisions from other entities, exit collisions, a missing player and a
 * freeze-world entity are all ignored. Areas that have only TransitionLastAreaComponent use a
 * default TransitionInfo that names no world or entrance.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder.Diagnostics;
using Murder.Messages.Physics;
using Murder.Services;
using Murder.Utilities;
using Road.Components;
using Road.Interactions;
using Road.Services;

namespace Road.Systems.Player;

[Filter(ContextAccessorFilter.AnyOf, typeof(TransitionAreaComponent), typeof(TransitionLastAreaComponent))]
[Messager(typeof(OnCollisionMessage))]
internal class PlayerTransitionAreaSystem : IMessagerSystem
{
    public const float FADEOUT_TIME = 1f;   

    public void OnMessage(World world, Entity e, IMessage message)
    {
        var player = world.TryGetUniqueEntityPlayer();
        if (player is null)
        {
            return;
        }
        if (world.TryGetUniqueEntityFreezeWorld() is not null)
        {
            return;
        }

        var collision = (OnCollisionMessage)message;
        if (collision.Movement != CollisionDirection.Enter || collision.EntityId != player.EntityId)
        {
            return;
        }

        // A blocking dialogue replaces the transition; the speaker passed in may be null if its
        // entity no longer exists.
        if (e.TryGetBlockInteractionWithDialogue() is BlockInteractionWithDialogue block)
        {
            CoroutineServices.RunCoroutine(
                world, 
                RoadTalkToInteraction.DoTalkIntro(world, player, world.TryGetEntity(block.SpeakerEntityId), block.Situation)
            );
            return;
        }

        var transitionInfo = new MapServices.TransitionInfo();
        if (e.TryGetTransitionArea() is TransitionAreaComponent value)
        {
            if (string.IsNullOrEmpty(value.TargetEntranceId))
            {
                // Logging does not stop the transition, which then proceeds with the empty
                // entrance id.
                GameLogger.Error("Missing target entrance identifier in transition component!");
            }
            transitionInfo.NextWorld = value.TargetWorld;
            transitionInfo.NextEntrance = value.TargetEntranceId;
        }

        MapServices.TriggerTransition(world, player, e, transitionInfo);
    }
}
