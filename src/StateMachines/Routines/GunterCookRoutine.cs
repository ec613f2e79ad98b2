/*
 * Dresses Gunter in casual clothes and walks him to the "cook" anchor, waiting until he stops
 * moving. It then faces him up and idles forever in WaitForCooking. Skip fetches Gunter again and
 * only switches him to work clothes, without moving him.
 */
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Road.Assets;
using Road.Core;
using Road.Diagnostics;
using Murder.Services;
using Road.Services;
using System.Collections.Generic;
using Bang.Entities;

namespace Road.StateMachines.Routines
{
    [ImplementationStatus(ImplementationStatusFlags.ImplementedButNoArt)]
    public class GunterCookRoutine : RoutineStateMachine
    {
        protected override IEnumerator<Wait> Go()
        {
            var gunter = FetchRequiredActor(NpcId.Gunter, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(Go));
            // The casual clothes are applied only on this played-out path. Skip sets work clothes
            // instead.
            gunter.SwitchNpcClothes(World, NpcId.Gunter, ClothesKind.Casual);
            gunter.SetPathfind(FetchRequiredAnchor("cook", nameof(Go)));
            while (gunter.IsMoving())
            {
                yield return Wait.NextFrame;
            }
            
            gunter.SetFacing(Murder.Helpers.Direction.Up);
            yield return GoTo(WaitForCooking);
        }

        protected IEnumerator<Wait> WaitForCooking()
        {
            while(true)
            {
                yield return Wait.NextFrame;
            }
        }

        protected override void Skip()
        {
            RoadEntityServices.SwitchNpcClothes(FetchRequiredActor(NpcId.Gunter, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(Skip)), World, NpcId.Gunter, ClothesKind.Work);
        }
    }
}
