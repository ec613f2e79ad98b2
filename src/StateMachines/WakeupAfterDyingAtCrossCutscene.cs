/*
 * Plays the wake-up at the bed after a death at the cross, when the save's blackboard asks for a
 * wake-up or nap. Go places the player at the bed and moves to DoScene. DoScene waits out the
 * bed's animation under a freeze and border, then stops. OnStopImpl sets the bed to ignore for two
 * seconds, starts music on the door, and calls Skip to reset the bed.
 */
using Bang;
using Bang.StateMachines;
using Bang.Entities;
using Murder;
using Murder.Components;
using Murder.Messages;
using Road.Messages;
using Road.Services;
using System.Collections;
using System.Collections.Generic;

namespace Road.StateMachines
{
    public class WakeupAfterDyingAtCrossCutscene : RoutineStateMachine
    {
        protected override IEnumerator<Wait> Go()
        {
            var save = SaveServices.GetOrCreateSave();
            if (!save.GameplayBlackboard.ShouldWakeUp && !save.GameplayBlackboard.NapOnBed)
            {
                yield return Stop();
            }

            Entity bed = FetchRequiredTarget("Bed", "Go");

            WakeupServices.InitializePlayerPosition(World, bed, BedProperties.ForceNoCrash);
            yield return GoTo(DoScene);
        }

        public IEnumerator<Wait> DoScene()
        {
            Entity bed = FetchRequiredTarget("Bed", "Go");
            Entity camera = World.GetUniqueEntityCameraFollow();

            using var _ = new FreezeForCutscene(World);
            using var __ = new CinematicBorder(World, true);
            
            // The wait is 2 seconds, then one frame, then the bed's AnimationCompleteMessage with
            // a timeout of 5, then 2 more seconds.
            yield return Wait.ForSeconds(2);
            yield return Wait.NextFrame;
            yield return Wait.ForMessage<AnimationCompleteMessage>(bed, timeout: 5);
            yield return Wait.ForSeconds(2f);
            yield return Stop();
        }

        protected override void Skip()
        {
            var bed = FetchRequiredTarget("Bed", "Skip");
            WakeupServices.Reset(World, bed);
        }

        /// <summary>
        /// Any stop ends here, so the two-second bed ignore, the door music and the reset all
        /// happen whether the scene ran to the end or not.
        /// </summary>
        protected override void OnStopImpl()
        {
            var bed = FetchRequiredTarget("Bed", "OnStopImpl");
            // Game.Now plus 2 keeps the bed ignored for the next two seconds.
            bed.SetIgnoreUntil(Game.Now + 2f);
            WakeupServices.OnFinished(World, WakeupFlags.StartMusicOnDoor);
            Skip();
        }
    }


}
