/*
 * Brings Gunter to the Bedroom-sit anchor, turns him left and idles forever in Stay; Skip only
 * clears his animation overload.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder.Core.Ai;
using Murder.Helpers;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Diagnostics;
using Road.Services;

namespace Road.StateMachines;


/// <summary>
/// Gunter is at the Sell Mart office
/// </summary>
[ImplementationStatus(ImplementationStatusFlags.NotImplemented)]
public class GunterAtSellMartRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        Entity gunter = FetchRequiredActor(NpcId.Gunter, ClothesKind.None, NpcInitializeFlags.DoNotActivate);

        // When HasInCamera is true he pathfinds and the loop checks IsMoving once per frame;
        // otherwise he is placed on the anchor at once.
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
    /// Never returns; it yields one frame per pass until the state machine leaves the routine.
    /// </summary>
    protected IEnumerator<Wait> Stay()
    {
        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    /// <summary>
    /// Position and facing are left as they are; only the overload is removed.
    /// </summary>
    protected override void Skip()
    {
        Entity gunter = FetchRequiredActor(NpcId.Gunter, ClothesKind.None, NpcInitializeFlags.DoNotActivate);
        gunter.RemoveAnimationOverload();
    }
}
