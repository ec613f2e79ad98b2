/*
 * Runs once at runtime: it freezes the player, turns on camera follow and signals its own entity
 * with an enter animation event and an interact message. It then moves the player to the anchor
 * named by _targetAnchor and, on arrival, plays the entity's situation under a cinematic border if
 * the player has dialogue for it.
 */
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Attributes;
using Murder.Components;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Components;
using Road.Services;
using System.Collections.Immutable;
using System.Numerics;

namespace Road.StateMachines;

// Small cutscene that moves the player to a target position and plays its dialogue once it arrives.
[RuntimeOnly]
public class MoveFromEntranceStateMachine : CutsceneStateMachine
{
    [ShowInEditor]
    private readonly string _targetAnchor = "MoveTo";

    public MoveFromEntranceStateMachine()
    {
        State(DoScene);
    }

    public IEnumerator<Wait> DoScene()
    {
        using var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);

        World.GetUniqueEntityCameraFollow().SetCameraFollow(true);

        Entity.SendAnimationEventMessage("enter");
        Entity.SendInteractMessage();

        Vector2 target = CinematicServices.GetAnchorPosition(Entity, _targetAnchor);

        Entity player = World.GetUniqueEntityPlayer();
        player.SetMoveTo(target);

        // Polled once per frame until RoadEntityServices reports the player stopped.
        while (RoadEntityServices.IsMoving(player))
        {
            yield return Wait.NextFrame;
        }

        var optionalSituation = Entity.TryGetSituation();
        if (optionalSituation is { } situation && DialogueServices.HasDialogue(World, player, situation))
        {
            // The border lasts only for this block, while the freeze lasts until Wait.Stop ends
            // the routine.
            using var _ = new CinematicBorder(World);

            yield return Wait.ForSeconds(0.5f);

            yield return Wait.ForRoutine(Talk(situation));
        }

        // Stops the state machine rather than looping back, so the scene plays only once.
        yield return Wait.Stop;
    }
}
