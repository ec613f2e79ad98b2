/*
 * Brings Gunter to the Bedroom-sit anchor facing left and idles in Stay; Skip only clears the
 * animation overload.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder.Helpers;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Diagnostics;
using Road.Services;

namespace Road.StateMachines;


[ImplementationStatus(ImplementationStatusFlags.NotImplemented)]
public class GunterSwimmingPoolRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        Entity gunter = FetchRequiredActor(NpcId.Gunter, ClothesKind.None, NpcInitializeFlags.DoNotActivate);

        // Walks when in camera, polling IsMoving per frame; otherwise he is placed directly.
        if (gunter.HasInCamera())
        {
            gunter.SetPathfind(FetchRequiredAnchor("Bedroom-sit"));
            while (gunter.IsMoving())
            {
                yield return Wait.NextFrame;
            }
        }
        else
        {
            gunter.SetGlobalPosition(FetchRequiredAnchor("Bedroom-sit"));
        }

        gunter.SetFacing(Direction.Left);

        yield return GoTo(Stay);
    }

    /// <summary>
    /// Endless one-frame loop that keeps the routine alive.
    /// </summary>
    protected IEnumerator<Wait> Stay()
    {
        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    /// <summary>
    /// Leaves position and facing unchanged.
    /// </summary>
    protected override void Skip()
    {
        Entity gunter = FetchRequiredActor(NpcId.Gunter, ClothesKind.None, NpcInitializeFlags.DoNotActivate);
        gunter.RemoveAnimationOverload();
    }
}
