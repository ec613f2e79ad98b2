/*
 * Loops on interact messages. Each interaction freezes the player and shows cinematic borders,
 * plays the first dialogue after half a second, and then walks the player to the "back" anchor.
 * Both effects are released only when that move ends, and it then listens again.
 */
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Core.Geometry;
using Murder.Messages;
using Murder.Diagnostics;
using Murder.Assets;
using Murder.Utilities;
using Road.Services;
using Murder.Services;

namespace Road.StateMachines;

public class OffLimitsMapStateMachine : CutsceneStateMachine
{
    public OffLimitsMapStateMachine()
    {
        State(WaitUntilInteracted);
    }

    protected IEnumerator<Wait> WaitUntilInteracted()
    {
        while(true)
        {
            yield return Wait.ForMessage<InteractMessage>();

            // Both usings end with this block, after the player stops moving, so the freeze and
            // borders cover the whole push-back.
            using (var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer))
            using (var border = new CinematicBorder(World))
            {
                yield return Wait.ForSeconds(0.5f);
                
                yield return Wait.ForRoutine(Talk(_dialogs[0]));

                if(World.TryGetUniqueEntityPlayer() is Entity player)
                {
                    player.SetMoveTo(FetchRequiredAnchor("back", nameof(WaitUntilInteracted)));

                    // Wait until player reaches back anchor
                    while (player.IsMoving())
                    {
                        yield return Wait.NextFrame;
                    }
                }
            }

            // One frame passes before the next wait for interaction.
            yield return Wait.NextFrame;
        }
    }
}
