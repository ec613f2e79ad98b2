/*
 * Moves the player between worlds when they walk into a fast-transition area. The collision
 * handler reuses a world cached on the trigger or builds and starts a new one from the save. It
 * then finds the door whose entrance id matches, stores the current world and position on that
 * door for the trip back, and places the new player and camera. The swap is queued on the game for
 * the next frame rather than done inside the message.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Components;
using Murder.Core;
using Murder.Core.Graphics;
using Murder.Diagnostics;
using Murder.Messages.Physics;
using Murder.Utilities;
using Road.Components.Effects;
using Road.Components;
using Road.Interactions.Effects;
using Road.Services;
using Road.Systems.Effects;
using System.Numerics;
using Bang.Interactions;
using System.Collections.Immutable;
using Bang.StateMachines;

namespace Road.Systems.Player;

/// <summary>
/// Runs only on collision messages sent to entities that carry a FastTransitionAreaComponent.
/// </summary>
[MessagerAttribute(typeof(OnCollisionMessage))]
[FilterAttribute(typeof(FastTransitionAreaComponent))]
class PlayerFastTransitionSystem : IMessagerSystem
{
    public void OnMessage(World world, Entity trigger, IMessage message)
    {
        Entity? player = world.TryGetUniqueEntityPlayer();
        Entity? cameraEntity = world.TryGetUniqueEntityCameraFollow();

        if (player is null || cameraEntity is null)
        {
            // no player, no party
            return;
        }

        OnCollisionMessage collisionMessage = (OnCollisionMessage)message;

        // Only the player entering the area triggers a transition; staying inside it or other
        // bodies are ignored.
        if (collisionMessage.Movement != CollisionDirection.Enter || collisionMessage.EntityId != player!.EntityId)
        {
            // We are not entering the transition area (e.g. just on top of it)
            return;
        }

        FastTransitionAreaComponent transition = trigger.GetFastTransitionArea();
        CachedWorldInstanceComponent? cachedWorld = trigger.TryGetCachedWorldInstance();
        World nextWorld;

        if (cachedWorld is not null)
        {
            // A world cached by a previous trip through this door is reused as is, without being
            // created or started again.
            nextWorld = cachedWorld.Value.World;
        }
        else
        {
            // Create a new world.
            nextWorld = Game.Data.CreateWorldInstanceFromSave(transition.NextWorld, ((MonoWorld)world).Camera);

            // NoFadeIn turns off the level-start fade for a newly created world only.
            if (transition.Kind.HasFlag(TransitionKind.NoFadeIn))
            {
                nextWorld.DeactivateSystem<FadeInOnLevelStart>();
            }

            nextWorld.Start();
        }

        // We will be changing the palette of both worlds here, but only if it's necessary.
        if (transition.customPalette is CustomPaletteInteraction setCustomPaletteOnFastTransition)
        {
            setCustomPaletteOnFastTransition.UpdatePalettes(world);
        }

        if (transition.removeCustomPalette is RemoveCustomPaletteInteraction removeCustomPaletteOnFastTransition)
        {
            removeCustomPaletteOnFastTransition.UpdatePalettes();
        }

        Entity? transitionDestinationEntity = null;
        // The destination is the first door in the next world whose EntranceId matches this area's
        // NextEntranceId.
        foreach (Entity entity in nextWorld.GetEntitiesWith(typeof(FastTransitionAreaComponent)))
        {
            if (entity.GetFastTransitionArea().EntranceId == transition.NextEntranceId)
            {
                // We have found our door!
                transitionDestinationEntity = entity;
                break;
            }
        }

        if (transitionDestinationEntity is null)
        {
            GameLogger.Error("Unable to find a target door in the other world.");
            return;
        }

        // Caching this world and the player's position on the destination door lets the reverse
        // trip reuse the world and return to the same spot.
        transitionDestinationEntity.SetCachedWorldInstance(world, player!.GetGlobalPosition());

        Vector2 playerNextPosition;

        // From Which position should we spawn at?
        if (CinematicServices.TryGetAnchorPositionFromCutscene(transitionDestinationEntity, nextWorld, "End") is Vector2 destination)
        {
            // From the label set above!
            playerNextPosition = destination;
        }
        else if (cachedWorld is CachedWorldInstanceComponent cached)
        {
            // From the cache position
            playerNextPosition = cached.PreviousWorldPosition;
        }
        else
        {
            GameLogger.Error("Unable to find a previous position or a target entrance with label 'End'?");

            return;
        }

        // Fire our tp interaction
        if (transitionDestinationEntity.TryGetCustomInteractionOnFastTransition() is CustomInteractionOnFastTransitionComponent customInteractionWhenOpen)
        {
            foreach (IInteractiveComponent interactioncs in customInteractionWhenOpen.Interactions)
            {
                interactioncs.Interact(nextWorld, transitionDestinationEntity, null);
            }
        }

        // Keeps the player's offset from the camera: a player at (100, 50) with the camera at (80,
        // 40) arriving at (300, 200) puts the camera at (280, 190).
        Vector2 playerRelativeToCam = player!.GetGlobalPosition() - cameraEntity.GetGlobalPosition();
        Vector2 nextCameraPosition = playerNextPosition - playerRelativeToCam;

        MonoWorld monoWorld = ((MonoWorld)world);

        if (nextWorld.TryGetUniqueDisableSceneTransitionEffects() is null)
        {
            // Let's disable the next world transition effect. we have none yet.
            nextWorld.AddEntity(
                new DisableSceneTransitionEffectsComponent(nextCameraPosition - new Vector2(monoWorld.Camera.Width, monoWorld.Camera.Height) / 2),
                new DestroyAtTimeComponent(Game.Now + 0.5f) // Only disable it for some time.
            );
        }

        // Time-slot trackers in the world being left are notified before the swap.
        ImmutableArray<Entity> entitieswithTime = world.GetEntitiesWith(typeof(TimeSlotChangeTrackerComponent));

        foreach (Entity e in entitieswithTime)
        {
            e.SendOnTimeSlotChangeMessage();
        }

        // Spawn our new player in the next world.
        Entity playerNextWorld = nextWorld.GetOrCreatePlayer();

        Entity nextCamera = nextWorld.GetUniqueEntityCameraFollow();

        // Facing is carried over, so the player looks the same way after crossing.
        playerNextWorld.SetFacing(player!.GetFacing());

        // Update the player and camera position.
        playerNextWorld.SetGlobalPosition(playerNextPosition);

        nextCamera.SetGlobalPosition(nextCameraPosition);

        // Start the transition on the very next frame.
        Game.Instance.QueueReplaceWorldOnCurrentScene((MonoWorld)nextWorld, false);
    }

    /// <summary>
    /// Waits 0.2 s, queues the world swap and then destroys the given entity.
    /// </summary>
    private IEnumerator<Wait> MakeTransition(Entity e, MonoWorld nextWorld)
    {
        yield return Wait.ForSeconds(0.2f);

        // After a bit of delay, swap the world.
        Game.Instance.QueueReplaceWorldOnCurrentScene(nextWorld);

        e.Destroy();
    }
}
