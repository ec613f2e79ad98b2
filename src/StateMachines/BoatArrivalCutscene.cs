/*
 * Plays the first arrival by boat once per save. Start skips and removes the boat if the
 * introduction flag is set; otherwise it sets story flags, lowers stamina, records the arrival day
 * in the serialized _dayArrived, advances to midnight and adds a calendar event. DoScene moves the
 * boat in two legs with the player following, fades the trail, then opens the bridge and returns
 * the camera. WaitUntilSleep stops the machine once the save's day differs from _dayArrived.
 */
using Bang;
using Bang.StateMachines;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Core.Ui;
using System.Collections.Generic;
using System.Linq;
using Murder;
using Murder.Components;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Murder.Attributes;
using Road.Services;
using Bang.Entities;

namespace Road.StateMachines;

public class BoatArrivalCutscene : CutsceneStateMachine
{
    public BoatArrivalCutscene()
    {
        State(Start);
    }
    
    /// <summary>
    /// Day the player has arrived to the archipelago.
    /// </summary>
    [Serialize]
    [HideInEditor]
    private int _dayArrived = 0;

    public IEnumerator<Wait> Start()
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        
        // On a replay the boat and this cutscene entity are destroyed and the machine stops.
        if (save.GameplayBlackboard.PlayedIntroduction)
        {
            EntityServices.FetchTarget(Entity, World, "Boat")?.Destroy();
            Entity.Destroy();
            yield return Wait.Stop;
            yield break;
        }
        
        // The flag is set before the scene runs, so the arrival never plays again even if the
        // scene is cut short.
        SaveServices.SetGameplayValue("PlayedIntroduction", true);
        SaveServices.SetGameplayValue("StoryProgression", 1);
        RoadEntityServices.RefreshPlayer(World);

        // Reset our stamina
        save.SetStamina(World, save.MaxStaminaWithModifiers * 0.22f, StaminaAlertStyle.NoAlert);

        // Remember the day we arrived at the archipelago (today)
        _dayArrived = save.Time.Day;

        // Deep sleep and advance one day ahead
        save.AdvanceToMidnight(World);
        
        // First time village doesn't have any music
        SaveServices.SetGameplayValue("VillageMusicUnavailable", true);

        // Add the event
        var library = LibraryServices.GetRoadLibrary();
        save.AddCalendarEvent(World, library.Calendar.MovedToIsland);
        
        yield return GoTo(DoScene);
    }

    public IEnumerator<Wait> DoScene()
    {
        // The boat target is required here; the later children (exit block, bridge, camera, trail,
        // motor) are each optional.
        var boat = this.FetchRequiredTarget("Boat", nameof(DoScene));

        // Play the boat sound
        var movingEvent = boat.TryGetSoundForEvent("moving");
        if (movingEvent != null)
        {
            SoundServices.Play(movingEvent.Value, SoundLayer.Sfx, SoundProperties.Persist);
        }

        var blockExit = boat.TryFetchChild("Block exit");
        blockExit?.Activate();

        var bridge = boat.TryFetchChild("Bridge");
        // The bridge's carve has its clear path turned off during the trip; the same carve gets it
        // back once the boat arrives.
        var carve = bridge?.GetCarve();
        if (bridge != null && carve != null)
        {
            // Temporarily remove the clear path from it
            carve = carve.Value.WithClearPath(false);
            bridge?.SetCarve(carve.Value);
        }
        
        var camera = World.GetUniqueEntityCameraFollow()!;
        var player = World.GetUniqueEntityPlayer()!;

        // Only the first leg and the 2.5-second wait run frozen and bordered; the boat keeps
        // moving to the midway anchor after control returns.
        using (new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer))
        using (new CinematicBorder(World))
        {
            // Move camera to some place
            var cameraTarget = boat.TryFetchChild("Camera");
            if (cameraTarget != null)
            {
                camera.SetIdTarget(cameraTarget.EntityId);
                camera.SetCameraFollow(true, CameraStyle.Center);
            }
            
            // Move player to the correct direction
            var startPos = CinematicServices.GetAnchorPosition(Entity, "Start");
            player.SetGlobalPosition(startPos);
            player.SetFacing(Direction.Right);
            
            // Move boat closer
            yield return Wait.NextFrame;

            // Move the boat and bring a trail
            var midWayAnchor = CinematicServices.GetAnchorPosition(Entity, "Midway");
            boat.SetMoveToPerfect(midWayAnchor, 18f);

            // The player is tied to the boat's position until RemoveFollowPosition after the
            // second leg.
            player.SetFollowPosition(boat.EntityId, boat.GetGlobalPosition());
            
            yield return Wait.ForSeconds(2.5f);
        }

        while (boat.HasMoveToPerfect())
        {
            yield return Wait.NextFrame;
        }
        
        // Move the boat and bring a trail
        var trailAnchor = CinematicServices.GetAnchorPosition(Entity, "Arrival");
        boat.SetMoveToPerfect(trailAnchor, 10f, EaseKind.QuadOut);

        var trail = boat.TryFetchChild("Trail");
        if (trail != null)
        {
            foreach (var trace in trail.Children)
            {
                var line = World.GetEntity(trace);
                // Each trail line fades out between 1 and 7 seconds from now.
                line.SetFadeSprite(Game.Now + 1f, Game.Now + 7f);
                line.PlaySpriteAnimation("fade");
            }
        }

        while (boat.HasMoveToPerfect())
        {
            yield return Wait.NextFrame;
        }
        
        // Detach boat from the player
        blockExit?.Deactivate();
        player.RemoveFollowPosition();

        var motor = boat.TryFetchChild("Motor");
        motor?.Deactivate();
        
        // Open bridge
        boat.TryPlaySpriteAnimation("bridge_out", "stopped");
        if (bridge != null && carve != null)
        {
            bridge?.SetCarve(carve.Value.WithClearPath(true));
        }

        // Stop boat sound
        if (movingEvent != null)
        {
            SoundServices.Stop(movingEvent.Value, true);
        }

        // Sets the "Dash" gameplay value once the boat has docked.
        SaveServices.SetGameplayValue("Dash", true);
        
        camera.RemoveIdTarget();
        camera.SetCameraFollow(true);
        
        // Wait until it's time to sleep
        yield return GoTo(WaitUntilSleep);
    }
    

    public IEnumerator<Wait> WaitUntilSleep()
    {
        // Wait until tomorrow so it's time to sleep
        RoadSaveData save = SaveServices.GetOrCreateSave();

        // Checks the save's day each frame and stops the machine as soon as it differs from the
        // recorded arrival day.
        while (_dayArrived == save.Time.Day)
        {
            yield return Wait.NextFrame;
        }
        
        yield return Wait.Stop;
    }
}
