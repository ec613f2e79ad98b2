/*
 * Turns off range highlighting on the interacted entity. If its button-press component highlights
 * on range, that component is replaced with highlighting disabled and the current highlight is
 * removed.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;

using Murder.Diagnostics;
using Murder.Services;

using Road.Components;
using Road.Components.Interactions;
using Road.Services;

namespace Road.Interactions;

public readonly struct RemoveHighlightInteraction : IInteraction
{
    public RemoveHighlightInteraction() { }

    public void Interact(World world, Entity interactor, Entity? interacted)
    {
        GameLogger.Verify(interacted != null);

        if (interacted.TryGetInteractOnButtonPress() is InteractOnButtonPressComponent buttonPress)
        {
            // Entities that do not highlight on range are left untouched.
            if (buttonPress.HighlightOnRange)
            {
                interacted.SetInteractOnButtonPress(buttonPress.WithHighlight(false));
                interacted.RemoveHighlight();
            }
        }
    }
}
