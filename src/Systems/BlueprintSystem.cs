/*
 * When a BlueprintComponent appears, the entity carrying it gets the blueprint state machine, and
 * the camera is pinned to the center of that entity's 'Blueprint Area' target. Removing the
 * component hands the camera back to following. Only one such entity is expected: extras are
 * logged as errors, and only the first in the batch is set up.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.StateMachines;
using Bang.Systems;
using System.Collections.Immutable;
using Murder;
using Murder.Diagnostics;
using Murder.Services;
using Road.Components;

namespace Road.Systems;

[Watch(typeof(BlueprintComponent))]
[Filter(typeof(BlueprintComponent))]
class BlueprintSystem : IReactiveSystem
{
    public void OnAdded(World world, ImmutableArray<Entity> entities)
    {
        if (entities.Length > 1)
        {
            GameLogger.Error("Why do we have more than one blueprint component in the world?");
        }

        Entity player = entities[0];

        // The state machine is set before the target lookup, so it still runs when the 'Blueprint
        // Area' target is missing; in that case the camera is left unchanged.
        player.SetStateMachine(new StateMachineComponent<Road.StateMachines.BlueprintStateMachine>());
        
        // Find center of Area and move camera over
        if (EntityServices.FetchTarget(player, world, "Blueprint Area") is not Entity targetEntity)
        {
            GameLogger.Error("Assign a target of 'Blueprint Area' to the workbench.");
            return;
        }
        world.GetUniqueEntityCameraFollow().SetCameraFollow(targetEntity.FindCenter());
    }

    public void OnModified(World world, ImmutableArray<Entity> entities)
    {
     
    }

    public void OnRemoved(World world, ImmutableArray<Entity> entities)
    {
        if (entities.Length > 1)
        {
            GameLogger.Error("Why do we have more than one blueprint component in the world?");
        }
        // Passing true replaces the fixed point set in OnAdded, so the camera follows again.
        world.GetUniqueEntityCameraFollow().SetCameraFollow(true);
    }
}
