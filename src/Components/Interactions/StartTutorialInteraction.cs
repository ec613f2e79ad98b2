/*
 * Interaction that requests a tutorial through SaveServices, using the Sword tutorial by default.
 */
using Bang.Entities;
using Bang.Interactions;
using Road.Core.Blackboards;
using Road.Services;
using Bang;

namespace Road.Components.Interactions;

public readonly struct StartTutorialInteraction : IInteraction
{
    public readonly Tutorial Tutorial = Tutorial.Sword;

    public readonly bool Force = false;

    public StartTutorialInteraction()
    {        
    }
    
    public void Interact(World world, Entity interactor, Entity interacted)
    {
        // When Force is set, the tutorial is reset before it is requested; otherwise it is only
        // requested.
        if (Force)
        {
            SaveServices.ResetTutorial(Tutorial);
        }

        SaveServices.RequestTutorial(Tutorial, true);
    }
}
