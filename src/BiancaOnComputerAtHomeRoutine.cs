/*
 * Runs a routine for Bianca: it fetches her actor without activating it, brings her to the bedroom
 * anchor and faces her up. It then hands over to a state that waits every frame forever.
 */
using System.Collections.Generic;
using Bang.StateMachines;
using Murder.Core.Geometry;
using Murder.Diagnostics;
using Murder.Helpers;
using Road.StateMachines;
using Road.Core;
using Road.Assets;
using Road.Diagnostics;
using Road.Services;
using Murder.Core.Ai;
using Murder.Utilities;
using Bang.Entities;

namespace Road
{
    [ImplementationStatus(ImplementationStatusFlags.NotImplemented)]
    public class BiancaOnComputerAtHomeRoutine : RoutineStateMachine
    {
        public BiancaOnComputerAtHomeRoutine() : base()
        {
        }
        protected override IEnumerator<Wait> Go()
        {
            var actor = FetchRequiredActor(NpcId.Bianca, ClothesKind.None, NpcInitializeFlags.DoNotActivate);

            // Gets on her computer
            if (actor.HasInCamera())
            {
                actor.SetPathfind(end: FetchRequiredAnchor("bedroom"), PathfindAlgorithmKind.Noclip);

                while (actor.IsMoving())
                {
                    yield return Wait.NextFrame;
                }
            }
            else
            {
                actor.SetGlobalPosition(position: FetchRequiredAnchor("bedroom"));
            }

            actor.SetFacing(Direction.Up);

            yield return GoTo(OnComputer);
        }
        protected IEnumerator<Wait> OnComputer()
        {
            // Loops one frame at a time with no exit, so the routine stays in this state.
            while (true)
            {
                yield return Wait.NextFrame;
            }
        }
        protected override void Skip()
        {
        }
    }
}
