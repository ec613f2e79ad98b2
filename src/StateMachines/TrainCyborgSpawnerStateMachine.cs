/*
 * Runs a one-shot ambush once this entity receives an InteractMessage. It activates the "Solid"
 * child and sends three cyborgs from the prefab walking from the "From" anchor to the "To" anchor.
 * It then places a fourth cyborg that stops at the "Block" anchor; this one has a rescaled health
 * child that sends a StartMessage to this entity's id target when it dies. After activating "Extra
 * solid", it checks every frame until two of the three walkers are destroyed, then sends a start
 * message to that same target.
 */
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Messages;
using Murder.Save;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Messages;
using Road.Services;
using System;
using System.Collections.Generic;

namespace Road.StateMachines;

public class TrainCyborgSpawnerStateMachine : StateMachine
{
    [GameAssetId<PrefabAsset>]
    public readonly Guid CyborgPrefab = Guid.Empty;

    public TrainCyborgSpawnerStateMachine()
    {
        State(WaitUntilTrigger);
    }

    public IEnumerator<Wait> WaitUntilTrigger()
    {
        yield return Wait.ForMessage<InteractMessage>();
        var solid = Entity.TryFetchChild("Solid");
        solid?.Activate();

        const int spawnAmountOnSide = 3;
        // The walkers are kept in this array so the loop at the end can count how many have been
        // destroyed.
        Entity[] spawned = new Entity[spawnAmountOnSide];
        for (int i = 0; i < spawnAmountOnSide; i++)
        {
            spawned[i] = AssetServices.Create(World, CyborgPrefab);
            spawned[i].SetFacing(Direction.Left);
            spawned[i].SetGlobalPosition(CinematicServices.GetAnchorPosition(Entity, "From"));
            spawned[i].SetMoveTo(CinematicServices.GetAnchorPosition(Entity, "To"));
            // Spacing the spawns 0.75 s apart means the three walkers go out over 2.25 s, counting
            // the wait after the last one.
            yield return Wait.ForSeconds(0.75f);
        }
        
        var block = AssetServices.Create(World, CyborgPrefab);
        block.SetFacing(Direction.Left);

        block.SetGlobalPosition(CinematicServices.GetAnchorPosition(Entity, "From"));
        block.SetMoveTo(CinematicServices.GetAnchorPosition(Entity, "Block"));
        
        // Only the blocking cyborg loses its state machine and push-away, so it holds the "Block"
        // spot instead of acting like the walkers.
        block.RemoveStateMachine();
        block.RemovePushAway();

        var health = block.TryFetchChild("Health");

        if (health != null)
        {
            if (health.TryGetHealth() is HealthComponent healthComponent)
            {
                // This runs only when the prefab has a "Health" child that already carries a
                // HealthComponent; otherwise the blocker keeps its default health and sends no
                // death message.
                health.SetHealth(healthComponent.Rescale(5));
                health.SetInteractOnDeath(new InteractiveComponent<Murder.Interactions.SendMessageInteraction>(new(new Road.Messages.StartMessage(), Murder.Utilities.TargetEntity.Target)));
                health.SetIdTarget(Entity.GetIdTarget());
            }
        }

        var extraCenter = Entity.TryFetchChild("Extra solid");
        extraCenter?.Activate();

        while (true)
        {
            int spawnedChildren = 0;

            for(int i = 0; i < spawnAmountOnSide; i++)
            {
                if (spawned[i].IsDestroyed) { spawnedChildren++; }
            }

            // Two destroyed walkers out of three are enough, so the third one may still be alive
            // when the target is started.
            if (spawnedChildren >= 2)
            {
                var parent = World.TryGetEntity(Entity.GetIdTarget().Target);
                // If the id target no longer exists, the loop ends without sending anything and
                // the coroutine finishes.
                if (parent == null) { break ; }
                parent.SendStartMessage();
                break;
            } 
            else
            {
                yield return Wait.NextFrame;
            }
        }

        yield break;
    }
}
