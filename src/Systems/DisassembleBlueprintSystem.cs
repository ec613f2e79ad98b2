/*
 * When a DisassembleBlueprintComponent is added, the entity carrying it gets the disassembly state
 * machine, and the camera stops following and centers on its 'Blueprint Area' target. When the
 * component is removed, the camera follows again. Only one such entity is expected: extras are
 * logged, and only the first in the batch is set up.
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

[Watch(typeof(DisassembleBlueprintComponent))]
[Filter(typeof(DisassembleBlueprintComponent))]
class DisassembleBlueprintSystem : IReactiveSystem
{
    public void OnAdded(World world, ImmutableArray<Entity> entities)
    {
        if (entities.Length > 1)
        {
            GameLogger.Error("Why do we have more than one blueprint component in the world?");
        }

        Entity player = entities[0];

        // This is set before the target lookup, so disassembly still starts when no 'Blueprint
        // Area' target exists; only the camera move is skipped then.
        player.SetStateMachine(new StateMachineComponent<Road.StateMachines.DisassembleBlueprintStateMachine>());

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
        // Passing true replaces the fixed center set in OnAdded, so the camera follows again.
        world.GetUniqueEntityCameraFollow().SetCameraFollow(true);
    }
}
