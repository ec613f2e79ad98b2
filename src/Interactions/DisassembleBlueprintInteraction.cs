/*
 * Creates a disassemble-blueprint entity centred on the workbench's Blueprint Area target. A null
 * workbench or a missing target logs an error and stops before any entity is added.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Murder.Core.Geometry;
using Murder.Diagnostics;
using Murder.Utilities;
using Murder.Services;
using System.Numerics;

namespace Road.Interactions;

public readonly struct DisassembleBlueprintInteraction : IInteraction
{
    public void Interact(World world, Entity interactor, Entity interacted)
    {
        if (interacted is null)
        {
            GameLogger.Error($"Blueprint won't work correctly if we don't have a reference to the workbench.");
            return;
        }

        if (EntityServices.FetchTarget(interacted, world, "Blueprint Area") is not Entity target)
        {
            GameLogger.Error($"Assign a target of 'Blueprint Area' to the workbench.");
            return;
        }

        // Imitate what the game was doing to calculate this.
        var box = target.GetColliderBoundingBox();
        // The centre of the area's collider bounding box is snapped to a grid that uses the box's
        // top-left corner as its reference.
        Vector2 center = box.Center;
        center = center.SnapToRelativeGrid((Vector2)box.TopLeft);

        var blueprint = world.AddEntity();
        blueprint.SetGlobalPosition(center);
        // The new entity copies the workbench's id target collection, so it can reach the same
        // named targets.
        blueprint.SetIdTargetCollection(interacted.GetIdTargetCollection());
        blueprint.SetDisassembleBlueprint();
    }
}
