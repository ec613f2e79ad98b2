/*
 * Runs the wake-up scene that follows the first cocoon, but only when the save's blackboard asks
 * for a wake-up or a nap on the bed. Go places the player at the bed and hands off to
 * WaitToGoOutside. That state waits for the sword to be used and for any speech to end, then turns
 * the player left or right. It plays the sword-looking animation and the closing dialogue. Skip
 * resets the bed state through WakeupServices.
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
using System;
using System.Collections;
using System.Collections.Generic;
using Murder.Services;

namespace Road.StateMachines
{
    public class WakeUpAfterFirstCocoonCutscene : RoutineStateMachine
    {
        protected override IEnumerator<Wait> Go()
        {
            var save = SaveServices.GetOrCreateSave();
            // With neither ShouldWakeUp nor NapOnBed set, the scene does nothing and stops at
            // once.
            if (!save.GameplayBlackboard.ShouldWakeUp && !save.GameplayBlackboard.NapOnBed)
            {
                yield return Stop();
            }

            Entity bed = FetchRequiredTarget("Bed", "Go");

            WakeupServices.InitializePlayerPosition(World, bed, BedProperties.ForceNoCrash);
            yield return GoTo(WaitToGoOutside);
        }

        protected IEnumerator<Wait> WaitToGoOutside()
        {
            Entity sword = FetchRequiredTarget("Sword", "WaitToGoOutside");
            Entity swordInteraction = FetchRequiredChild(sword, "sword", "WaitToGoOutside");

            // Checked once per frame, so the player moves freely until they use the sword.
            while (!swordInteraction.HasWasInteracted())
            {
                yield return Wait.NextFrame;
            }

            // Wait until we finish talking
            while (StoryServices.IsSpeaking(World))
            {
                yield return Wait.NextFrame;
            }

            // The border and freeze are released when their using blocks exit, so both end right
            // before Stop.
            using (var border = new CinematicBorder(World))
            {
                using (var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.ForcePlayerCollider))
                {
                    yield return Wait.ForSeconds(0.5f);

                    Entity player = World.GetUniqueEntityPlayer();
                    Direction playerDirection = player.GetFacing().Direction;
                    AnimationOverloadProperties properties = AnimationOverloadProperties.ToggleRunner;
                    // Only the side the player faces is kept. A facing that rounds to Left gets
                    // DrawArms and is turned to exact Left over 0.2 seconds, with a matching
                    // 0.2-second wait. Every other facing is turned to Right.
                    if (playerDirection.RoundTo4Directions() == Direction.Left)
                    {
                        properties |= AnimationOverloadProperties.DrawArms;
                        if(playerDirection != Direction.Left)
                        {
                            player.TurnFaceTowards(Direction.Left, 0.2f);
                            yield return Wait.ForSeconds(0.2f);
                        }
                    }
                    else
                    {
                        player.TurnFaceTowards(Direction.Right, 0.2f);
                        if (playerDirection != Direction.Right)
                        {
                            player.TurnFaceTowards(Direction.Right, 0.2f);
                            yield return Wait.ForSeconds(0.2f);
                        }
                    }

                    Guid sword_animation = LibraryServices.TryGetAnimation(PlayerAnimation.LookSword);

                    player.PlayAnimationOverload("sword-only", properties, customSprite: sword_animation);
                    // Waits for the animation to finish, or gives up after the timeout of 8.
                    yield return Wait.ForMessage<AnimationCompleteMessage>(player, timeout: 8);

                    // Index 3 of _dialogs holds the closing line, so that list needs at least four
                    // entries.
                    yield return Wait.ForRoutine(Talk(_dialogs[3]));
                }
            }

            yield return Stop();
        }


        /// <summary>
        /// Skipping only resets the bed and player through WakeupServices. The sword animation and
        /// dialogue are not replayed.
        /// </summary>
        protected override void Skip()
        {
            var bed = FetchRequiredTarget("Bed", "Skip");
            WakeupServices.Reset(World, bed);
        }
    }
}
