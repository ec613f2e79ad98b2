/*
 * Drives an elevator panel through a loop of opening, waiting, then either riding or closing.
 * WaitToOpen waits for an interaction, opens the Elevator target's door under a freeze and border,
 * and moves to WaitToGoDown. That state polls each frame for the player inside the Trigger or
 * ExitTrigger area. Entering Trigger runs SwitchScene, which closes the door, records the entrance
 * and transitions to NextWorld. Entering ExitTrigger closes the door and restores the panel. A
 * StartMessage jumps to Arrive, which opens the door and closes it again after an interaction on
 * ExitTrigger.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Components;
using Murder.Core.Dialogs;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Components;
using Road.Messages;
using Road.Services;
using System.Numerics;
using Murder.Core.Input;
using Murder.Core.Sounds;
using Murder.Attributes;
using Bang;

namespace Road.StateMachines;

/// <summary>
/// Handles the new world when the world starts
/// </summary>
[EventMessages("press")]
public class ApartmentElevatorPanelStateMachine : CutsceneStateMachine
{
    private const string EntranceId = "Elevator";

    protected override bool PersistStateOnSave => false;

    /// <summary>
    /// Target names, resolved at run time into entities through FetchRequiredTarget or
    /// Entity.FetchTarget when each state needs them.
    /// </summary>
    [Target] public readonly string Elevator = string.Empty;
    [Target] public readonly string Trigger = string.Empty;
    [Target] public readonly string ExitTrigger = string.Empty;

    [GameAssetId<WorldAsset>]
    public readonly Guid NextWorld = Guid.Empty;

    [GameAssetId<TodoAsset>]
    public readonly Guid GoToWorkTodo = Guid.Empty;

    public ApartmentElevatorPanelStateMachine()
    {
        State(WaitToOpen);
    }

    public IEnumerator<Wait> WaitToOpen()
    {
        yield return Wait.ForMessage<InteractMessage>();

        Entity elevator = FetchRequiredTarget(Elevator, nameof(WaitToOpen));

        using (var border = new CinematicBorder(World))
        {
            using var _ = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);

            // Open the elevator door
            elevator.SetToggleDoor(ToggleDoorStyle.Open);

            // The timeout of 5 keeps the cutscene from waiting forever if the door never reports
            // completion; the freeze and border end when this block exits.
            yield return Wait.ForMessage<AnimationCompleteMessage>(elevator, timeout: 5);
        }

        yield return GoTo(WaitToGoDown);
    }
    public IEnumerator<Wait> WaitToGoDown()
    {
        Entity trigger = FetchRequiredTarget(Trigger, nameof(WaitToGoDown));
        Entity elevator = FetchRequiredTarget(Elevator, nameof(WaitToGoDown));
        Entity exitTrigger = FetchRequiredTarget(ExitTrigger, nameof(WaitToGoDown));

        var player = World.TryGetUniqueEntityPlayer();

        if (player is null)
        {
            GameLogger.Error("Elevator unable to find a player?");
            yield break;
        }

        bool triggered = false;

        // This is safe for cutscenes
        var start = Game.NowUnscaled;
        // Trigger is checked before ExitTrigger, so if the player stands inside both on the same
        // frame, the ride wins.
        while (true)
        {
            if (trigger.HasPlayerInside())
            {
                triggered = true;
                break;
            }
            else if (exitTrigger.HasPlayerInside())
            {
                break;
            }

            yield return Wait.NextFrame;
        }

        if (triggered)
        {
            yield return GoTo(SwitchScene);
        }

        // Leaving through ExitTrigger closes the door; after Restore the panel goes back to
        // waiting for the next interaction.
        elevator.SetToggleDoor(ToggleDoorStyle.Close);

        yield return Wait.ForMessage<AnimationCompleteMessage>(elevator, timeout: 5);

        Restore();

        yield return GoTo(WaitToOpen);
    }
    public IEnumerator<Wait> SwitchScene()
    {
        Entity? player = World.TryGetUniqueEntityPlayer();
        Entity? elevator = Entity.FetchTarget(World, Elevator);

        GameLogger.Verify(player is not null && elevator is not null);

        using (var _ = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer))
        {
            using var border = new CinematicBorder(World);


            elevator.SetToggleDoor(ToggleDoorStyle.Close);
            // Lets any move already under way finish before the player is turned to face down for
            // the ride.
            while (player.IsMoving())
            {
                yield return Wait.NextFrame;
            }
            player.SetFacing(Murder.Helpers.Direction.Down);

            // We need to wait until the animation starts playing before we can fade to transition
            yield return Wait.ForMessage<AnimationEventMessage>(elevator, 0.2f);

            yield return Wait.NextFrame; // if the anim was super quick, this gives it a beat to breathe till switching worlds

            yield return Wait.ForMessage<AnimationEventMessage>(elevator, 1);

            // Sound effects and ambience are stopped before the entrance is recorded and the scene
            // transition starts.
            SoundServices.Stop(SoundLayer.Sfx, true);
            SoundServices.Stop(SoundLayer.Ambience, true);
            // Pairs this world and the EntranceId with NextWorld and the same EntranceId as the
            // destination entrance, before the transition routine runs.
            SaveServices.TrackNextWorldEntrance(WorldServices.Guid(World), EntranceId, NextWorld, EntranceId);

            yield return Wait.ForRoutine(MapServices.TransitionToScene(NextWorld, World));

            // this is because the game crashed without it; seems like there was a race condition somewhere
            yield return Wait.ForSeconds(2);
        }
        yield return GoTo(Arrive);
    }

    public IEnumerator<Wait> Arrive()
    {
        yield return Wait.ForMessage<InteractMessage>();

        Entity? exitTrigger = FetchRequiredTarget(ExitTrigger, nameof(Arrive));
        Entity? elevator = FetchRequiredTarget(Elevator, nameof(Arrive));

        SoundServices.Stop(SoundLayer.Sfx, true);
        SoundServices.Stop(SoundLayer.Ambience, true);

        // A half-second pause after the sounds stop, before the door opens for the arriving
        // player.
        yield return Wait.ForSeconds(0.5f);

        // Open the elevator door
        elevator.SetToggleDoor(ToggleDoorStyle.Open);

        // The door stays open until an interaction arrives on ExitTrigger; it then closes and the
        // panel resets.
        yield return Wait.ForMessage<InteractMessage>(exitTrigger);

        elevator.SetToggleDoor(ToggleDoorStyle.Close);
        yield return Wait.ForMessage<AnimationCompleteMessage>(elevator, timeout: 5);

        Restore();

        yield return GoTo(WaitToOpen);
    }

    /// <summary>
    /// Removes the DisableInteractOnButtonPress state from the panel entity and plays "panel_off",
    /// returning it to its idle look for the next WaitToOpen.
    /// </summary>
    private void Restore()
    {
        Entity.RemoveDisableInteractOnButtonPress();
        Entity.PlaySpriteAnimation("panel_off");
    }

    protected override void OnMessage(Bang.Components.IMessage message)
    {
        base.OnMessage(message);
        if (message is StartMessage)
        {
            // On a StartMessage the player is turned to face down and the panel goes straight to
            // Arrive, skipping WaitToOpen.
            Entity? trigger = World.TryGetUniqueEntityPlayer();
            trigger?.SetFacing(Murder.Helpers.Direction.Down);
            SwitchState(Arrive);
        }
    }
}
