/*
 * Runs the train-wagon cutscene as a chain of coroutine states that pass control with SwitchState,
 * GoTo and Transition. GoToWork plays a timed ride with palette flickers and sends the player to
 * NextWorld. An ArrivedMessage moves the machine to ReturnFromWork, which sends the player back to
 * PreviousWorld. WagonIsCorrupted turns the wagon into the nightmare version and hands off to
 * GoToNeverway, then OpenDoorToHome, which restores the wagon and leaves for PreviousWorld. The
 * states share palette layer keys 300 and 301 on the cutscene render context, the door colliders'
 * SOLID flag, and the _triggered flag, which OnMessage sets.
 */
using Bang.StateMachines;
using Murder.Assets.Graphics;
using Murder.Assets;
using Murder.Core;
using Murder.Diagnostics;
using Murder.Utilities.Attributes;
using Murder.Attributes;
using Murder.Components;
using Murder.Services;
using Murder.Save;
using Murder;
using Murder.Core.Sounds;
using Murder.Utilities;
using System.Numerics;
using Bang.Components;
using Bang.Entities;
using Murder.Helpers;
using Murder.Messages;
using Road.Components;
using Road.Components.Interactions;
using Road.Core;
using Road.Core.Graphics;
using Road.Core.Inventory;
using Road.Core.Sounds;
using Road.Messages;
using Road.Services;
using Road.Systems;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Physics;
using Road.Assets;
using Bang;

namespace Road.StateMachines;

/// <summary>
/// Declares the "cut" animation event that GoToNeverway sends from this entity at each hard camera
/// cut.
/// </summary>
[EventMessages("cut")]
public class TrainCameraCinematicStateMachine : CutsceneStateMachine
{
    /// <summary>
    /// Set by any StartMessage in OnMessage. WagonIsCorrupted clears it just before its timed wait,
    /// so only a message that arrives during that wait ends it early.
    /// </summary>
    private bool _triggered;

    /// <summary>
    /// Anchor names are resolved against this entity with FetchRequiredAnchor or
    /// CinematicServices.GetAnchorPosition. Center is the default camera and player position.
    /// </summary>
    [Anchor]
    public readonly string Center = string.Empty;
    [Anchor]
    public readonly string PlayerStart = string.Empty;
    [Anchor]
    public readonly string PlayerGoal = string.Empty;

    /// <summary>
    /// Target names are resolved to world entities with FetchRequiredTarget or
    /// EntityServices.FetchTarget. The empty default leaves each one to be set per instance.
    /// </summary>
    [Target]
    public readonly string Outside = string.Empty;
    [Target]
    public readonly string DoorDownTrigger = string.Empty;
    [Target]
    public readonly string UpDoorTrigger = string.Empty;
    [Target]
    public readonly string UpDoor = string.Empty;
    [Target]
    public readonly string Girl = string.Empty;
    [Target]
    public readonly string GirlFalling = string.Empty;
    [Target]
    public readonly string DistortedArea = string.Empty;
    [Target]
    public readonly string EntityTarget = string.Empty;
    [Target]
    public readonly string Lights = string.Empty;
    [Target]
    public readonly string CameraShaker = string.Empty;
    [Target]
    public readonly string FinalWagonTrigger = string.Empty;
    [Target]
    public readonly string Eye = string.Empty;
    [Target]
    public readonly string EyeTrigger = string.Empty;
    [Target]
    public readonly string CyborgSpawner = string.Empty;

    /// <summary>
    /// NextWorld is where GoToWork sends the player. PreviousWorld is the destination of both
    /// ReturnFromWork and OpenDoorToHome.
    /// </summary>
    [GameAssetId<WorldAsset>]
    public readonly Guid NextWorld = Guid.Empty;
    [GameAssetId<WorldAsset>]
    public readonly Guid PreviousWorld = Guid.Empty;

    [GameAssetId<BuffAsset>]
    public readonly Guid TraumaBuff = Guid.Empty;

    /// <summary>
    /// GoToWork is registered as the first state, so every instance starts with the moving-train
    /// sequence.
    /// </summary>
    public TrainCameraCinematicStateMachine()
    {
        State(GoToWork);
    }

