/*
 * After the first interaction, waits each frame until this entity is out of camera. It then turns
 * the Guide target's Interaction child into an empty bench by removing its button-press
 * interaction and playing the empty_bench animation.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Services;
using System.Collections.Generic;

namespace Road.StateMachines;

public class MakeGuideDisappearAfterSeeing : StateMachine
{

    public MakeGuideDisappearAfterSeeing()
    {
        State(WaitForInteraction);
    }


    public IEnumerator<Wait> WaitForInteraction()
    {
        // Wait until we interact with the machine
        yield return Wait.ForMessage<InteractMessage>();
        yield return GoTo(DisappearWhenOffCamera);
    }

    public IEnumerator<Wait> DisappearWhenOffCamera()
    {
        // Wait until guide is off the camera
        while (Entity.HasInCamera())
        {
            yield return Wait.NextFrame;
        }

        // This is null if either the Guide target or its Interaction child is missing; in that
        // case an error is logged and nothing changes.
        var guideReference = Entity.FetchTarget(World, "Guide")?.TryFetchChild("Interaction");

        if (guideReference == null)
        {
            GameLogger.Error("Unable to fetch guide reference to disappear");
            yield break;
        }

        // Remove interaction
        guideReference.RemoveInteractOnButtonPress();

        // Play the empty bench animation
        guideReference.PlaySpriteAnimation("empty_bench");
    }
}
