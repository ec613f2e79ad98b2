/*
 * Releases a boat. The interacted entity's id target must name a cutscene entity with an anchor
 * "0". The boat then runs a coroutine that drives it to that anchor, fades it out and destroys it.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;
using Murder;
using Murder.Diagnostics;
using Murder.Services;
using Road.Services;
using System.Collections.Generic;
using System.Numerics;

namespace Road.Interactions;

public readonly struct ReleaseBoatInteraction : IInteraction
{
    public void Interact(World world, Entity interactor, Entity? interacted)
    {
        // A missing id target and a missing target entity both log a warning and return, so the
        // boat is not moved without a destination.
        if (interacted?.TryGetIdTarget()?.Target is not int targetEntity ||
            world.TryGetEntity(targetEntity) is not Entity targetCutscene)
        {
            GameLogger.Warning($"Missing target when releasing boat.");
            return;
        }

        if (CinematicServices.TryGetAnchorPosition(targetCutscene, "0") is not Vector2 cutscenePosition)
        {
            GameLogger.Warning($"Missing cutscene interaction on releasing boat!");
            return;
        }

        CoroutineServices.RunCoroutine(world, DoBoatMovement(interacted, cutscenePosition));
    }

    private static IEnumerator<Wait> DoBoatMovement(Entity boat, Vector2 moveToPosition)
    {
        const float AGENT_BASE_RANGE = 60;
        const float AGENT_BASE_SPEED = 40;


        // Agent settings plus a move-to order send the boat toward the anchor, and removing
        // button-press interaction stops it from being released again.
        boat.SetAgent(AGENT_BASE_RANGE, AGENT_BASE_SPEED);
        boat.SetMoveTo(moveToPosition);
        boat.RemoveInteractOnButtonPress();

        boat.PlaySpriteAnimation("boat-free");

        yield return Wait.ForSeconds(5);

        // Alpha drops by the frame's delta time each frame. After the 5-second wait, the fade from
        // 1 to 0.1 therefore takes about 0.9 seconds before the boat is destroyed.
        float alpha = 1;
        while (alpha > 0.1f)
        {
            alpha -= Game.DeltaTime;
            boat.SetAlpha(alpha);
            yield return Wait.NextFrame;
        }

        boat.Destroy();

        yield return Wait.Stop;
    }

}
