/*
 * Sends either a release message or a button message to the interacted entity, chosen by Release;
 * nothing is sent without an interactor or an interacted entity.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Murder.Attributes;
using Road.Components;

namespace Road.Interactions;

public readonly struct PressButtonInteraction : IInteraction
{
    [Tooltip("Whether this interaction should force a release")]
    public readonly bool Release = false;

    public PressButtonInteraction() { }

    public void Interact(World world, Entity interactor, Entity? interacted)
    {
        if (interactor is null)
        {
            return;
        }

        if (Release)
        {
            interacted?.SendReleaseMessage();
        }
        else
        {
            interacted?.SendButtonMessage();
        }        
    }
}
