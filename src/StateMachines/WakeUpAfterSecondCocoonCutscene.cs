/*
 * Plays the wake-up scene after the second cocoon, then waits for the player to pick up the sword.
 * Go places the player at the bed and pins the camera to the "Camera" anchor. It plays the bed's
 * wake-up animation and two dialogues while the world is frozen and bordered. After that it
 * releases the camera to follow again, starts music and moves to WaitForSword. WaitForSword turns
 * the player toward the sword and plays OnPickupSword.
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
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Messages;
using Road.Services;
using System;
using System.Collections;
using System.Collections.Generic;
using Murder.Services;

namespace Road.StateMachines
{
    public class WakeUpAfterSecondCocoonCutscene : RoutineStateMachine
    {
        /// <summary>
        /// Dialogue played once the sword has been used, set per instance since the field is
        /// public.
        /// </summary>
        public readonly SituationComponent OnPickupSword = new();

        protected override IEnumerator<Wait> Go()
        {
            Entity player = World.GetUniqueEntityPlayer();
            Entity camera = World.GetUniqueEntityCameraFollow();
            Entity bed = FetchRequiredTarget("Bed", "Go");
            // Set before any wait, so the scene counts as played even if it is cut short.
            RecordPlayed = true;
            
            // Just started, so let's reset the position of the player and camera
            WakeupServices.InitializePlayerPosition(World, bed, BedProperties.ForceNoCrash);
            // The camera's position and follow target both start at this anchor point, so it does
            // not drift before the scene begins.
            Point cameraStartPosition = FetchRequiredAnchor("Camera", "Go").ToPoint();
            camera.SetPosition(cameraStartPosition);
            camera.SetCameraFollow(cameraStartPosition);

            // Wakeup sequence
            bed.PlaySpriteAnimation("no-sleep", "no-sleep-loop");

            using (var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.None))
            {
                using (var border = new CinematicBorder(World, true))
                {
                    yield return Wait.ForSeconds(2f);
                    yield return Wait.ForRoutine(Talk(_dialogs[0]));
                    
                    yield return Wait.ForSeconds(1f);

                    // Get up!
                    bed.PlaySpriteAnimation(PlayerServices.GetPlayerWakeupAnimation(false), "empty");
                    // Unlike the first-cocoon scene, this wait has no timeout: the scene holds
                    // until the bed sends AnimationCompleteMessage.
                    yield return Wait.ForMessage<AnimationCompleteMessage>(bed);
                    
                    // Align player
                    player.SetFacing(Direction.Right);
                    player.SetAlpha(1f);

                    yield return Wait.ForSeconds(1f);

                    // Player: "Huh, this is awkward."
                    Guid awkwardAnimation = LibraryServices.TryGetAnimation(PlayerAnimation.Awkward);
                    player.PlayAnimationOverload("awkward_e", AnimationOverloadProperties.ToggleRunner, customSprite: awkwardAnimation);

                    yield return Wait.ForSeconds(0.5f);

                    yield return Wait.ForRoutine(Talk(_dialogs[1]));

                    // Camera following is turned back on before the freeze and border are
                    // disposed, which happens as the using blocks close.
                    camera.SetCameraFollow(true);
                }
            }

            // Runs only after both using blocks have exited, so the music starts once the cutscene
            // freeze is gone.
            WakeupServices.OnFinished(World, WakeupFlags.StartMusic);
            yield return GoTo(WaitForSword);
        }

        protected IEnumerator<Wait> WaitForSword()
        {
            Entity sword = FetchRequiredTarget("Sword", "WaitForSword");
            Entity swordInteraction = FetchRequiredChild(sword, "sword", "WaitForSword");
            
            // Polled every frame, so the player moves freely until the sword is used.
            while (!swordInteraction.HasWasInteracted())
            {
                yield return Wait.NextFrame;
            }
            
            // Wait until we finish talking
            while (StoryServices.IsSpeaking(World))
            {
                yield return Wait.NextFrame;
            }

            using (var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.None))
            {
                using (var border = new CinematicBorder(World, true))
                {
                    // Turns toward the sword entity over 0.25 seconds, then waits 2 seconds before
                    // the dialogue.
                    World.GetUniqueEntityPlayer().TurnFaceTowards(sword, 0.25f);

                    yield return Wait.ForSeconds(2f);

                    yield return Wait.ForRoutine(Talk(OnPickupSword));
                }
            }

            yield return Stop();
        }

        /// <summary>
        /// Skip resets through WakeupServices with the bed. It does not play the pickup dialogue.
        /// </summary>
        protected override void Skip()
        {
            var bed = FetchRequiredTarget("Bed", "Skip");
            WakeupServices.Reset(World, bed);
        }
    }
}
