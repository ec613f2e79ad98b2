/*
 * An interaction handler that switches off a booth's child entity. It reaches the booth through
 * the interactor's named target, not through the interacted entity, which is never read.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;
using Murder.Attributes;
using Murder.Core.Sounds;
using Murder.Messages;
using Murder.Serialization;
using Murder.Services;
using Murder.Utilities;
using Murder.Diagnostics;
using Road.Services;
using Murder.Assets;

namespace Road.Interactions
{
    public readonly struct BoothInteraction : IInteraction
    {
        public void Interact(World world, Entity interactor, Entity interacted)
        {
            // A null interactor logs an error and returns before any target lookup.
            if (interactor is null)
            {
                GameLogger.Error("Unable to find an interacted entity on booth interaction.");
                return;
            }

            // Fetch the child named "Interaction" of the "booth" target and deactivate it.
            Entity? broadcast = interactor.FetchTarget(world, "booth")?.TryFetchChild("Interaction");
            // If the target or its child is missing, the null-conditional chain leaves broadcast
            // null and nothing is deactivated.
            broadcast?.Deactivate();
        }
    }
}