    /// <summary>
    /// Runs a ride of about 14 seconds of running time. Dialogue lines and world freezes extend it.
    /// The player then steps through the upper door to the next world.
    /// </summary>
    protected IEnumerator<Wait> GoToWork()
    {
        var upDoor = FetchRequiredTarget(UpDoor, nameof(GoToWork));
        var upDoorTrigger = FetchRequiredTarget(UpDoorTrigger, nameof(GoToWork));
        var girl = FetchRequiredTarget(Girl, nameof(GoToWork));
        var distortedArea = FetchRequiredTarget(DistortedArea, nameof(GoToWork));
        var cameraShaker = FetchRequiredTarget(CameraShaker, nameof(GoToWork));
        var lightTrig = FetchRequiredTarget(Lights, nameof(GoToWork));

        // The seat is the child "Sit 3" of the "fiona-sit" target. If it is missing, the error is
        // logged and the coroutine stops before any sound, player or entity state is changed.
        Entity? fionaCinematicSeat = EntityServices.FetchTarget(Entity, World, "fiona-sit")?.TryFetchChild("Sit 3");
        if (fionaCinematicSeat is null)
        {
            GameLogger.Error($"Invalid targets for {nameof(TrainCameraCinematicStateMachine)}");
            yield break;
        }

        SaveServices.SetSoundValue("IsTrainMoving", true);
        girl.Deactivate();
        distortedArea.Deactivate();

        var player = World.GetUniqueEntityPlayer();
        // Seats the player on that seat entity for the length of the ride.
        player.SetIsSitting(fionaCinematicSeat.EntityId);

        // The shaker gets a fresh TrainShakerStateMachine that is centred on the Center anchor.
        // The start message is sent only after that machine is attached.
        cameraShaker.SetStateMachine(
            new StateMachineComponent<TrainShakerStateMachine>(
                new(CinematicServices.GetAnchorPosition(Entity, Center))));

        cameraShaker.SendStartMessage();

        // Hide all monsters
        foreach (var monster in World.GetEntitiesWith(typeof(SpookyComponent)))
        {
            HideMonster(monster);
        }

        // Set matching trains to move again
        var trains = World.GetEntitiesWith(typeof(MovingTrainComponent));
        foreach (var train in trains)
        {
            EntityServices.PlaySpriteAnimation(train, ["moving"]);
        }

        // Absolute deadlines measured on Game.Now. With no pauses, the palette appears 6.5 s in
        // and is removed 5 s later, at about 11.5 s. The next flicker would be scheduled 10 s
        // after that, at about 21.5 s, which is past the 14 s end. As a result, an unpaused ride
        // shows only one flicker.
        float triggerWorkTime = Game.Now + 14f;
        float timeToShowLines = Game.Now + 6.5f;
        float timeToEvent = triggerWorkTime;
        bool paletteApplied = false;
        bool endOfFlickering = false;
        // Counts the removals. Rescheduling stops once it passes 2, so at most three flickers can
        // occur however long pauses stretch the ride.
        int maxFlicker = 0;

        var effectContext = RoadRenderServices.GetRoadRenderContextForCutscene();

        while (Game.Now <= triggerWorkTime)
        {
            // While a dialogue line or a freeze is active, all three deadlines move forward by the
            // frame time. This pauses the schedule without stopping the loop.
            if (World.TryGetUniqueLine() != null || World.TryGetUniqueFreezeWorld() is not null)
            {
                triggerWorkTime += Game.DeltaTime;
                timeToShowLines += Game.DeltaTime;
                timeToEvent += Game.DeltaTime;
            }

            // Adds both palette layers and blinks the lights. The two 0.4 s waits are not covered
            // by the pause compensation above.
            if (!paletteApplied && Game.Now > timeToShowLines)
            {
                paletteApplied = true;
                endOfFlickering = false;
                timeToEvent = Game.Now + 5f;

                // Keys 300 and 301 are the handles that later RemovePaletteLayer calls use, both
                // in this loop and in OpenDoorToHome.
                effectContext.AddPaletteLayer(300, new PaletteLayer("Creepy", new SinglePalette("palette_very_dark"), PaletteTarget.Main, 0.4f));
                effectContext.AddPaletteLayer(301, new PaletteLayer("Creepy Mask", new SinglePalette("palette_cozy"), PaletteTarget.Mask, 0.2f));

                lightTrig?.PlaySpriteAnimationOnce("stopped");

                yield return Wait.ForSeconds(0.4f);

                lightTrig?.PlaySpriteAnimationOnce("moving");

                yield return Wait.ForSeconds(0.4f);
            }

            // Fires once per applied palette. endOfFlickering blocks repeat removals until the
            // next application resets it.
            if (Game.Now > timeToEvent && paletteApplied && !endOfFlickering)
            {
                endOfFlickering = true;

                effectContext.RemovePaletteLayer(300, 0.1f);
                effectContext.RemovePaletteLayer(301, 0.1f);

                maxFlicker++;

                // Only the first two removals reschedule the next palette 10 s ahead. After the
                // third removal, paletteApplied stays true, so nothing more happens until the loop
                // ends.
                if (maxFlicker <= 2)
                {
                    paletteApplied = false;
                    timeToShowLines = Game.Now + 10;
                    timeToEvent = timeToShowLines;
                }
            }

            yield return Wait.NextFrame;
        }

        // The layers are removed again here in case the ride ended while a palette was still
        // showing.
        effectContext.RemovePaletteLayer(300, 0.1f);
        effectContext.RemovePaletteLayer(301, 0.1f);

        cameraShaker.SendStopMessage();

        foreach (var train in trains)
        {
            // Each train uses its own StopAnimation when it has one, and "stopped" otherwise.
            string? stopAnim = train.GetMovingTrain().StopAnimation;
            if (stopAnim is not null)
                EntityServices.PlaySpriteAnimation(train, [stopAnim]);
            else
                EntityServices.PlaySpriteAnimation(train, ["stopped"]);
        }

        // close the door because we are gonna work leaving home
        upDoor.PlaySpriteAnimation("closed");
        SaveServices.SetSoundValue("IsTrainMoving", false);

        // The closed door stays shut for 1.5 s before it becomes a toggle door in the open style.
        yield return Wait.ForSeconds(1.5f);

        upDoor.SetToggleDoor(ToggleDoorStyle.Open);

        while (!upDoorTrigger.HasPlayerInside())
        {
            yield return Wait.NextFrame;
        }

        // The freeze stays active until this coroutine finishes, so the player can't move during
        // the fade and the world change.
        using var _ = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);

