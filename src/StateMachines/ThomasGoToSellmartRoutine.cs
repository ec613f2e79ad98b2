/*
 * Sends Thomas by A* to the outside anchor, faces him up and switches to Shop. Shop loops until
 * stopped: walk to a randomly picked check anchor, face a matching direction, pause, play a
 * thinking animation, then wait before the next pick. Skip puts him back outside facing down with
 * no animation.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Diagnostics;
using Murder.Services;
using Road.Services;

namespace Road.StateMachines;

[Diagnostics.ImplementationStatus(Diagnostics.ImplementationStatusFlags.Implemented)]
public class ThomasGoToSellmartRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        // Go to the supermarket
        var actor = FetchRequiredActor(Core.NpcId.Thomas);
        actor.SetPathfind(FetchRequiredAnchor("outside"), algorithm: Murder.Core.Ai.PathfindAlgorithmKind.Astar);
        
        while (actor.IsMoving())
        {
            yield return Wait.NextFrame;
        }
        
        actor.SetFacing(Murder.Helpers.Direction.Up);

        yield return GoTo(Shop);
    }

    protected IEnumerator<Wait> Shop()
    {
        var actor = FetchRequiredActor(Core.NpcId.Thomas);

        var target = Murder.Helpers.Direction.Up;

        while (true)
        {
            string sequence;
            // Any result other than 1 or 2 lands on default, which shares the case 3 body, so
            // check-3 covers every remaining value, including 0.
            switch (Game.Random.Next(4))
            {
                case 1:
                    sequence = "check-1";
                    target = Murder.Helpers.Direction.Right;
                    break;

                case 2:
                    sequence = "check-2";
                    target = Murder.Helpers.Direction.Left;
                    break;
                
                default:
                case 3:
                    sequence = "check-3";
                    target = Murder.Helpers.Direction.Left;
                    break;
            }

            actor.SetPathfind(FetchRequiredAnchor(sequence), algorithm: Murder.Core.Ai.PathfindAlgorithmKind.Astar);

            while (actor.IsMoving())
            {
                yield return Wait.NextFrame;
            }

            actor.SetFacing(target);
            // Pauses for a random whole number of seconds drawn from Next(1, 5) before the
            // animation starts.
            yield return Wait.ForSeconds(Game.Random.Next(1, 5));

            AnimationOverloadProperties properties = AnimationOverloadProperties.FrameInFPS;
            // Facing left is shown by mirroring the animation, so both check-2 and check-3 play it
            // flipped.
            if (target == Murder.Helpers.Direction.Left)
            {
                properties |= AnimationOverloadProperties.Flip;
            }

            // Animation
            EntityServices.PlayAnimationOverload(actor, "think_e", properties);

            yield return Wait.ForSeconds(Game.Random.Next(10, 20));
        }
    }

    /// <summary>
    /// Leaves Thomas at the outside anchor facing down. StopMoving cancels any path in progress
    /// before SetPosition moves him there directly instead of walking.
    /// </summary>
    protected override void Skip()
    {
        var actor = FetchRequiredActor(Core.NpcId.Thomas);
        
        actor.StopMoving();
        actor.SetPosition(FetchRequiredAnchor("outside"));
        actor.SetFacing(Murder.Helpers.Direction.Down);
        actor.RemoveAnimationOverload();
    }
}
