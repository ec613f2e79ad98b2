/*
 * Plays the wake-up at the bed after death, then waits for the player to take the sword. It runs
 * only when the save's blackboard asks for a wake-up or nap. Go places the player at the bed.
 * DoScene waits out the bed's animation under a freeze and border, then moves to WaitToGoOutside.
 * That state waits for the sword and for any world freeze to clear before stopping. OnStopImpl
 * sets the bed to ignore for two seconds, starts music on the door, and calls Skip to reset it.
 */
using Bang;
using Bang.StateMachines;
using Bang.Entities;
using Murder;
using Murder.Components;
using Murder.Core.Geometry;
using Murder.Data;
using Murder.Helpers;
using Murder.Messages;
using Road.Assets;
using Road.Core;
using Road.Messages;
using Road.Services;
using System.Collections;
using System.Collections.Generic;

namespace Road.StateMachines
{
    public class WakeupAfterDyingCutscene : RoutineStateMachine
    {
        public readonly SituationComponent AfterGettingSword = new();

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
            yield return Wait.ForMessage<AnimationCompleteMessage>(bed, timeout:5);
            yield return Wait.ForSeconds(2f);
            yield return GoTo(WaitToGoOutside);
        }

        protected IEnumerator<Wait> WaitToGoOutside()
        {
            Entity sword = FetchRequiredTarget("Sword", "WaitToGoOutside");
            Entity swordInteraction = FetchRequiredChild(sword, "sword", "WaitToGoOutside");

            // The do-while always gives up one frame before the first check.
            do
            {
                yield return Wait.NextFrame;
            }
            while (!swordInteraction.HasWasInteracted());

            // Holds until no unique freeze-world entity remains, so Stop does not run while the
            // world is frozen.
            while(World.TryGetUniqueEntityFreezeWorld() is not null)
            {
                yield return Wait.NextFrame;
            }

            yield return Stop();
        }

        protected override void Skip()
        {
            var bed = FetchRequiredTarget("Bed", "Skip");
            WakeupServices.Reset(World, bed);
        }

        /// <summary>
        /// Every stop passes through here and ends by calling Skip, so the bed reset also runs
        /// after the normal ending.
        /// </summary>
        protected override void OnStopImpl()
        {
            var bed = FetchRequiredTarget("Bed", "OnStopImpl");
            bed.SetIgnoreUntil(Game.Now + 2f);
            WakeupServices.OnFinished(World, WakeupFlags.StartMusicOnDoor);
            Skip();
        }
    }


}
