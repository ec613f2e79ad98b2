/*
 * A state machine that carries the player from the current world into a target world at a set
 * position, with a screenshot handed over as a transition texture. On start it either deactivates
 * itself through the bypass check or builds, seeds and starts the next world ahead of time. An
 * InteractMessage then walks the player to an anchor under a cutscene freeze. Next it positions
 * the new world's player and camera so the view lines up, saves the current world and queues the
 * swap. `_nextWorld` and `_disableTransitionOnNextWorldEntityId` are filled by `Initialize` and
 * read later in `StartTransition`.
 */
using Bang.Components;
using Bang.StateMachines;
using Bang.Systems;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Core.Graphics;
using Murder.Messages;
using Murder.Utilities.Attributes;
using Road.Components;
using Murder.Services;
using Road.Services;
using Microsoft.Xna.Framework.Graphics;
using Murder.Core;
using Murder.Core.Geometry;
using Road.Messages;
using System.Numerics;

using Bang.Entities;
using Bang;
using Murder.Utilities;
namespace Road.StateMachines.Scenes;

/// <summary>
/// Handles World -> World transitions. Use this as an entity child in the "mugs"/nametagless world.
/// </summary>
public class TransitionFromMugsToWorldAtPosition : StateMachine
{
    /// <summary>
    /// Used twice: as the player's global position in the new world, and as the point the new
    /// world's camera is placed relative to.
    /// </summary>
    [Serialize, Tooltip("Position in target world")]
    private readonly Point _targetPosition;

    [Anchor]
    [Serialize, Tooltip("Where the player will go, on current map")]
    private readonly string _positionToTransition = string.Empty;

    [GameAssetId<WorldAsset>]
    [Serialize, Tooltip("Target world")]
    private readonly Guid _targetWorld = Guid.Empty;


    [Serialize, Target]
    private readonly string _bypassIfTargetActive = string.Empty;

    /// <summary>
    /// Null until `Initialize` runs; `StartTransition` uses it with `!`, so the preload must
    /// already have happened.
    /// </summary>
    private MonoWorld? _nextWorld;

    public TransitionFromMugsToWorldAtPosition()
    {
        State(WaitForTrigger);
    }

    protected override bool PersistStateOnSave => false;

    protected override void OnStart()
    {
        // If a bypass target is named and it is missing or active, the entity deactivates and
        // nothing is preloaded.
        if (!string.IsNullOrEmpty(_bypassIfTargetActive))
        {
            var target = EntityServices.FetchTarget(Entity, World, _bypassIfTargetActive);
            if (target is null || target.IsActive)
            {
                Entity.Deactivate();
                return;
            }
        }

        Initialize();
    }

