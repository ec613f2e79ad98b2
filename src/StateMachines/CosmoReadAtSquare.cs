/*
 * Deactivates the bench's "Sit left" and "Sit right" children, then moves Cosmo straight to
 * "b-Read" with the Direct algorithm and faces him up. In Study it plays the "reading" overload,
 * places him at the "Read" anchor, and stays there without end. Skip turns the sit children back
 * on and, only if Cosmo has an animation overload, returns him to "b-Read", clears the overload
 * and faces him down.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Core.Ai;
using Murder.Helpers;
using Murder.Services;
using Road.Assets;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using System.Collections.Generic;

namespace Road.StateMachines
{
    [ImplementationStatus(ImplementationStatusFlags.Implemented)]
    public class CosmoReadAtSquare : RoutineStateMachine
    {
        protected override IEnumerator<Wait> Go()
        {
            // disable the sit components from the bench to avoid issues with the interaction blocking his spot
            Entity bench = FetchRequiredTarget("bench", nameof(Go));
            // The null-conditional call leaves things as they are when a bench has no child by
            // this name.
            bench.TryFetchChild("Sit left")?.Deactivate();
            bench.TryFetchChild("Sit right")?.Deactivate();

            Entity cosmo = FetchRequiredActor(NpcId.Cosmo, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(Go));

            cosmo.SetPathfind(FetchRequiredAnchor("b-Read", nameof(Go)), PathfindAlgorithmKind.Direct);
            while (cosmo.IsMoving())
            {
                yield return Wait.NextFrame;
            }
            
            cosmo.SetFacing(Direction.Up);
            
            yield return GoTo(Study);
        }

        protected IEnumerator<Wait> Study()
        {
            Entity cosmo = FetchRequiredActor(NpcId.Cosmo, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(Study));
            cosmo.PlayAnimationOverload("reading", AnimationOverloadProperties.OverridePrevious, 10);
            // The final spot is "Read", not the "b-Read" anchor he walked to, so he is placed
            // there directly.
            cosmo.SetPosition(FetchRequiredAnchor("Read", nameof(Study)));

            while (true)
            {                                    
                yield return Wait.NextFrame;
            }
        }

        protected override void Skip()
        {
            Entity bench = FetchRequiredTarget("bench", nameof(Skip));
            bench.TryFetchChild("Sit left")?.Activate();
            bench.TryFetchChild("Sit right")?.Activate();
            
            Entity cosmo = FetchRequiredActor(NpcId.Cosmo, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(Skip));
            // The overload is taken as the sign that Study ran; if Go was cut short, Cosmo keeps
            // his current position and facing.
            if (cosmo.HasAnimationOverload())
            {
                cosmo.SetPosition(FetchRequiredAnchor("b-Read", nameof(Skip)));
                cosmo.RemoveAnimationOverload();
                cosmo.SetFacing(Direction.Down);
            }
        }
    }
}
