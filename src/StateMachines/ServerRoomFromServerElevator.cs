/*
 * Runs the elevator cutscene that moves the player to another world and plays the arrival at the
 * other end. It idles in WaitToInteract; a UseMessage switches to UseElevator and an
 * ArrivedMessage switches to Arrive. UseElevator walks the player to the "panel" anchor, then onto
 * the "go_up" anchor, and hands over to GoToServer. GoToServer plays the lift animation, hides the
 * player and triggers the transition to NextWorldGuid at the "Elevator" entrance. Each cutscene
 * state holds the player freeze and the cinematic border through using declarations for the life
 * of its coroutine.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Core.Ai;
using Murder.Helpers;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Road.Messages;
using Road.Services;
using System.Collections.Generic;

namespace Road.StateMachines;

public class ServerRoomFromServerElevator : CutsceneStateMachine
{
    protected override bool PersistStateOnSave => false;
    [GameAssetId<WorldAsset>]
    public readonly System.Guid NextWorldGuid = System.Guid.Empty;

    public ServerRoomFromServerElevator() : base()
    {
        State(WaitToInteract);
    }

    protected IEnumerator<Wait> WaitToInteract()
    {
        // Does nothing; only OnMessage leaves this state.
        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    protected IEnumerator<Wait> UseElevator()
    {
        using var _ = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);
        using var border = new CinematicBorder(World);

        var player = World.TryGetUniqueEntityPlayer();
        // Without a player the cutscene is abandoned and the machine goes back to idling.
        if (player is null)
        {
            yield return GoTo(WaitToInteract);
        }
        else
        {
            player.SetPathfind(FetchRequiredAnchor("panel", nameof(UseElevator)), PathfindAlgorithmKind.Astar);
            // The pathfind runs over later frames, so the loop waits until the player stops
            // moving.
            while (RoadEntityServices.IsMoving(player))
                yield return Wait.NextFrame;
            
            EntityServices.TurnFaceTowards(player, Direction.Up, 0.25f);
            yield return Wait.ForSeconds(1);

            player.SetMoveTo(FetchRequiredAnchor("go_up", nameof(UseElevator)));
            while (RoadEntityServices.IsMoving(player))
                yield return Wait.NextFrame;

            // After walking to "go_up", snaps the player exactly onto the anchor over 0.15 s with
            // a BackIn ease, then turns them to face down.
            player.SetMoveToPerfect(FetchRequiredAnchor("go_up", nameof(UseElevator)), 0.15f, EaseKind.BackIn);
            EntityServices.TurnFaceTowards(player, Direction.Down, 0.25f);
            yield return Wait.ForSeconds(0.25f);

            yield return GoTo(GoToServer);
        }
    }

    protected IEnumerator<Wait> GoToServer()
    {
        using var _ = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);
        using var border = new CinematicBorder(World);
        EntityServices.PlaySpriteAnimationOnce(Entity, "go_up");
        // The 0.79 s wait is timed against the "go_up" animation before the player is hidden.
        yield return Wait.ForSeconds(0.79f);

        var player = World.GetUniqueEntityPlayer();
        player.SetAlpha(0);
        yield return Wait.ForSeconds(0.4f);

        MapServices.TriggerTransition(World, player, null, new() { NextWorld = NextWorldGuid, NextEntrance = "Elevator" });
        // Holds this state until the world transition replaces the scene.
        while (true)
            yield return Wait.NextFrame;
    }

    protected IEnumerator<Wait> Arrive()
    {
        using var _ = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);
        using var border = new CinematicBorder(World);
        var player = World.GetUniqueEntityPlayer();
        // The player stays hidden through the 0.5 s pause and the 1.185 s arrival animation, then
        // reappears.
        player.SetAlpha(0);
        yield return Wait.ForSeconds(0.5f);

        EntityServices.PlaySpriteAnimation(Entity, "arrive_up", "idle");
        yield return Wait.ForSeconds(1.185f);

        player.SetAlpha(1);

        // At sword quest progress 1, the "Interaction" child, if present, stops responding to the
        // interact button.
        if (SaveServices.GetOrCreateSave().QuestBlackboard.SwordQuestProgress == 1)
        {
            var exit = Entity.TryFetchChild("Interaction");
            if (exit is not null)
                exit.SetDisableInteractOnButtonPress();
        }

        yield return Wait.ForSeconds(0.25f);

        yield return GoTo(WaitToInteract);
    }

    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);

        switch (message)
        {
            case UseMessage _:
                // SwitchState replaces any running state, including WaitToInteract's endless loop.
                SwitchState(UseElevator);
                break;

            case ArrivedMessage _:
                SwitchState(Arrive);
                break;
        }
    }
}
