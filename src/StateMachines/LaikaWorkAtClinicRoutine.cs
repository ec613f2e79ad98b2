/*
 * Runs Laika's clinic shift as an endless loop of idle activities. Go marks her interaction target
 * to skip all talk, walks her to "work-1" and faces her up. After that, each frame checks whether
 * she has a Busy component, and nothing happens while she does. When she is free, it stands her up
 * from any seat, clears the animation override and rolls one of four activities. Each activity
 * walks her to an anchor, checks Busy again and, if she is still free, holds a pose for 30
 * seconds. Skip only clears the animation and places her at "work-1".
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Core.Ai;
using Murder.Helpers;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using System.Collections.Generic;
using System.Numerics;

namespace Road.StateMachines;

[ImplementationStatus(ImplementationStatusFlags.ImplementedButNoArt)]
public class LaikaWorkAtClinicRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        var laika = FetchRequiredActor(NpcId.Laika, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(Go));

        laika.InteractionTarget().SetSkipAllTalk();

        laika.SetPathfind(FetchRequiredAnchor("work-1", nameof(Go)), PathfindAlgorithmKind.Astar);
        while (laika.IsMoving())
        {
            yield return Wait.NextFrame;
        }
        laika.SetFacing(Direction.Up);

        while (true)
        {
            yield return Wait.NextFrame;
            // Any frame where Busy is present skips this whole block, so a new activity starts
            // only when she is free.
            if (!laika.HasBusy())
            {
                // IsSitting can only be left over from case 0. Moving her to "work-bored-before"
                // first means the next pathfind starts from there rather than from the seat
                // anchor.
                if (laika.HasIsSitting())
                {
                    laika.SetPosition(FetchRequiredAnchor("work-bored-before", nameof(Go)));
                    laika.SetFacing(Direction.Down);
                    laika.RemoveIsSitting();
                }

                laika.RemoveAnimationOverload();

                // Next(4) yields 0 to 3, one for each case below. For example, a roll of 2 sends
                // her to "work-2" to loop "experiment_1".
                switch (Game.Random.Next(4))
                {
                    case 0:
                        {
                            // The bored sit: a direct path to "work-bored-before", then facing up,
                            // then a half-second pause, then seating her on "work-bored".
                            laika.SetPathfind(FetchRequiredAnchor("work-bored-before", nameof(Go)), PathfindAlgorithmKind.Direct);
                            while (laika.IsMoving())
                            {
                                yield return Wait.NextFrame;
                            }
                            // Busy is checked after the walk and again after the pause. If it
                            // appears at either point, the case ends early and the outer loop
                            // waits until she is free.
                            if (!laika.HasBusy())
                            {
                                laika.SetFacing(Direction.Up);

                                yield return Wait.ForSeconds(0.5f);

                                if (!laika.HasBusy())
                                {
                                    // Setting IsSitting makes the next pass of the outer loop lift
                                    // her off the seat first. Busy is not checked during the
                                    // 30-second hold.
                                    laika.SetIsSitting();
                                    laika.SetFacing(Direction.Down);

                                    laika.SetPosition(FetchRequiredAnchor("work-bored", nameof(Go)));
                                    laika.PlayAnimationOverload("sit_se", AnimationOverloadProperties.Loop | AnimationOverloadProperties.Persistent);

                                    // STAY HERE
                                    yield return Wait.ForSeconds(30);
                                }
                            }
                            break;
                        }
                    case 1:
                        {
                            // Cases 1 to 3 differ only in the anchor: "work-1", "work-2" or
                            // "work-3".
                            laika.SetPathfind(FetchRequiredAnchor("work-1", nameof(Go)), PathfindAlgorithmKind.Astar);
                            while (laika.IsMoving())
                            {
                                yield return Wait.NextFrame;
                            }
                            if (!laika.HasBusy())
                            {
                                laika.SetFacing(Direction.Up);
                                laika.PlayAnimationOverload("experiment_1", AnimationOverloadProperties.Loop | AnimationOverloadProperties.Persistent);

                                // STAY HERE
                                yield return Wait.ForSeconds(30);
                            }
                            break;
                        }
                    case 2:
                        {
                            laika.SetPathfind(FetchRequiredAnchor("work-2", nameof(Go)), PathfindAlgorithmKind.Astar);
                            while (laika.IsMoving())
                            {
                                yield return Wait.NextFrame;
                            }
                            if (!laika.HasBusy())
                            {
                                laika.SetFacing(Direction.Up);
                                laika.PlayAnimationOverload("experiment_1", AnimationOverloadProperties.Loop | AnimationOverloadProperties.Persistent);

                                // STAY HERE
                                yield return Wait.ForSeconds(30);
                            }
                            break;
                        }
                    case 3:
                        {
                            laika.SetPathfind(FetchRequiredAnchor("work-3", nameof(Go)), PathfindAlgorithmKind.Astar);
                            while (laika.IsMoving())
                            {
                                yield return Wait.NextFrame;
                            }
                            if (!laika.HasBusy())
                            {
                                laika.SetFacing(Direction.Up);
                                laika.PlayAnimationOverload("experiment_1", AnimationOverloadProperties.Loop | AnimationOverloadProperties.Persistent);

                                // STAY HERE
                                yield return Wait.ForSeconds(30);
                            }
                            break;
                        }
                }

                yield return Wait.NextFrame;
            }
        }
    }

    protected override void Skip()
    {
        var laika = FetchRequiredActor(NpcId.Laika, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(Skip));
        laika.RemoveAnimationOverload();
        laika.SetPosition(FetchRequiredAnchor("work-1", nameof(Skip)));
    }
}
