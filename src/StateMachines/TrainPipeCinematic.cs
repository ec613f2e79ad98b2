/*
 * Plays a two-door pipe puzzle after a StartMessage. Both doors are shown closed with their
 * interactions enabled, and the machine then waits for the player to enter area1 or area2.
 * Entering one area keeps that area's door in _door, while the other door plays "moving" and loses
 * its interaction. When the kept door is interacted with, the player is frozen and walked to the
 * door's "pull" point to play the pull animation. A pipe item is then dropped, and it spins until
 * it lands. _door is the only link between GoWeird and WaitToOpenDoor. _sawBrokenWagon is set from
 * OnMessage and decides whether the placed "pipe" target gets activated.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Components.Graphics;
using Murder.Core;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Messages;
using Road.Services;
using System;
using System.Collections.Generic;
using System.Numerics;

namespace Road.StateMachines;

public class TrainPipeCinematic : CutsceneStateMachine
{
    protected override bool PersistStateOnSave => false;

    [GameAssetId<ItemAsset>]
    public readonly Guid Pipe = Guid.Empty;

    private Entity _door = null!;

    /// <summary>
    /// Set to true by OnMessage on any InteractMessage that reaches this machine's entity; once
    /// true, the placed "pipe" target is left inactive.
    /// </summary>
    private bool _sawBrokenWagon = false;
    public TrainPipeCinematic()
    {
        State(WaitForNeverway);
    }

    protected IEnumerator<Wait> WaitForNeverway()
    {
        yield return Wait.ForMessage<StartMessage>();
        yield return GoTo(GoWeird);
    }

    protected IEnumerator<Wait> GoWeird()
    {
        Entity area1 = this.FetchRequiredTarget("area1", nameof(GoWeird));
        Entity area2 = this.FetchRequiredTarget("area2", nameof(GoWeird));

        Entity door1 = this.FetchRequiredTarget("door1", nameof(GoWeird));
        EntityServices.PlaySpriteAnimation(door1, "pipe_closed");
        door1.TryFetchChild("Interaction")?.Activate();

        Entity door2 = this.FetchRequiredTarget("door2", nameof(GoWeird));
        EntityServices.PlaySpriteAnimation(door2, "pipe_closed");
        door2.TryFetchChild("Interaction")?.Activate();

        while (true)
        {
            // area1 is tested first, so when both areas report the player in the same frame, door1
            // is the one kept.
            if (area1.HasPlayerInside())
            {
                RemovePipeFromDoor(door2);
                _door = door1;
                
                yield return GoTo(WaitToOpenDoor);
            }

            if (area2.HasPlayerInside())
            {
                RemovePipeFromDoor(door1);
                _door = door2;
                
                yield return GoTo(WaitToOpenDoor);
            }

            yield return Wait.NextFrame;
        }
    }

    private void RemovePipeFromDoor(Entity door)
    {
        EntityServices.PlaySpriteAnimation(door, "moving");

        var interaction = door.TryFetchChild("Interaction");
        interaction?.Deactivate();
    }

    protected IEnumerator<Wait> WaitToOpenDoor()
    {
        // Wait until door is interacted
        Entity? interaction = _door?.TryFetchChild("Interaction");
        // This guards against reaching this state with no door chosen, or with a door that has no
        // "Interaction" child; the whole sequence restarts from the first state.
        if (_door == null || interaction == null)
        {
            // If we have no door, we're in an invalid state, restart
            yield return GoTo(WaitForNeverway);
            yield break;
        }

        // The wait is on the door's interaction child rather than on this entity.
        yield return Wait.ForMessage<InteractMessage>(interaction);

        // Wait until the player gets the pipe
        Entity pipe = this.FetchRequiredTarget("pipe", nameof(WaitToOpenDoor));
        
        if (!_sawBrokenWagon)
        {
            pipe.Activate();
        }

        // Both disposables stay alive until the coroutine ends, so the player stays frozen and the
        // border stays up through the final animation wait.
        using var _ = new Road.Services.FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);
        using var __ = new CinematicBorder(World);

        // Once the message is sent we'll move the player to the location
        _door.RemoveHighlightSprite();

        interaction.Destroy();

        Entity player = World.GetUniqueEntityPlayer();

        // Without a "pull" child or a valid position there, the player's own position is used, so
        // the move has nowhere to go.
        Vector2 doorPosition = _door.TryFetchChild("pull")?.GetGlobalPositionIfValid() ?? player.GetPosition().ToVector2();

        player.SetMoveTo(doorPosition);

        while (RoadEntityServices.IsMoving(player))
        {
            yield return Wait.NextFrame;
        }

        player.SetFacing(Direction.Up);

        Guid pullAnimation = LibraryServices.TryGetAnimation(PlayerAnimation.PullPipe);
        EntityServices.PlayAnimationOverload(player, "pull_pipe_city", AnimationOverloadProperties.IgnoreFacing, 0, pullAnimation);

        EntityServices.PlaySpriteAnimation(_door, ["pipe_release", "pipe_released"]);

        // Holds for 2.06 s of the pull animation before the player is eased 15 px downward over
        // 0.5 s.
        yield return Wait.ForSeconds(2.06f);

        player.SetMoveToPerfect(doorPosition + new Vector2(0, 15), 0.5f, Murder.Utilities.EaseKind.QuadInOut);

        var spawnable = Game.Data.GetAsset<ItemAsset>(Pipe);
        // The pipe is thrown from the door toward a point 10 px right and 30 px down. The fifth
        // argument is 175 plus Game.Random.Next(0, 25).
        Entity createdPipe = ItemServices.Drop(
            World,
            doorPosition,
            doorPosition + new Vector2(10, 30),
            spawnable,
            175 + Game.Random.Next(0, 25),
            false,
            null
        );

        // The dropped item takes over the placed pipe's event listener, trigger restriction and
        // situation, so it stands in for that target.
        if (pipe.TryGetEventListener() is EventListenerComponent listener)
        {
            createdPipe.SetEventListener(listener);
        }

        CoroutineServices.RunCoroutine(createdPipe, SpinPipe(createdPipe));
        createdPipe.SetOnlyTriggerInteractionOn(pipe.GetOnlyTriggerInteractionOn());
        createdPipe.SetSituation(pipe.GetSituation());

        // A separate entity replays the door's sprite with "shadow" queued next, and
        // DoNotLoopComponent marks it as not looping.
        Entity animation = World.AddEntity(_door.GetPosition(),
            _door.GetSprite() with { NextAnimations = ["shadow"] },
            new DoNotLoopComponent());

        if (_door.TryGetEventListener() is EventListenerComponent doorListener)
        {
            animation.SetEventListener(doorListener);
        }


        // Ends the cutscene once the player reports AnimationCompleteMessage, with a limit of 10
        // on the wait; the using scopes are then disposed.
        yield return Wait.ForMessage<AnimationCompleteMessage>(player, 10);
    }

    /// <summary>
    /// Runs as a coroutine on the dropped pipe. It shows "spin_piece" while the pipe still has a
    /// vertical position, then plays "hit_ground" followed by "ground".
    /// </summary>
    private IEnumerator<Wait> SpinPipe(Entity pipe)
    {
        EntityServices.PlaySpriteAnimation(pipe, "spin_piece");
        while (pipe.HasVerticalPosition())
        {
            yield return Wait.NextFrame;
        }

        EntityServices.PlaySpriteAnimation(pipe, ["hit_ground", "ground"]);
    }

    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);

        if (message is InteractMessage)
        {
            _sawBrokenWagon = true;
        }
    }
}
