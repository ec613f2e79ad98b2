/*
 * Looks up the entity stored under the interacted entity's "button" target. It removes that
 * entity's collider and interactive components, then sends it an InteractMessage.
 */
using Bang.Entities;
using Bang.Interactions;
using Murder.Attributes;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;

namespace Road.Interactions;

public readonly struct DeactivateButtonInteraction : IInteraction
{
    public DeactivateButtonInteraction()
    {
    }

    public void Interact(Bang.World world, Entity interactor, Entity interacted) 
    {
        // A null interacted entity, or one with no "button" target, only logs a warning and
        // returns.
        if (interacted?.FindTarget("button") is not int e)
        {
            GameLogger.Warning($"Attempted to interact with {interacted?.EntityId} without a target component.");
            return;
        }
        
        var button = world.GetEntity(e);
        button.RemoveCollider();
        button.RemoveInteractive();
        button.SendMessage<InteractMessage>();
    }
}