        // Pushes the player upward through the door while the 0.5 s fade to palette colour 1 runs.
        player.SetAgentImpulse(Direction.Up, AgentImpulseFlags.IgnoreFacing);
        World.AddEntity(new FadeScreenWithSolidColorComponent(3, Palette.Colors[1], FadeType.In, 0.5f, 1f));

        yield return Wait.ForSeconds(0.5f);

        Murder.Services.SoundServices.Stop(SoundLayer.Music, true);
        Murder.Services.SoundServices.Stop(SoundLayer.Ambience, true);
        SaveServices.TrackNextWorldEntrance(WorldServices.Guid(World), "Train", NextWorld, "Train");

        // Switches to the state that only yields frames, so nothing in this sequence replays while
        // the queued world transition happens.
        SwitchState(WaitAfterWentToWork);
        SaveServices.PersistWorld(World);
        SaveServices.TrackNextWorldAndSave(NextWorld, false);
        Game.Instance.QueueWorldTransition(NextWorld);

        yield return Wait.NextFrame;
    }

    /// <summary>
    /// Idles forever. OnMessage's ArrivedMessage handler calls Transition, which leaves this or any
    /// other state.
    /// </summary>
    protected IEnumerator<Wait> WaitAfterWentToWork()
    {
        // Just wait here for background music to finish.
        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    /// <summary>
    /// Entered through OnMessage when an ArrivedMessage arrives. Opens the upper door, waits for
    /// the player to enter its trigger, and then fades out to PreviousWorld with a leftward
    /// impulse.
    /// </summary>
    protected IEnumerator<Wait> ReturnFromWork()
    {
        var upDoor = FetchRequiredTarget(UpDoor, nameof(ReturnFromWork));
        var upDoorTrigger = FetchRequiredTarget(UpDoorTrigger, nameof(ReturnFromWork));

        upDoor.SetToggleDoor(ToggleDoorStyle.Open);

        while (!upDoorTrigger.HasPlayerInside())
        {
            yield return Wait.NextFrame;
        }
        
        // Freezes the player only after they reach the trigger, so they can walk freely until
        // then.
        using var _ = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);
        
        var player = World.GetUniqueEntityPlayer();
        player.SetAgentImpulse(Direction.Left, AgentImpulseFlags.IgnoreFacing);

        World.AddEntity(new FadeScreenWithSolidColorComponent(5, Palette.Colors[1], FadeType.In, 0.5f, 1f));

        yield return Wait.ForSeconds(0.5f);

        Murder.Services.SoundServices.Stop(SoundLayer.Music, true);
        Murder.Services.SoundServices.Stop(SoundLayer.Ambience, true);
        // The entrance is tracked against PreviousWorld, the same world the transition and save
        // below use.
        SaveServices.TrackNextWorldEntrance(WorldServices.Guid(World), SaveServices.CITY_WORLD, PreviousWorld, SaveServices.TRAIN_WORLD);
        SaveServices.PersistWorld(World);
        SaveServices.TrackNextWorldAndSave(PreviousWorld, false);
        Game.Instance.QueueWorldTransition(PreviousWorld);
    }

    /// <summary>
    /// Corrupts the wagon in stages. Each stage waits on a player position or trigger before the
    /// next one runs: first a glitch and a girl's walk-off, then the girl's fall, then the eye
    /// reveal, and finally the cyborg encounter.
    /// </summary>
    protected IEnumerator<Wait> WagonIsCorrupted()
    {
        var girlSitting = FetchRequiredTarget(GirlFalling, nameof(WagonIsCorrupted));
        var distortedArea = FetchRequiredTarget(DistortedArea, nameof(WagonIsCorrupted));
        FetchRequiredTarget("final_cutscene", nameof(WagonIsCorrupted));
        var cyborgSpawner = FetchRequiredTarget(CyborgSpawner, nameof(WagonIsCorrupted));
        var eye = FetchRequiredTarget(Eye, nameof(WagonIsCorrupted));
        var finalWagonTrigger = FetchRequiredTarget(FinalWagonTrigger, nameof(WagonIsCorrupted));
        var eyeTrigger = FetchRequiredTarget(EyeTrigger, nameof(WagonIsCorrupted));

        //Change to a more scary sound
        SaveServices.SetSoundValue("FionaStressLevel", FionaStressLevel.Scary);

        //Deactivate collider
        var collider1 = EntityServices.FetchTarget(Entity, World, "collider_door1");
        // Clearing SOLID lets the player pass the two door colliders. OpenDoorToHome adds the flag
        // back.
        if (collider1 is not null)
            collider1.SetCollider(collider1.GetCollider().WithoutLayerFlag(CollisionLayersBase.SOLID));
        var collider2 = EntityServices.FetchTarget(Entity, World, "collider_door2");
        if (collider2 is not null)
            collider2.SetCollider(collider2.GetCollider().WithoutLayerFlag(CollisionLayersBase.SOLID));

        FetchRequiredTarget("pipe-watcher", nameof(WagonIsCorrupted)).SendStartMessage();

        var effectContext = RoadRenderServices.GetRoadRenderContextForCutscene();
        // Reuses keys 300 and 301, so these Neverway palettes replace the ride's palettes under
        // the same handles.
        effectContext.AddPaletteLayer(300, new PaletteLayer("Neverway", new SinglePalette("palette_neverway_dark"), PaletteTarget.Main, 0.4f));
        effectContext.AddPaletteLayer(301, new PaletteLayer("Creepy Mask", new SinglePalette("palette_neverway_dark"), PaletteTarget.Mask, 0.2f));        
        SaveServices.GetOrCreateSave().AdvanceToNeverway();
        // Set to 1 here and reset to 0 at the end of GoToNeverway.
        effectContext.Neverway = 1;

        RoadEffectServices.SetNoise(effectContext, true);
        Murder.Services.SoundServices.Play(LibraryServices.GetUiSoundDatabase().GlitchNoiseEffect);

        yield return Wait.ForSeconds(0.1f);

        RoadEffectServices.SetNoise(effectContext, false);

        // Move the girl from the sitting pos to a higher one
        var girlNoSit = FetchRequiredTarget(Girl, nameof(WagonIsCorrupted));
        // The girl loses her collider, interaction and balloon first, so she can't be talked to
        // while she is moved to Girl_Walk1 and walks to Girl_Walk2.
        girlNoSit.RemoveCollider();
        girlNoSit.TryFetchChild("Interaction")?.Destroy();
        girlNoSit.TryFetchChild("Balloon")?.Destroy();
        girlNoSit.SetGlobalPosition(FetchRequiredAnchor("Girl_Walk1", nameof(WagonIsCorrupted)));
        girlNoSit.PlaySpriteAnimation(["idle_e"]);
        girlNoSit.SetFlipSprite(ImageFlip.Horizontal);

        yield return Wait.ForSeconds(0.5f);

        RoadEffectServices.SetGlitch(effectContext, 0.5f);
        RoadEffectServices.SetNoise(effectContext, true, true);

        yield return Wait.ForSeconds(0.1f);

        RoadEffectServices.SetNoise(effectContext, false);
        RoadEffectServices.SetGlitch(effectContext, 0.5f);

        girlNoSit.PlaySpriteAnimation(["walk_e"]);
        girlNoSit.SetMoveToPerfect(FetchRequiredAnchor("Girl_Walk2", nameof(WagonIsCorrupted)), 1f);

        yield return Wait.ForSeconds(1);

        girlNoSit.Destroy();
        girlNoSit = null;

        var player = World.GetUniqueEntityPlayer();

        RoadEffectServices.SetGlitch(effectContext, 0.05f);

        // Wait for a change to happen
        var startingPosition = player.GetGlobalPosition().ToCellPoint();
        while (player.GetGlobalPosition().ToCellPoint() == startingPosition)
        {
            yield return Wait.NextFrame;
        }
        // Stop the loop sound
        SaveServices.SetSoundValue("TrainParameterProgression", TrainParameterProgression.WalkAgain);

        // If the player is in final cutscene area
        while(!finalWagonTrigger.HasPlayerInside())
        {
            yield return Wait.NextFrame;
        }

        cyborgSpawner.TryFetchChild("Solid")?.Activate();

        yield return Wait.ForSeconds(1f);

        // The falling version of the girl faces right with no flip before "fall" plays. It is
        // deactivated 0.8 s after the animation reports completion.
        girlSitting.SetFacing(Direction.Right);
        girlSitting.RemoveFlipSprite();
        girlSitting.PlaySpriteAnimationOnce("fall");

        yield return Wait.ForMessage<AnimationCompleteMessage>(girlSitting, 2f);

        yield return Wait.ForSeconds(0.8f);

        girlSitting.Deactivate();

        while(!eyeTrigger.HasPlayerInside())
        {
            yield return Wait.NextFrame;
        }

        // This freeze covers only the eye reveal and the player's fall. The using block ends it
        // before the cyborg fight.
        using (new FreezeForCutscene(World, FreezeForCutsceneFlags.ForcePlayerCollider))
        {
            SaveServices.SetSoundValue("TrainParameterProgression", TrainParameterProgression.TriggerMonsterEntering);

            eye.PlaySpriteAnimation(["reveal", "idle"]);
            player.SetFacing(Direction.Left);

            // Passed as the animation asset behind the "fall_e" and "fallen_e" overload.
            Guid fallen = LibraryServices.TryGetAnimation(PlayerAnimation.FallSide);

            player.PlayAnimationOverload(["fall_e", "fallen_e"], AnimationOverloadProperties.Loop | AnimationOverloadProperties.IgnoreProgress, 0, fallen);

            yield return Wait.ForSeconds(1.1f);

            // Keeps the player's speed and acceleration and replaces the third setting with 0.25
            // for the 100-unit push to the right. The original agent is restored as soon as the
            // animation completes.
            AgentComponent agent = player.GetAgent();
            player.SetAgent(agent.Speed, agent.Acceleration, 0.25f);
            player.SetVelocity(new Vector2(100f, 0f));

            yield return Wait.ForMessage<AnimationCompleteMessage>(player, 3f);

            player.SetAgent(agent);
            player.SetFacing(Direction.Left);

            yield return Wait.ForSeconds(2f);

            player.PlayAnimationOverload("stand_e", AnimationOverloadProperties.IgnoreProgress, 0, fallen);

            yield return Wait.ForMessage<AnimationCompleteMessage>(player, 1f);
        }

        // Both calls are made before the spawner is triggered, so they apply for the whole cyborg
        // encounter.
        Entity.SetBlockPlayerDeath();
        player.SetClampHealthOnOne();

        cyborgSpawner.SendInteractMessage();
        distortedArea.Activate();

        // Waits up to 9 s from cachedTime, or less if a StartMessage sets _triggered.
        float maxTime = 9f;
        float cachedTime = Game.Now;

        _triggered = false;
        while (Game.Now - cachedTime <= maxTime && !_triggered)
        {
            yield return Wait.NextFrame;
        }

        SaveServices.SetSoundValue("IsTrainMoving", false);

        yield return Wait.ForSeconds(0.9f);

        SaveServices.SetSoundValue("TrainParameterProgression", TrainParameterProgression.WeirdMontage);
        distortedArea.Deactivate();

        // GoTo runs GoToNeverway as the next state once this one finishes.
        yield return GoTo(GoToNeverway);
    }

    /// <summary>
    /// Moves the player and a hand-driven camera through two cursed anchors with glitch cuts, then
    /// returns both to Center and zooms back in.
    /// </summary>
    protected IEnumerator<Wait> GoToNeverway()
    {
        var targetCamera = EntityServices.FetchTarget(Entity, World, EntityTarget);

        var cameraShaker = EntityServices.FetchTarget(Entity, World, CameraShaker);

        // Both targets must exist. Otherwise an error is logged and nothing in the scene changes.
        if (targetCamera is null || cameraShaker is null)
        {
            GameLogger.Error($"Invalid camera for {nameof(TrainCameraCinematicStateMachine)}");
            yield break;
        }
        EntityServices.FetchTarget(Entity, World, "ambience-moving")?.Deactivate();

        // With camera following turned off, the direct camera.Position writes below decide the
        // view.
        World.DeactivateSystem<CameraFollowSystem>(false);
        
        cameraShaker?.Destroy();

        var camera = ((MonoWorld)World).Camera;

        // Subtracting half the view size from an anchor centres the camera on it. For example, a
        // 320×180 view gives half = (160, 90), so anchor (500, 300) becomes position (340, 210).
        Vector2 half = new Vector2(camera.Width, camera.Height) / 2f;

        var player = World.GetUniqueEntityPlayer();

        RoadRenderContext effectContext = RoadRenderServices.GetRoadRenderContextForCutscene();
        // The player is both stopped and given a forced collider for all the teleports.
        using (new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer | FreezeForCutsceneFlags.ForcePlayerCollider))
        {
            player.SetVerticalPosition(2f, -50f, true);
            EntityServices.TurnFaceTowards(player, Direction.Down, 0.4f);

            yield return Wait.ForSeconds(0.4f);

            PlayerServices.RemovePlayerModifiers(player);
            player.SetFacing(Direction.Down);

            // Remove all the monsters
            foreach (var mob in World.GetEntitiesWith(typeof(IsEnemyComponent)))
            {
                mob.Deactivate();
            }

            // Saved so the view can return here before the zoom. It is reset to Center after the
            // freeze ends.
            var oldPos = camera.Position;

            Entity.SendAnimationEventMessage("cut");

            var cursed1 = CinematicServices.GetAnchorPosition(Entity, "Cursed1");
            player.SetPosition(cursed1);

            // Each teleport moves the player and the camera together, so the view cuts instantly
            // to the new anchor.
            camera.Position = cursed1 - half;
            RoadEffectServices.SetGlitch(effectContext, 0.05f);
            RoadEffectServices.SetNoise(effectContext, true, false);

            yield return Wait.ForSeconds(0.1f);

            RoadEffectServices.SetGlitch(effectContext, 0.1f);
            RoadEffectServices.SetNoise(effectContext, false, false);

            effectContext.Camera.Shake(1, 1);

            var eyesOnMeAnim = LibraryServices.TryGetAnimation(PlayerAnimation.LookBack);
            player.PlayAnimationOverload(["startled", "startled_idle"], AnimationOverloadProperties.Loop | AnimationOverloadProperties.IgnoreProgress, 0, eyesOnMeAnim);

            yield return Wait.ForSeconds(2.5f);

            RoadEffectServices.SetNoise(effectContext, true, false);

            yield return Wait.ForSeconds(0.1f);

            RoadEffectServices.SetNoise(effectContext, false, false);

            targetCamera.PlaySpriteAnimation(["open-close"]);
            Entity.SendAnimationEventMessage("cut");

            effectContext.Camera.Shake(0.5f, 0.25f);

            var cursed2 = FetchRequiredAnchor("Cursed2", nameof(GoToNeverway));
            player.SetPosition(cursed2);
            camera.Position = cursed2 - half;

            player.SetFacing(Direction.Up);
            // No animation asset is passed here, unlike the earlier overloads, which each pass a
            // looked-up Guid.
            player.PlayAnimationOverload(["look_back", "fall_back"], AnimationOverloadProperties.IgnoreProgress, 0, null);

            yield return Wait.ForSeconds(2.4f);

            player.SetFacing(Direction.Down);

            yield return Wait.ForSeconds(2f);

            var leftovers = FetchRequiredAnchor(Center, nameof(GoToNeverway));
            player.SetPosition(leftovers);
            camera.Position = oldPos;

            RoadEffectServices.SetNoise(effectContext, true, false);

            yield return Wait.ForSeconds(0.1f);

            RoadEffectServices.SetNoise(effectContext, false, false);
            RoadEffectServices.SetGlitch(effectContext, 0);
            // Clears the glitch and Neverway values set earlier, so the zoom plays on a normal
            // image.
            effectContext.Neverway = 0f;

            RoadEffectServices.StartZoomFromCurrent(World, 1f, 5f);
        }

        // Reset position
        camera.Position = FetchRequiredAnchor(Center, nameof(GoToNeverway)) - half;

        yield return GoTo(OpenDoorToHome);
    }

    /// <summary>
    /// Restores the wagon after Neverway: it saves progress flags, stops the trains, makes the door
    /// colliders solid again, opens the way home, applies the trauma buff, and leaves for
    /// PreviousWorld when the lower trigger is interacted with.
    /// </summary>
    private IEnumerator<Wait> OpenDoorToHome()
    {
        var upDoor = FetchRequiredTarget(UpDoor, nameof(OpenDoorToHome));
        var lightTrig = FetchRequiredTarget(Lights, nameof(OpenDoorToHome));

        var save = SaveServices.GetOrCreateSave();
        var player = World.GetUniqueEntityPlayer();

        SaveServices.SetSoundValue("FionaStressLevel", FionaStressLevel.None);

        // Time-sensitive buffs are cleared and SawNeverway is recorded before the lower trigger
        // lookup, so they are saved even if that lookup fails.
        save.RemoveAllTimeSensitiveBuffs(World, true);
        SaveServices.SetGameplayValue(nameof(Road.Core.Dialogs.GameplayBlackboard.SawNeverway), true);

        var trains = World.GetEntitiesWith(typeof(MovingTrainComponent));
        foreach (var train in trains)
        {
            string? stopAnim = train.GetMovingTrain().StopAnimation;
            if (stopAnim is not null)
                EntityServices.PlaySpriteAnimation(train, [stopAnim]);
            else
                EntityServices.PlaySpriteAnimation(train, ["stopped"]);
        }

        var doorDownTrigger = EntityServices.FetchTarget(Entity, World, DoorDownTrigger);
        if (doorDownTrigger is null)
        {
            GameLogger.Error($"Invalid doorDownTrigger for {nameof(TrainCameraCinematicStateMachine)}");
            yield break;
        }

        // Adds back the SOLID flag that WagonIsCorrupted removed, so the door colliders block the
        // player again.
        var colliderDoor1 = EntityServices.FetchTarget(Entity, World, "collider_door1");
        if (colliderDoor1 is not null)
            colliderDoor1.SetCollider(colliderDoor1.GetCollider().WithLayerFlag(CollisionLayersBase.SOLID));

        var colliderDoor2 = EntityServices.FetchTarget(Entity, World, "collider_door2");
        if (colliderDoor2 is not null)
            colliderDoor2.SetCollider(colliderDoor2.GetCollider().WithLayerFlag(CollisionLayersBase.SOLID));

        save.UnequipSlot(World,EquipmentSlot.Sword);
        save.AdvanceToMidnight(World);

        using (new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer))
        {
            upDoor.PlaySpriteAnimation(["closed"]);

            var effectContext = RoadRenderServices.GetRoadRenderContextForCutscene();
            // Both ride layers are faded out. The mask layer is then re-added under key 301 with
            // the cozy palette, and the main layer stays off.
            effectContext.RemovePaletteLayer(300,0.5f);
            effectContext.RemovePaletteLayer(301,0.1f);

            effectContext.AddPaletteLayer(301, new PaletteLayer("Creepy Mask", new SinglePalette("palette_cozy"), PaletteTarget.Mask, 0.2f));

            lightTrig?.PlaySpriteAnimation(["door_opening", "door_open"]);

            yield return Wait.ForSeconds(1);

            // Deactivating the trigger's "Solid" child opens the way to the lower door after the 1
            // s light animation.
            var barrier = doorDownTrigger.TryFetchChild("Solid");
            barrier?.Deactivate();

            FetchRequiredTarget("palette-lights", nameof(OpenDoorToHome)).Activate();

            // The buff is applied once the player's animation completes, with a limit of 7.5 s,
            // and still inside the freeze.
            yield return Wait.ForMessage<AnimationCompleteMessage>(player, 7.5f);

            save.AddBuff(World, player, TraumaBuff, true);
        }

        // The player's exit is triggered by interacting with the lower trigger, not just by
        // standing inside it.
        yield return Wait.ForMessage<InteractMessage>(doorDownTrigger);

        using var _2 = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);

        player.SetAgentImpulse(Direction.Down, AgentImpulseFlags.IgnoreFacing);
        World.AddEntity(new FadeScreenWithSolidColorComponent(3, Palette.Colors[1], FadeType.In, 0.5f, 1f));

        yield return Wait.ForSeconds(0.5f);

        Murder.Services.SoundServices.Stop(SoundLayer.Music, true);
        Murder.Services.SoundServices.Stop(SoundLayer.Ambience, true);
        SaveServices.TrackNextWorldEntrance(WorldServices.Guid(World), "Train", PreviousWorld, "Train");
        SaveServices.PersistWorld(World);
        SaveServices.TrackNextWorldAndSave(PreviousWorld, false);
        Game.Instance.QueueWorldTransition(PreviousWorld);
    }


    /// <summary>
    /// The base handler runs first. ArrivedMessage switches to ReturnFromWork from any state.
    /// StartMessage only sets _triggered, which matters only during WagonIsCorrupted's 9 s wait.
    /// </summary>
    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);

        if (message is ArrivedMessage)
        {
            Transition(ReturnFromWork);
        }
        else if (message is StartMessage)
        {
            _triggered = true;
        }
    }

    /// <summary>
    /// This is an easy way to hide and show monsters from night mare
    /// Complex things would be needed if for some reason we have animations for even weirder entities
    /// </summary>
    private static bool PlayMonsterAnimationIfPossible(Entity? monster)
    {
        // Returns false, with no effect, when the entity is null or the player is inside its area.
        // Otherwise it plays "spawn" then "weird", activates any "Solid" child, and returns true.
        if (monster is null)
            return false;

        if (monster!.HasPlayerInside())
            return false;

        EntityServices.PlaySpriteAnimation(monster!, ["spawn", "weird"]);

        Entity? monsterSolid = monster?.TryFetchChild("Solid");
        monsterSolid?.Activate();

        return true;
    }

    /// <summary>
    /// Reverses the spawn: it plays "normal" and deactivates any "Solid" child. GoToWork calls it
    /// for every SpookyComponent entity.
    /// </summary>
    private static void HideMonster(Entity? monster)
    {
        if (monster is null)
            return;

        if (monster is not null)
        {
            EntityServices.PlaySpriteAnimation(monster!, ["normal"]);
            Entity? monsterSolid = monster?.TryFetchChild("Solid");
            monsterSolid?.Deactivate();
        }
    }
}
