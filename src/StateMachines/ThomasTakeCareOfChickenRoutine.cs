/*
 * Walks Thomas by A* to chicken1, faces him down and switches to LookForChickens. Each pass of
 * that loop waits until he stops moving, plays a looping feed-chickens animation for a random
 * NextFloat(15, 25) seconds, clears it, then starts a path to chicken1 or chicken2 picked at
 * random. Skip clears the animation and deactivates the scraps1, scraps2 and scraps3 targets.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Services;
using Murder.Utilities;
using Road.Services;

namespace Road.StateMachines;

// Unlikely to be implemented as the chickens don't exist as npcs and there's no planned art to do this.
[Diagnostics.ImplementationStatus(Diagnostics.ImplementationStatusFlags.ImplementedButNoArt)]
public class ThomasTakeCareOfChickenRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        var thomas = FetchRequiredActor(Core.NpcId.Thomas);
        thomas.SetPathfind(FetchRequiredAnchor("chicken1"), algorithm: Murder.Core.Ai.PathfindAlgorithmKind.Astar);
        while (thomas.IsMoving())
        {
            yield return Wait.NextFrame;
        }

        yield return GoTo(LookForChickens);
    }

    protected IEnumerator<Wait> LookForChickens()
    {
        var thomas = FetchRequiredActor(Core.NpcId.Thomas);
        thomas.SetFacing(Murder.Helpers.Direction.Down);

        while (true)
        {
            // Waits out the path started at the end of the previous pass, so the animation plays
            // only once he has arrived; on the first pass he is already standing still.
            while (thomas.IsMoving())
            {
                yield return Wait.NextFrame;
            }

            AnimationOverloadProperties properties = AnimationOverloadProperties.Loop;
            EntityServices.PlayAnimationOverload(thomas, "feed-chickens", properties);

            float time = Game.Random.NextFloat(15, 25);
            yield return Wait.ForSeconds(time);

            thomas.RemoveAnimationOverload();

            System.Numerics.Vector2 destination;
            // Even odds between the two anchors, and picking chicken2 also adds Flip to
            // properties.
            if (Game.Random.Next(2) == 0)
            {
                destination = FetchRequiredAnchor("chicken1");
            }
            else
            {
                destination = FetchRequiredAnchor("chicken2");
                properties |= AnimationOverloadProperties.Flip;
            }
            thomas.SetPathfind(destination, algorithm: Murder.Core.Ai.PathfindAlgorithmKind.Astar);
        }
    }

    protected override void Skip()
    {
        var thomas = FetchRequiredActor(Core.NpcId.Thomas);
        thomas.RemoveAnimationOverload();

        // Deactivate all chickens
        var scraps = FetchRequiredTarget("scraps1");
        // Each scraps target is looked up by name and deactivated separately.
        scraps.Deactivate();

        scraps = FetchRequiredTarget("scraps2");
        scraps.Deactivate();

        scraps = FetchRequiredTarget("scraps3");
        scraps.Deactivate();
    }
}
