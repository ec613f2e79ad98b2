/*
 * Waits in the apartment until the save asks for a wake-up or a nap, then plays the bed wake-up
 * and a matching dialogue. The constructor makes PrepareBed the first state. PrepareBed goes
 * straight to Wakeup when a flag is already set, or otherwise to WaitToWakeup, which polls each
 * frame. This state is not kept in saves.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Components;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Data;
using Murder.Helpers;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Messages;
using Road.Services;
using System.Collections;
using System.Collections.Generic;

namespace Road.StateMachines
{
    public class WakeUpAtApartmentCutscene : CutsceneStateMachine
    {
        /// <summary>
        /// Returning false leaves this machine's state out of saves.
        /// </summary>
        protected override bool PersistStateOnSave => false;

        public readonly SituationComponent WakeupDialogue = new();
        public readonly SituationComponent AfterNapDialogue = new();

        public WakeUpAtApartmentCutscene()
        {
            State(PrepareBed);
        }

        /// <summary>
        /// If either flag is already set, this goes straight to Wakeup and skips the polling state.
        /// </summary>
        public IEnumerator<Wait> PrepareBed()
        {
            var save = SaveServices.GetOrCreateSave();
            if (!save.GameplayBlackboard.ShouldWakeUp && !save.GameplayBlackboard.NapOnBed)
            {
                yield return GoTo(WaitToWakeup);
            }
            else
            {
                yield return GoTo(Wakeup);
            }

        }

        public IEnumerator<Wait> WaitToWakeup()
        {
            // The save is read once, and this loop checks that same blackboard every frame.
            var save = SaveServices.GetOrCreateSave();
            while (!save.GameplayBlackboard.ShouldWakeUp && !save.GameplayBlackboard.NapOnBed)
            {
                yield return Wait.NextFrame;
            }

            yield return GoTo(Wakeup);
        }


        public IEnumerator<Wait> Wakeup()
        {
            Entity bed = FetchRequiredTarget("Bed", "Go");

            // These using declarations keep the freeze and border active until the iterator
            // finishes after the dialogue.
            using var freeze = new FreezeForCutscene(World);
            using var border = new CinematicBorder(World, true);

            // Realtime waits count real seconds rather than scaled game time.
            yield return Wait.ForSecondsRealtime(1f);
            bed.PlaySpriteAnimation(PlayerServices.GetPlayerWakeupAnimation(false), "empty");
            yield return Wait.ForMessage<AnimationCompleteMessage>(bed);

            yield return Wait.ForSecondsRealtime(0.25f);

            var save = SaveServices.GetOrCreateSave();
            // ShouldWakeUp picks WakeupDialogue. Otherwise this point is reached through NapOnBed,
            // and AfterNapDialogue plays.
            yield return Wait.ForRoutine(Talk(save.GameplayBlackboard.ShouldWakeUp ? WakeupDialogue : AfterNapDialogue));


        }
    }
}
