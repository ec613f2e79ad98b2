/*
 * Pans the camera to an anchor resolved from the interactor, turns the player toward it and then
 * runs a pausing dialogue, restoring the camera afterwards. Interact checks the preconditions and
 * hands off to the MoveCameraAndTalk coroutine, which holds a cutscene freeze and a cinematic
 * border for its whole run.
 */
using System.Numerics;
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;
using Murder;
using Murder.Components;
using Murder.Core.Geometry;
using Murder.Serialization;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Services;

namespace Road.Interactions
{
    public readonly struct PauseFocusCameraAndTalkInteraction : IInteraction
    {
        public PauseFocusCameraAndTalkInteraction() { }
        public void Interact(World world, Entity interactor, Entity interacted)
        {
            // Nothing starts while a line entity exists, when the interactor has no dialogue for
            // Situation, or when the anchor cannot be resolved.
            if (world.TryGetUniqueEntityLine() is not null)
            {
                return;
            }

            if (!DialogueServices.HasDialogue(world, interactor, Situation))
            {
                return;
            }

            if (CinematicServices.TryGetAnchorPosition(interactor, Anchor) is not { } vector)
            {
                return;
            }
                        
            CoroutineServices.RunCoroutine(world, MoveCameraAndTalk(world, interactor, Situation, Seconds, vector.ToPoint()));
        }

        private static IEnumerator<Wait> MoveCameraAndTalk(World world, Entity e, SituationComponent situation, float seconds, Point moveCameraTo)
        {
            var player = world.TryGetUniqueEntityPlayer();
            if (player == null)
            {
                // Without a player the coroutine stops before freezing anything.
                yield return Wait.Stop;
                yield break;
            }
            
            // Both blocks are disposed only after the final one-second wait, so the freeze and
            // border outlast the dialogue by that second.
            using (var _ = new FreezeForCutscene(world, FreezeForCutsceneFlags.StopPlayer))
            using (var __ = new CinematicBorder(world))
            {
                var cameraEntity = world.GetUniqueEntityCameraFollow()!;
                // The current follow settings and target are kept so they can be put back once the
                // dialogue ends.
                var cameraFollow = cameraEntity.GetCameraFollow();
                var cameraTarget = cameraEntity.TryGetIdTarget();

                cameraEntity.SetCameraFollow(moveCameraTo);
                // With Seconds at 2, the camera moves for 1 s, the player turns, then 0.25 s plus
                // 1 s pass before the dialogue: 2.25 s in all.
                yield return Wait.ForSeconds(seconds / 2);

                EntityServices.TurnFaceTowards(player!, (Vector2)moveCameraTo, 0.2f);
                
                yield return Wait.ForSeconds(0.25f);
                yield return Wait.ForSeconds(seconds / 2);
                
                
                // Zero delay and pause true start the pausing state machine immediately, with e as
                // the dialogue target.
                var dialog = NoPauseDialogueInteraction.Trigger(world, player!, e, situation, 0, true);

                // The dialogue counts as finished once its entity no longer has a state machine.
                while (dialog.HasStateMachine())
                {
                    yield return Wait.NextFrame;
                }

                cameraEntity.SetCameraFollow(cameraFollow);
                if (cameraTarget is not null)
                {
                    cameraEntity.SetIdTarget(cameraTarget.Value);
                }

                yield return Wait.ForSeconds(1f);
            }
        }
        
        [Anchor]
        public readonly string Anchor = string.Empty;
        
        public readonly SituationComponent Situation = new();
        public readonly float Seconds = 0;
    }
}
