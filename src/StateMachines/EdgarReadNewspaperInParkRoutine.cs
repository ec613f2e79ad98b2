/*
 * Sends Edgar along an A* path to the "newspaper" anchor, then switches to Read. Read plays his
 * "read" animation overload and afterwards only yields frames, so the routine stays in Read until
 * stopped or skipped. Skip removes the overload.
 */
using System.Collections.Generic;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Core.Ai;
using Murder.Core.Geometry;
using Murder.Diagnostics;
using Murder.Serialization;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using Road.Systems;

#nullable enable
namespace Road.StateMachines;

[ImplementationStatus(ImplementationStatusFlags.Implemented)]
public class EdgarReadNewspaperInParkRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        Entity actor = FetchRequiredActor(NpcId.Edgar, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(Go));

        actor.SetPathfind(FetchRequiredAnchor("newspaper", nameof(Go)), PathfindAlgorithmKind.Astar);
        while (actor.IsMoving())
            yield return Wait.NextFrame;
        
        yield return GoTo(Read);
    }

    protected IEnumerator<Wait> Read()
    {
        // The overload is set a single time, on entering Read; the loop below only yields frames
        // and never replays it.
        EntityServices.PlayAnimationOverload(FetchRequiredActor(NpcId.Edgar, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(Read)), "read", AnimationOverloadProperties.PauseUntilComplete, 0, null);
        
        while (true)
            yield return Wait.NextFrame;
    }

    protected override void Skip()
    {
        // Only the animation overload is undone; Edgar's position is not changed here.
        FetchRequiredActor(NpcId.Edgar, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(Skip)).RemoveAnimationOverload();
    }
}
