/*
 * Activates the entity the workbench links under the 'Fix walls' target key. A null workbench or a
 * missing target logs an error and changes nothing.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Murder.Diagnostics;
using Murder.Components;
using Murder.Services;

namespace Road.Interactions;

public readonly struct FixWallInteraction : IInteraction
{
    public void Interact(World world, Entity interactor, Entity interacted)
    {
        if (interacted is null)
        {
            GameLogger.Error($"Unable to fix the walls!");
            return;
        }

        // The key is reused in the error text, so the message names the target that has to be
        // assigned.
        string key = "Fix walls";
        if (EntityServices.FetchTarget(interacted, world, key) is not Entity toBeFixed)
        {
            GameLogger.Error($"Assign a target of '{key}' to the workbench.");
            return;
        }

        // Activate and remove ActivateOnStart so we don't activate it again.
        toBeFixed.Activate();
        toBeFixed.RemoveActivateOnStart();
    }
}
