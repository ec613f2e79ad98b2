/*
 * Lets the player climb a ladder region. After a one-second start delay, Idle polls each frame for
 * the player standing inside the region while holding an impulse toward the ladder: Up from below
 * or Down from above, for more than a quarter second. ClimbLadder then eases the player onto the
 * near end, moves them with vertical input until ClimbingLadderShouldEnd reports they passed
 * either end, restores them and returns to Idle. The ends come from the "top-climb" and
 * "bottom-climb" children, and each falls back to the player's starting position.
 */
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Serialization;
using Murder.Services;
using Murder.Utilities;
using Road.Core;
using Road.Services;
using System.Numerics;

namespace Road.StateMachines
{
    public class LadderStateMachine : StateMachine
    {
        public LadderStateMachine()
        {
            State(FirstTimeSet);
        }

        private IEnumerator<Wait> FirstTimeSet()
        {
            // don't ask
            yield return Wait.ForSeconds(1f);
            yield return GoTo(Idle);
        }

        private IEnumerator<Wait> Idle()
        {
            // we must delay the player being on the region for a bit
            var startedWaitingForImpulse = -1f;

            var position = Entity.GetPosition().ToVector2();
            while (true)
            {
                if (Entity.HasPlayerInside())
                {
                    var player = World.TryGetUniqueEntityPlayer();
                    // Frames without an impulse direction leave the timer untouched.
                    if (player?.TryGetAgentImpulse() is { Direction: {} direction})
                    {
                        // Check if we have inputs and stuff
                        var isPlayerBelow = player.GetPosition().Y - position.Y > 0;
                        if (isPlayerBelow && direction == Direction.Up)
                        {
                            if (startedWaitingForImpulse == -1)
                            {
                                startedWaitingForImpulse = Game.Now;
                            }
                            else if (Game.Now - startedWaitingForImpulse > 0.25f)
                            {
                                break;
                            }
                        }
                        else if (!isPlayerBelow && direction == Direction.Down)
                        {
                            
                            if (startedWaitingForImpulse == -1)
                            {
                                startedWaitingForImpulse = Game.Now;
                            }
                            else if (Game.Now - startedWaitingForImpulse > 0.25f)
                            {
                                break;
                            }
                        }
                    }
                }
                else
                {
                    startedWaitingForImpulse = -1f;
                }

                yield return Wait.NextFrame;
            }

            yield return GoTo(ClimbLadder);
        }

        private IEnumerator<Wait> ClimbLadder()
        {
            var position = Entity.GetPosition().ToVector2();

            var player = World.TryGetUniqueEntityPlayer();
            // Without a player there is nothing to move, so the machine goes back to Idle. The
            // yield break stops this coroutine after the GoTo.
            if (player == null)
            {
                yield return GoTo(Idle);
                yield break;
            }

            var playerPosition = player.GetPosition().ToVector2();
            var isPlayerBelow = playerPosition.Y - position.Y > 0;

            // Check where is the top and where is the bottom
            Vector2 top = Entity.TryFetchChild("top-climb")?.GetGlobalPositionIfValid() ?? playerPosition;
            Vector2 bottom = Entity.TryFetchChild("bottom-climb")?.GetGlobalPositionIfValid() ?? playerPosition;

            // A player below is first moved onto the bottom point and climbs up from there. A
            // player above is moved onto the top point.
            var destination = isPlayerBelow ? bottom : top;

            LibraryServices.TryGetAnimation(PlayerAnimation.ClimbLadder);
            
            // Start cutscene
            using (var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.None))
            {
                var animationGuid = LibraryServices.TryGetAnimation(PlayerAnimation.ClimbLadder);
                player.SetFacing(Direction.Up);
                player.PlayAnimationOverload("climb", AnimationOverloadProperties.KeepSpeed | AnimationOverloadProperties.KeepTime, customSprite: animationGuid);
                player.SetSquish(Murder.Utilities.EaseKind.CubeIn, Game.Now, 0.2f, 0.15f);
                // The move takes 0.25 seconds, the same length as the wait that follows, so manual
                // climbing starts once the player is on the ladder end.
                player.SetMoveToPerfect(destination, 0.25f, Murder.Utilities.EaseKind.QuadInOut);
                yield return Wait.ForSeconds(0.25f);

                player.SetDisableDropShadow();
                // Speed 40 and the hidden drop shadow last only during the climb and are undone
                // after the loop.
                player.SetOverrideAgentSpeed(40);

                // Move the player
                while (true)
                {
                    // The end check runs before input is read, so the climb stops on the frame
                    // after the player crosses either end.
                    if (ClimbingLadderShouldEnd(player.GetPosition().ToVector2(), top, bottom))
                    {
                        break;
                    }

                    // Negative axis Y is mapped to climbing up and positive Y to climbing down.
                    // With no vertical input the overload is removed, and it is replayed once
                    // movement resumes.
                    var input = Game.Input.GetAxis(Road.Core.Input.InputAxis.Movement).Value;
                    if (input.Y < 0)
                    {
                        player.SetAgentImpulse(Direction.Up, AgentImpulseFlags.Bumped);
                        if (!player.HasAnimationOverload())
                        {
                            player.PlayAnimationOverload("climb", AnimationOverloadProperties.KeepSpeed | AnimationOverloadProperties.KeepTime, customSprite: animationGuid);
                        }
                    }
                    else if (input.Y > 0)
                    {
                        player.SetAgentImpulse(Direction.Down, AgentImpulseFlags.Bumped);
                        if (!player.HasAnimationOverload())
                        {
                            player.PlayAnimationOverload("climb", AnimationOverloadProperties.KeepSpeed | AnimationOverloadProperties.KeepTime, customSprite: animationGuid);
                        }
                    }
                    else
                    {
                        player.RemoveAnimationOverload();
                    }

                    yield return Wait.NextFrame;
                }

                player.RemoveDisableDropShadow();
                player.RemoveOverrideAgentSpeed();
                player.RemoveAnimationOverload();
                // A short landing squish with a negative amount, after the climb-only overrides
                // are cleared.
                player.SetSquish(Murder.Utilities.EaseKind.CubeIn, Game.Now, 0.1f, -0.1f);
            }

            yield return GoTo(Idle);
        }

        /// <summary>
        /// The comparisons are strict, so standing exactly on the top or bottom point does not end
        /// the climb. That is why easing the player onto an end at the start does not end it at
        /// once.
        /// </summary>
        private static bool ClimbingLadderShouldEnd(Vector2 position, Vector2 top, Vector2 bottom)
        {
            if (position.Y < top.Y)
            {
                return true;
            }
            if (position.Y > bottom.Y)
            {
                return true;
            }

            return false;
        }

    }
}
