/*
 * Opens a plain door by toggling it, sending InteractMessage and removing the button press. A door
 * carrying DoorWithKey is left untouched.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Murder;
using Murder.Messages;
using Murder.Diagnostics;

namespace Road.Interactions;

public readonly struct OpenDoorInteraction : IInteraction
{
    public OpenDoorInteraction() { }

    public void Interact(World world, Entity interactor, Entity interacted)
    {
        if (interacted == null)
        {
            GameLogger.Error("Opened door without an interacted entity.");
            return;
        }
        // If the pressed entity lacks DoorWithKey, its parent is checked instead. Example: a child
        // trigger without it resolves to the door entity above it.
        Entity? entityWithDoorWithKey = interacted.HasDoorWithKey() ? interacted : interacted.TryFetchParent();
        if (entityWithDoorWithKey == null)
        {
            GameLogger.Warning("Invalid door with key interaction.");
            return;
        }

        // The door toggles only when neither candidate has DoorWithKey.
        if (!entityWithDoorWithKey.HasDoorWithKey())
        {
            entityWithDoorWithKey.SetToggleDoor();
            entityWithDoorWithKey.SendMessage<InteractMessage>();
            // The button press is removed from the pressed entity, not from the parent, so this
            // trigger cannot fire again.
            interacted.RemoveInteractOnButtonPress();
        }
    }
}
