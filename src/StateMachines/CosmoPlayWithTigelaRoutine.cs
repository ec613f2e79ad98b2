/*
 * Walks Cosmo to the "Play" anchor and turns him down-right, then right one second later, and
 * starts his "tigela_play" overload. After another second Tigela walks to "Play_tigela", waits one
 * more second, and starts her "play" overload. Play then only yields frames, which holds both
 * poses. Skip removes both actors' animation overloads but leaves their positions as they are.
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
    public class CosmoPlayWithTigelaRoutine : RoutineStateMachine
    {
        protected override IEnumerator<Wait> Go()
        {
            Entity cosmo = FetchRequiredActor(NpcId.Cosmo, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(Go));

            cosmo.SetPathfind(FetchRequiredAnchor("Play", nameof(Go)), PathfindAlgorithmKind.Astar);

            while (cosmo.IsMoving())
            {
                yield return Wait.NextFrame;
            }

            cosmo.SetFacing(Direction.DownRight);
            yield return Wait.ForSeconds(1);
            cosmo.SetFacing(Direction.Right);
            cosmo.SetAnimationOverload("tigela_play", true, true);
            yield return Wait.ForSeconds(1);
            
            // Tigela is fetched only after Cosmo's pose is set, so she starts walking about one
            // second after his animation begins.
            Entity tigela = FetchRequiredActor(NpcId.Tigela, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(Go));

            tigela.SetPathfind(FetchRequiredAnchor("Play_tigela", nameof(Go)), PathfindAlgorithmKind.Astar);

            while (tigela.IsMoving())
            {
                yield return Wait.NextFrame;
            }

            yield return Wait.ForSeconds(1);
            
            tigela.SetAnimationOverload("play", true, true);

            yield return GoTo(Play);
        }

        protected IEnumerator<Wait> Play()
        {
            while (true)
            {
                yield return Wait.NextFrame;
            }
        }

        protected override void Skip()
        {
            // Removes the overloads that Go set on both actors; positions and facing are left
            // unchanged.
            FetchRequiredActor(NpcId.Cosmo, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(Skip)).RemoveAnimationOverload();
            FetchRequiredActor(NpcId.Tigela, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(Skip)).RemoveAnimationOverload();
        }
    }
}
