/*
 * Walks Gunter to g1 with A* when he is in camera. Stay then starts his looping study_se overload
 * and a drop-shadow override and idles. Skip is empty, so nothing set here is undone by it.
 */
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Core.Ai;
using Murder.Core.Geometry;
using Murder.Helpers;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Diagnostics;
using Road.Services;

namespace Road.StateMachines;

public class GunterReadInsideLighthouseRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        Entity gunter = FetchRequiredActor(NpcId.Gunter, ClothesKind.None, NpcInitializeFlags.DoNotActivate);
        // There is no else branch; the position below is set on either path.
        if (gunter.HasInCamera())
        {
            gunter.SetPathfind(FetchRequiredAnchor("g1"), PathfindAlgorithmKind.Astar);

            // Wait until we arrive
            while (gunter.IsMoving())
            {
                yield return Wait.NextFrame;
            }
        }

        // Snaps Gunter onto g1 after the walk, or teleports him there when he was not in camera.
        gunter.SetPosition(FetchRequiredAnchor("g1"));
        yield return GoTo(Stay);
    }

    /// <summary>
    /// Unlike the other routines, the animation and shadow override are applied on entering Stay
    /// rather than in Go.
    /// </summary>
    protected IEnumerator<Wait> Stay()
    {
        Entity gunter = FetchRequiredActor(NpcId.Gunter, ClothesKind.None, NpcInitializeFlags.DoNotActivate);

        gunter.PlayAnimationOverload("study_se", AnimationOverloadProperties.IgnoreProgress | AnimationOverloadProperties.Loop, 0);
        // Shadow offset of (-2, -5) while he reads.
        gunter.SetOverrideDropShadow(new Point(-2, -5));

        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    protected override void Skip()
    {
    }
}
