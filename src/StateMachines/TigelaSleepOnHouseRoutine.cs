/*
 * Routine that sends Tigela to one of three sleeping spots and then sleeps there forever. On the
 * first day at the island the window spot is always used; otherwise Game.Random.Next(3) picks it.
 * The bed and tools spots climb to an anchor, switch to free movement and jump onto the raised
 * spot. Sleep plays the looping animation and a Zzz emote. The serialized _bed flag lets Skip put
 * her back at the matching climb anchor and clear the bed flag.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Attributes;
using Murder.Components;
using Murder.Core.Ai;
using Murder.Services;
using Murder.Utilities;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using System;
using System.Collections.Generic;

namespace Road.StateMachines
{
    [ImplementationStatus(ImplementationStatusFlags.Implemented)]
    public class TigelaSleepOnHouseRoutine: RoutineStateMachine
    {
        protected override IEnumerator<Wait> Go()
        {
            var tigela = FetchRequiredActor(NpcId.Tigela, flags: NpcInitializeFlags.DoNotActivate);

            // Go sleep
            int rand = SaveServices.GetOrCreateSave().QuestBlackboard.IsFirstDayAtIsland ? 0 : Game.Random.Next(3);
            // Recorded before any movement, so Skip uses the right anchor even when it comes
            // mid-walk.
            _bed = rand == 1;
            if (rand == 0)
            {
                tigela.SetPathfind(FetchRequiredAnchor("sleep-window"), PathfindAlgorithmKind.Astar);
                while (tigela.IsMoving())
                    yield return Wait.NextFrame;
            }
            else if (rand == 1)
            {
                // Set as soon as the bed is chosen, before she reaches it; Skip clears it.
                SaveServices.SetGameplayValue("IsTigelaSleepingOnBed", true);

                tigela.SetPathfind(FetchRequiredAnchor("Climb-bed"), PathfindAlgorithmKind.Astar);
                while (tigela.IsMoving())
                    yield return Wait.NextFrame;
                yield return Wait.ForSeconds(1f);

                // Switches to free movement before teleporting onto the bed anchor; Skip calls
                // RemoveFreeMovement.
                tigela.SetFreeMovement();
                tigela.SetGlobalPosition(FetchRequiredAnchor("Bed"));
            }
            else if (rand == 2)
            {
                tigela.SetPathfind(FetchRequiredAnchor("Climb-tools"), PathfindAlgorithmKind.Astar);
                while (tigela.IsMoving())
                    yield return Wait.NextFrame;
                yield return Wait.ForSeconds(1f);

                tigela.SetFreeMovement();
                // Appears at "Up-tools", then moves to "Tools"; the loop waits for that move to
                // finish.
                tigela.SetGlobalPosition(FetchRequiredAnchor("Up-tools"));
                tigela.SetMoveTo(FetchRequiredAnchor("Tools"));
                while (tigela.IsMoving())
                    yield return Wait.NextFrame;
            }

            yield return GoTo(Sleep);
        }

        protected IEnumerator<Wait> Sleep()
        {
            var tigela = FetchRequiredActor(NpcId.Tigela, flags: NpcInitializeFlags.DoNotActivate);

            // Go sleep
            EntityServices.PlayAnimationOverload(tigela, "sleeping", AnimationOverloadProperties.Interruptable | AnimationOverloadProperties.Loop);
            // Free movement is set again here because the window path never sets it.
            tigela.SetFreeMovement();

            RoadDialogueServices.PlayZzzEmote(tigela, World);

            // Wait forever
            while (true)
                yield return Wait.NextFrame;
        }

        protected override void Skip()
        {
            var tigela = FetchRequiredActor(NpcId.Tigela, flags: NpcInitializeFlags.DoNotActivate);

            tigela.RemoveAnimationOverload();
            // When _bed is false, which covers both the window and the tools spots, she is put
            // back at "Climb-tools".
            tigela.SetGlobalPosition(FetchRequiredAnchor(_bed ? "Climb-bed" : "Climb-tools"));
            tigela.RemoveFreeMovement();

            RoadDialogueServices.StopEmote(tigela);
            SaveServices.SetGameplayValue("IsTigelaSleepingOnBed", false);
        }

        /// <summary>
        /// Serialized so Skip still knows the chosen spot after a save and load; hidden from the
        /// editor.
        /// </summary>
        [Serialize, HideInEditor]
        private bool _bed = false;
    }
}
