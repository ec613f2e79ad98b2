using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Core.Graphics;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Road.Components;
using Road.Services;
using System.Numerics;

namespace Road.StateMachines.Scenes
{
    /// <summary>
    /// Moves the player into another world at a fixed point when interacted with, cross-fading from
    /// a screenshot of the old world and placing the camera so the player keeps the same on-screen
    /// offset.
    /// </summary>
    public class TransitionToWorldAtPosition : StateMachine
    {
        [Bang.Serialize, GameAssetId<WorldAsset>,
         Tooltip("Target world")]
        private readonly System.Guid _targetWorld = System.Guid.Empty;

        [Bang.Serialize, Tooltip("Position in target world")]
        private readonly Murder.Core.Geometry.Point _targetPosition;

        private Murder.Core.MonoWorld? _nextWorld;

        private int _disableTransitionOnNextWorldEntityId = -1;

        protected override bool PersistStateOnSave => false;

        public TransitionToWorldAtPosition()
        {
            State(WaitForTrigger);
        }

        protected override void OnStart()
        {
            Initialize();
        }

        /// <summary>
        /// The target world is built and started up front, in OnStart, so the switch after the
        /// interaction only has to place entities and queue the replace.
        /// </summary>
        protected void Initialize()
        {
            SaveServices.GetOrCreateSave().TrackCurrentWorld(_targetWorld);
            _nextWorld = Game.Data.CreateWorldInstanceFromSave(_targetWorld, ((Murder.Core.MonoWorld)World).Camera);
            // The entity id is kept rather than the entity so it can be looked up again later; it
            // may already be gone by then, hence the null checks below.
            _disableTransitionOnNextWorldEntityId = _nextWorld.AddEntity(new DisableSceneTransitionEffectsComponent()).EntityId;
            _nextWorld.Start();
        }

        public IEnumerator<Wait> WaitForTrigger()
        {
            yield return Wait.ForMessage<InteractMessage>();
            yield return GoTo(StartTransition);
        }

        public IEnumerator<Wait> StartTransition()
        {
            // Save save data
            SaveServices.GetOrCreateSave();

            // Gather data
            var previousWorldPlayer = World.GetUniqueEntityPlayer();
            var followLocked = World.GetUniqueEntityCameraFollow();
            using CinematicBorder border = new(World);

            using (new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer))
            {
                yield return Wait.ForSeconds(0.5f);
            }

            // Create a snapshot of the previous world before moving
            var screenshot = RenderServices.CreateGameplayScreenshot();
            if (screenshot is not null)
            {
                DebugServices.DebugPreviewImage = screenshot;

                // Start next world with this screenshot, they need to cross-fade
                _nextWorld!.AddEntity(
                    new TransitionTextureComponent(screenshot, Game.NowUnscaled),
                    new PositionComponent(0, 0)
                    );
            }

            // Disable all transitions
            Entity.SetDisableSceneTransitionEffects();

            Entity nextWorldPlayer = PlayerServices.GetOrCreatePlayer(_nextWorld);
            Entity nextWorldFollowLocked = ((Bang.World)_nextWorld).GetUniqueEntityCameraFollow();

            // Get the position offset for camera
            Vector2 toPreviousWorldPlayerOffset = previousWorldPlayer.GetGlobalPosition() - followLocked.GetGlobalPosition();

            // Calculate where the camera should be in relation to the new position
            Vector2 cameraTargetPosition = _targetPosition - toPreviousWorldPlayerOffset;

            Murder.Core.Graphics.Camera2D camera2D = ((Murder.Core.MonoWorld)World).Camera;
            Entity? disableTransitionOnNextWorld = _nextWorld!.TryGetEntity(_disableTransitionOnNextWorldEntityId);
            // The camera position is the top-left corner, so half the view size is subtracted from
            // the centre point.
            disableTransitionOnNextWorld?.SetDisableSceneTransitionEffects(cameraTargetPosition - new Vector2(camera2D.Width, camera2D.Height) / 2);
            // Force a timeout in case the world takes too long to load (this is still non ideal but it'll allow players to go out if something buggy happens)
            disableTransitionOnNextWorld?.SetDestroyAtTime(Game.Now + 1);

            // Freeze everything while the next world transitions
            _nextWorld!.AddEntity(new CinematicBorderComponent(), new DestroyAtTimeComponent(Game.Now + 2));
            _nextWorld!.AddEntity(new FreezeWorldComponent(), new DestroyAtTimeComponent(Game.Now + 2));

            // We can also update the transition to point at the right direction

            nextWorldPlayer.SetFacing(Murder.Helpers.Direction.Left);
            nextWorldPlayer.SetGlobalPosition(_targetPosition);

            // The follow lock position is directly the camera so it depends on the player position of the world so they can even it out.
            // This may seems silly but we need the cameras to be 0,0 at the start so the sprites are properly rendered.
            nextWorldFollowLocked.SetGlobalPosition(cameraTargetPosition);

            // Must come last: every entity in the next world is placed before it replaces the
            // current one.
            Game.Instance.QueueReplaceWorldOnCurrentScene(_nextWorld, true);
        }
    }
}
