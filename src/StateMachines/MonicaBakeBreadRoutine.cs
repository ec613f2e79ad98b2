/*
 * Sends Monica by A* to the "bread" anchor and turns her right once she stops. It then switches to
 * Bake, which loops "baking" and yields every frame without end. Skip only removes the animation
 * override, so Monica stays wherever she is standing.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder.Core.Ai;
using Murder.Helpers;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using System.Collections.Generic;

namespace Road.StateMachines;

[ImplementationStatus(ImplementationStatusFlags.Implemented)]
public class MonicaBakeBreadRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        var monica = FetchRequiredActor(NpcId.Monica, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(Go));
        monica.SetPathfind(FetchRequiredAnchor("bread", nameof(Go)), PathfindAlgorithmKind.Astar);
        while (monica.IsMoving())
        {
            yield return Wait.NextFrame;
        }
        monica.SetFacing(Direction.Right);
        yield return GoTo(Bake);
    }

    /// <summary>
    /// Bake is reached only through GoTo after she has arrived, so "baking" never plays while she
    /// is walking.
    /// </summary>
    private IEnumerator<Wait> Bake()
    {
        var monica = FetchRequiredActor(NpcId.Monica, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(Bake));

        EntityServices.PlayAnimationOverload(monica, "baking", AnimationOverloadProperties.Loop | AnimationOverloadProperties.Persistent);

        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    protected override void Skip()
    {
        var monica = FetchRequiredActor(NpcId.Monica, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(Skip));
        monica.RemoveAnimationOverload();
    }
}
