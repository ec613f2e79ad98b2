/*
 * Removes the interactive component from the interacted entity. With RemoveInteractOnButtonPress
 * set, it also drops button-press interaction and removes the highlight sprite from both the
 * entity and its parent.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Murder.Attributes;
using Murder.Components;

namespace Road.Interactions;

public readonly struct RemoveInteractionAfterTrigger : IInteraction
{
    public readonly bool RemoveInteractOnButtonPress = false;

    public RemoveInteractionAfterTrigger() { }

    public void Interact(World world, Entity interactor, Entity? interacted)
    {
        interacted?.RemoveInteractive();

        if (RemoveInteractOnButtonPress)
        {
            interacted?.RemoveInteractOnButtonPress();
            interacted?.TryFetchParent()?.RemoveHighlightSprite();
            interacted?.RemoveHighlightSprite();
        }
    }
}
