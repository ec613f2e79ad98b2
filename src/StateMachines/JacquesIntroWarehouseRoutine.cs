/*
 * Stages the warehouse intro. Jacques stands at the stairs holding boxes, the outside boxes
 * appear, the door is opened and the buzzer's button interaction is disabled. His regular
 * interaction child is switched off and his cutscene interaction child is switched on with the
 * first dialog as an override, and Go waits for an interact message on it before moving to
 * StartCutscene. ContinueWork loops him forever between picking up and dispatching crates,
 * swapping sprite prefixes on each leg. Skip reverses the setup through Revert and places him at
 * pick-boxes with plain sprites.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using Murder.Attributes;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Serialization;
using Bang.StateMachines;
using Road.Assets;
using Road.Core;
using Road.Core.Inventory;
using Road.Diagnostics;
using Road.Services;
using Bang.Entities;
using Road.Components;
using Murder.Messages;
using Murder.Utilities;
using System.Numerics;
using Murder.Core.Geometry;
using Road.Messages;
using Murder.Core.Ai;
using Murder.Helpers;
using Murder.Core.Graphics;
using Murder.Assets.Graphics;

namespace Road.StateMachines
{
    [ImplementationStatus(ImplementationStatusFlags.Implemented)]
    public partial class JacquesIntroWarehouseRoutine : RoutineStateMachine
    {
        public readonly SituationComponent RunningAway;
        public readonly SituationComponent NotFollowingLocks;
        public readonly SituationComponent HereIGo;
        public readonly SituationComponent AboutToJump;

        public readonly ItemStack BoxContent = new();
        [GameAssetId<SpriteAsset>]
        public readonly Guid BoxSprite = Guid.Empty;
        /// <summary>
        /// Has no initializer, so like BoxSprite it holds Guid.Empty unless set as data.
        /// </summary>
        [GameAssetId<SpriteAsset>]
        public readonly Guid JacquesFall;
        public JacquesIntroWarehouseRoutine() { }

        protected override IEnumerator<Wait> Go()
        {
            Entity jacques = FetchRequiredActor(Road.Core.NpcId.Jacques, ClothesKind.None, NpcInitializeFlags.DoNotActivate, "Go");
            jacques.SetGlobalPosition(FetchRequiredAnchor("stairs", "Go"));
            jacques.SetFacing(Direction.Up);
            jacques.PlayAnimationOverload("holding_boxes");
            
            FetchRequiredTarget("outside-boxes", "Go").Activate();
            
            FetchRequiredTarget("door", "Go").SendOpenMessage();
            FetchRequiredTarget("buzzer", "Go").SetDisableInteractOnButtonPress();

            // The regular Interaction child is turned off first so that only the cutscene trigger
            // is active. If that child is missing, the step is simply skipped.
            Entity? trigger = jacques.TryFetchChild("Interaction");
            trigger?.Deactivate();
            
            trigger = jacques.TryFetchChild("Cutscene interaction");
            // A missing cutscene interaction child logs a warning and stops the routine, since
            // every later step in Go uses that trigger.
            if (trigger is null)
            {
                GameLogger.Warning("Jacques does not have cutscene interaction.");
                yield return Wait.Stop;
            }  
            
            trigger.Activate();
            trigger.SetOverrideSituation(SituationOrigin.Map, _dialogs[0]);
            
            // Control stays here until the trigger receives an InteractMessage. The trigger is
            // then deactivated before the cutscene state begins.
            yield return Wait.ForMessage<InteractMessage>(trigger);
            trigger.Deactivate();
            
            yield return GoTo(StartCutscene);
        }

        protected IEnumerator<Wait> ContinueWork()
        {
            // The backpack trigger is optional: FetchTarget may return null, and the
            // null-conditional then skips activation.
            EntityServices.FetchTarget(Entity, World, "trigger-backpack")?.Activate();

            Entity actor = FetchRequiredActor(Road.Core.NpcId.Jacques, ClothesKind.None, NpcInitializeFlags.DoNotActivate, "ContinueWork");
            Vector2 pickBoxesPosition = FetchRequiredAnchor("pick-boxes", "ContinueWork");
            Vector2 dispatchPosition = FetchRequiredAnchor("dispatch", "ContinueWork");
            
            // Each pass walks to pick-boxes and faces left for 3 seconds, then switches to the
            // crate_ idle and walk prefixes and waits 2 seconds. It then walks to dispatch, faces
            // up for 2 seconds and switches back to idle_ and walk_. A cycle spends 3 + 2 + 2 = 7
            // seconds standing, plus the walking time.
            while (true)
            {
                actor.SetPathfind(pickBoxesPosition, PathfindAlgorithmKind.Astar);
                while (RoadEntityServices.IsMoving(actor))
                {
                    yield return Wait.NextFrame;
                }

                actor.SetFacing(Direction.Left);
                yield return Wait.ForSeconds(3);

                actor.SetAgentSprite(actor.GetAgentSprite().WithIdleAndWalkPrefix("crate_idle_", "crate_walk_"));
                yield return Wait.ForSeconds(2);

                actor.SetPathfind(dispatchPosition, PathfindAlgorithmKind.Astar);
                while (RoadEntityServices.IsMoving(actor))
                {
                    yield return Wait.NextFrame;
                }
                actor.SetFacing(Direction.Up);
                yield return Wait.ForSeconds(2);

                actor.SetAgentSprite(actor.GetAgentSprite().WithIdleAndWalkPrefix("idle_", "walk_"));
            }
        }

        /// <summary>
        /// Undoes Go's interaction swap. The cutscene trigger is deactivated and its override
        /// interaction removed, and the regular Interaction child is reactivated. Each child is
        /// optional.
        /// </summary>
        private void Revert()
        {
            Entity jacques = FetchRequiredActor(Road.Core.NpcId.Jacques, ClothesKind.None, NpcInitializeFlags.DoNotActivate, "Revert");
            Entity? cutsceneInteraction = jacques.TryFetchChild("Cutscene interaction");
            cutsceneInteraction?.Deactivate();
            cutsceneInteraction?.RemoveOverrideInteraction();
            jacques.TryFetchChild("Interaction")?.Activate();
        }

        protected override void Skip()
        {
            // The automatic next dialogue is removed from the routine's own entity before the
            // interaction children are reverted.
            Entity.RemoveAutomaticNextDialogue();
            Revert();

            FetchRequiredTarget("door", "Skip").SendCloseMessage();
            FetchRequiredTarget("buzzer", "Skip").RemoveDisableInteractOnButtonPress();
                        
            Entity jacques = FetchRequiredActor(Road.Core.NpcId.Jacques, ClothesKind.None, NpcInitializeFlags.DoNotActivate, "Skip");
            // Jacques ends at pick-boxes facing left with the idle_ and walk_ prefixes, the same
            // state in which a ContinueWork cycle starts its wait.
            jacques.SetPosition(FetchRequiredAnchor("pick-boxes", "Skip"));
            jacques.SetFacing(Direction.Left);
            jacques.SetAgentSprite(jacques.GetAgentSprite().WithIdleAndWalkPrefix("idle_", "walk_"));
            jacques.RemoveAnimationOverload();

            FetchRequiredTarget("outside-boxes", "Skip").Deactivate();
        }

        /// <summary>
        /// Covers the full camera rectangle, from the origin to the camera's width and height, on
        /// the UI batch with palette colour 1.
        /// </summary>
        protected void Draw(RenderContext render)
        {
            RenderServices.DrawRectangle(render.UiBatch, new Rectangle(0,0, render.Camera.Width, render.Camera.Height), Palette.Colors[1], 1f);
        }
    }
}
