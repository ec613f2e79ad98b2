/*
 * Marks a tutorial as completed through SaveServices. It can first check that the save's tutorial
 * blackboard has that tutorial requested.
 */
using Bang.Entities;
using Bang.Interactions;
using Murder.Diagnostics;
using Murder.Utilities;
using Road.Core.Blackboards;
using Road.Services;
using System.Collections.Immutable;

namespace Road.Interactions;

public readonly struct CompleteTutorialInteraction : IInteraction
{
    public readonly Tutorial Tutorial;

    public readonly bool OnlyIfRequested;

    public CompleteTutorialInteraction(Tutorial tutorial)
    {
        // The constructor leaves OnlyIfRequested false, so by default completion happens without
        // any check.
        OnlyIfRequested = false;
        Tutorial = tutorial;
    }

    public void Interact(Bang.World world, Entity interactor, Entity interacted)
    {
        var save = SaveServices.GetOrCreateSave();
        if (OnlyIfRequested)
        {
            // When the gate is on and the tutorial was never requested, the save is fetched but
            // nothing is completed.
            if (!save.TutorialBlackboard.IsRequested(Tutorial))
            {
                return;
            }
        }

        SaveServices.CompleteTutorial(Tutorial, true);
    }
}
