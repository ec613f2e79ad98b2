/*
 * Teleports the player out of an area they linger in. WaitInArea requires the player to stay
 * inside continuously for more than half a second; leaving resets the timer. Teleport freezes the
 * player under a cinematic border and plays "disappear". It moves the player to the "appear"
 * anchor facing up, plays "appear", and returns to WaitInArea so the area keeps guarding. Each
 * animation wait times out after 2 seconds.
 */
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Road.Services;
using System.Numerics;

namespace Road.StateMachines
{
    public class TeleportOnTrespassStateMachine : CutsceneStateMachine
    {
        public TeleportOnTrespassStateMachine()
        {
            State(WaitInArea);
        }

        private System.Collections.Generic.IEnumerator<Wait> WaitInArea()
        {
            // First wait for the player to walk around the area to prevent unintentional teleports.
            float playerEnteredAt = -1;
            while (true)
            {
                if (Entity.HasPlayerInside())
                {
                    if (playerEnteredAt == -1)
                    {
                        playerEnteredAt = Game.Now;
                    }

                    // Example: entering at 3.0 breaks on the first frame after 3.5.
                    if (Game.Now > playerEnteredAt + 0.5f)
                    {
                        break;
                    }
                }
                else
                {
                    playerEnteredAt = -1;
                }

                yield return Wait.NextFrame;
            }

            yield return GoTo(Teleport);
        }

        private System.Collections.Generic.IEnumerator<Wait> Teleport()
        {
            var player = World.GetUniqueEntityPlayer();

            // Both scopes are released when this routine finishes, ending the freeze and the
            // border.
            using var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);
            using var border = new CinematicBorder(World);

            EntityServices.PlayAnimationOverload(player, "disappear", AnimationOverloadProperties.IgnoreFacing);
            yield return Wait.ForMessage<AnimationCompleteMessage>(player, 2);

            player.SetGlobalPosition(FetchRequiredAnchor("appear", nameof(Teleport)));
            player.SetFacing(Murder.Helpers.Direction.Up);

            EntityServices.PlayAnimationOverload(player, "appear", AnimationOverloadProperties.IgnoreFacing);
            yield return Wait.ForMessage<AnimationCompleteMessage>(player, 2);

            yield return GoTo(WaitInArea);
        }
    }
}
