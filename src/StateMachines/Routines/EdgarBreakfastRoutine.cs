/*
 * Walks Edgar, fetched without activating him, to the "cook" anchor and checks each frame until he
 * stops moving. It then turns him to face up and idles forever in PrepareBreakfastAndDrinkCoffee.
 * Skip does nothing, so skipping leaves Edgar as he is.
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
    public class EdgarBreakfastRoutine : RoutineStateMachine
    {
        protected override IEnumerator<Wait> Go()
        {
            var edgar = FetchRequiredActor(NpcId.Edgar, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(Go));
            edgar.SetPathfind(FetchRequiredAnchor("cook", nameof(Go)));
            // This loop does no movement itself and only polls IsMoving once per frame.
            while (edgar.IsMoving())
            {
                yield return Wait.NextFrame;
            }
            
            edgar.SetFacing(Murder.Helpers.Direction.Up);
            yield return GoTo(PrepareBreakfastAndDrinkCoffee);
        }

        protected IEnumerator<Wait> PrepareBreakfastAndDrinkCoffee()
        {
            while(true)
            {
                yield return Wait.NextFrame;
            }
        }

        protected override void Skip()
        {
        }
    }
}
