/*
 * Routine that loops Tigela forever between sleeping and playing. She pathfinds to "sleep", plays
 * a looping sleep animation for 25 seconds with IsTigelaSleeping set, then clears it and waits 2
 * seconds. Then she walks to "play", meows for 15 seconds and plays for 10 seconds before a final
 * 2 second pause. One cycle takes 54 seconds plus walking time. Skip removes the animation and
 * clears the sleeping flag.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder.Core.Ai;
using Murder.Services;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using System.Collections.Generic;

namespace Road.StateMachines
{
    [ImplementationStatus(ImplementationStatusFlags.Implemented)]
    public class TigelaSleepAndPlayMiddleOfHouseRoutine: RoutineStateMachine
    {
        protected override IEnumerator<Wait> Go()
        {

            var tigela = FetchRequiredActor(NpcId.Tigela, flags: NpcInitializeFlags.DoNotActivate);
            // Drops any overload left by an earlier routine before she starts walking.
            tigela.RemoveAnimationOverload();

            while (true)
            {
                // Go sleep
                tigela.SetPathfind(FetchRequiredAnchor("sleep"), PathfindAlgorithmKind.Astar);
                while (tigela.IsMoving())
                    yield return Wait.NextFrame;
                // The flag is true only while she is at the sleep anchor, not while she walks
                // there.
                SaveServices.SetGameplayValue("IsTigelaSleeping", true);

                EntityServices.PlayAnimationOverload(tigela, "sleeping", AnimationOverloadProperties.Interruptable | AnimationOverloadProperties.Loop);
                yield return Wait.ForSeconds(25f);
                SaveServices.SetGameplayValue("IsTigelaSleeping", false);
                tigela.RemoveAnimationOverload();

                yield return Wait.ForSeconds(2f);

                // Go play
                tigela.SetPathfind(FetchRequiredAnchor("play"), PathfindAlgorithmKind.Astar);
                while (tigela.IsMoving())
                    yield return Wait.NextFrame;

                EntityServices.PlayAnimationOverload(tigela, "meow", AnimationOverloadProperties.Interruptable | AnimationOverloadProperties.Loop);
                yield return Wait.ForSeconds(15f);

                EntityServices.PlayAnimationOverload(tigela, "play", AnimationOverloadProperties.Interruptable | AnimationOverloadProperties.Loop);
                yield return Wait.ForSeconds(10);

                tigela.RemoveAnimationOverload();
                yield return Wait.ForSeconds(2f);
            }
        }
        protected override void Skip()
        {
            var tigela = FetchRequiredActor(NpcId.Tigela, flags: NpcInitializeFlags.DoNotActivate);
            tigela.RemoveAnimationOverload();

            // Clears the flag here too, since skipping during the 25 second sleep would otherwise
            // leave it true.
            SaveServices.SetGameplayValue("IsTigelaSleeping", false);
        }
    }
}
