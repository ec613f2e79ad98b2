/*
 * Walks Cosmo to the "b-sit" anchor, then snaps him onto the separate "sit" anchor with a
 * "sitting" animation overload. After that, Observe idles one frame at a time without end. In
 * Skip, the overload check decides whether he had already reached the seat, and only in that case
 * is he moved back to "b-sit", facing up-right.
 */
using System.Collections.Generic;
using Bang.StateMachines;
using Bang.Entities;
using Murder.Helpers;
using Murder.Services;
using Road.Assets;
using Road.Core;
using Road.Services;
using Road.Diagnostics;

namespace Road.StateMachines;

/// <summary>
/// Cosmo will go to an anchor called "b-sit", and then sit staring at the sea
/// </summary>
[ImplementationStatus(ImplementationStatusFlags.ImplementedButNoArt)]
public class CosmoSitAndWatchSadRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        Entity cosmo = FetchRequiredActor(NpcId.Cosmo, flags: NpcInitializeFlags.DoNotActivate);
        cosmo.SetPathfind(FetchRequiredAnchor("b-sit"));
        // Pathfinding runs over later frames, so polling each frame holds back the warp and the
        // sit pose until he has arrived.
        while (RoadEntityServices.IsMoving(cosmo))
        {
            yield return Wait.NextFrame;
        }

        // Warp to correct sitting place
        cosmo.SetPosition(FetchRequiredAnchor("sit"));
        cosmo.PlayAnimationOverload("sitting");

        yield return GoTo(Observe);
    }

    protected IEnumerator<Wait> Observe()
    {
        while(true)
        {
            yield return Wait.NextFrame;
        }
    }

    protected override void Skip()
    {
        Entity actor = FetchRequiredActor(NpcId.Cosmo, flags: NpcInitializeFlags.DoNotActivate);
        if(actor.HasAnimationOverload())
        {
            actor.SetPosition(FetchRequiredAnchor("b-sit"));
            actor.SetFacing(Direction.UpRight);
        }
        actor.RemoveAnimationOverload();
    }
}