    protected void Initialize()
    {
        var save = SaveServices.GetOrCreateSave();

        // The save starts tracking the target world as soon as it is preloaded, before the player
        // interacts.
        save.TrackCurrentWorld(_targetWorld);

        SaveServices.SetGameplayValue("VillageMusicPlaying", false);
        SoundServices.StopAll();

        // Preload next world.
        _nextWorld = Game.Data.CreateWorldInstanceFromSave(_targetWorld, ((MonoWorld)World).Camera);

        // The id of this marker entity is kept so `StartTransition` can later give it a position
        // and a destroy time; it is added before `Start` is called on the new world.
        _disableTransitionOnNextWorldEntityId = _nextWorld.AddEntity(new DisableSceneTransitionEffectsComponent()).EntityId;
        _nextWorld.Start();
    }

    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);

        // A StartMessage triggers preloading only if `OnStart` has not already built the world,
        // which avoids creating it twice.
        if(message is StartMessage && _nextWorld is null)
        {
            Initialize();
        }
    }

    /// <summary>
    /// Stays -1 until `Initialize` records the marker entity in the next world.
    /// </summary>
    int _disableTransitionOnNextWorldEntityId = -1;

    public IEnumerator<Wait> WaitForTrigger()
    {
        yield return Wait.ForMessage<InteractMessage>();
        yield return GoTo(StartTransition);
    }

    public IEnumerator<Wait> StartTransition()
    {
        var save = SaveServices.GetOrCreateSave();
        var player = World.GetUniqueEntityPlayer();
        var cameraFollow = World.GetUniqueEntityCameraFollow();
        {
            // Run intro transition move player
            using var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);
            // The braces scope the freeze and the cinematic border, so both are disposed after the
            // 0.1 s facing pause and before the scenes swap.
            using var cinematic = new CinematicBorder(World);

            player.SetMoveTo(CinematicServices.GetAnchorPosition(Entity, _positionToTransition));

            // Yields one frame at a time until the player stops moving, which is normally on
            // arrival at the anchor.
            while (player.IsMoving())
            {
                yield return Wait.NextFrame;
            }

            player.SetFacing(Murder.Helpers.Direction.Down);
            yield return Wait.ForSeconds(0.1f);
        }

        {
            // Transition scenes.
            var screenshot = RenderServices.CreateGameplayScreenshot();
            // With no screenshot, the new world gets no transition texture and opens without one.
            if (screenshot is not null)
            {
                DebugServices.DebugPreviewImage = screenshot;
                _nextWorld!.AddEntity(
                    new TransitionTextureComponent(screenshot, Game.NowUnscaled),
                    new Bang.Components.PositionComponent(0, 0));
            }

            World.GetUniqueEntityPlayer().SendMessage<BakePaletteMessage>();

            save.AdvanceToMidnight(_nextWorld!);
            SaveServices.SetSoundValue("IsNeverway", false);
            Entity.SetDisableSceneTransitionEffects();

            // Run outro transition
            var targetPlayer = PlayerServices.GetOrCreatePlayer(_nextWorld!);

            var targetCameraFollow = _nextWorld!.GetUniqueEntityCameraFollow();

            // Nasty bug: If you debug using the direct position and the camera, it won't be exact...
            var cameraTransitionOffset = player.GetGlobalPosition() - cameraFollow.GetGlobalPosition();

            Point nextTargetPosition = _targetPosition;

            var cameraSize = ((MonoWorld)World).Camera;
            // The marker receives the target minus half the camera size, the camera's top-left.
            // Example: target (300,200) with a 320×180 camera gives (140,110). The marker is
            // destroyed one second later.
            _nextWorld.TryGetEntity(_disableTransitionOnNextWorldEntityId)
                ?.SetDisableSceneTransitionEffects(nextTargetPosition - new Vector2(cameraSize.Width, cameraSize.Height) / 2);

            _nextWorld.TryGetEntity(_disableTransitionOnNextWorldEntityId)
                ?.SetDestroyAtTime(Game.Now + 1f);

            // keep the cinematic borders for one more sec
            _nextWorld!.AddEntity(new CinematicBorderComponent(), new DestroyAtTimeComponent(Game.Now + 2f));

            // freeze the world for a couple frames
            _nextWorld!.AddEntity(new FreezeWorldComponent(), new DestroyAtTimeComponent(Game.Now + 2f));

            // Move the player to the desired entrance.
            targetPlayer.SetFacing(Murder.Helpers.Direction.Up);
            targetPlayer.SetGlobalPosition(_targetPosition);
            // The old player-to-camera offset is preserved. Example: player (100,80) and camera
            // (90,70) give an offset of (10,10); a target of (300,200) then puts the camera at
            // (290,190).
            targetCameraFollow.SetGlobalPosition(nextTargetPosition - cameraTransitionOffset);

            // The current world is persisted before the replacement is queued, so its state is
            // saved while it is still loaded.
            SaveServices.PersistWorld(World);

            SaveServices.SetGameplayValue("VillageMusicPlaying", true);

            Game.Instance.QueueReplaceWorldOnCurrentScene(_nextWorld!, true);
        }

        // Returns to waiting, so a later interaction can start the sequence again.
        yield return GoTo(WaitForTrigger);
    }
}
