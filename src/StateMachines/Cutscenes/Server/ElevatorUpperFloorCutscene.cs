/*
 * Runs an elevator cutscene across two world loads. An InteractMessage on this entity records the
 * interacting entity as the elevator. The first use walks the player in, hides them, plays the
 * descent, records the target world's entrance and moves to the target world. The serialized
 * _wentDown flag then makes the next interaction in this world play the arrival and show the
 * player again. OnStart checks that flag against the save's target entrance: if the load didn't
 * come through this entity, the flag is cleared and the elevator shows idle.
 */
using System.Collections.Generic;
using Bang;
using Bang.StateMachines;
using Murder.Messages;
using Bang.Entities;
using Murder;
using Murder.Assets;
using Murder.Diagnostics;
using Murder.Attributes;
using Murder.Helpers;
using Murder.Utilities;
using Road.Core;
using Road.Interactions;
using Road.Services;
using static Road.Services.SaveServices;
using Murder.Services;
using System;
using System.Numerics;
using Bang.Components;

namespace Road.StateMachines.Cutscenes.Server;

public class ElevatorUpperFloorCutscene : CutsceneStateMachine
{
    /// <summary>
    /// Serialized so that on the next load of this world, OnStart and WaitForUse take the arrival
    /// path instead of the descent.
    /// </summary>
    [Serialize]
    [HideInEditor]
    private bool _wentDown = false;

    /// <summary>
    /// Id of the first entity that sent an InteractMessage, captured in OnMessage; while null,
    /// WaitForUse reports an invalid target and ends.
    /// </summary>
    [Serialize]
    [HideInEditor]
    private int? _elevatorId;

    /// <summary>
    /// Used as both the source and destination entrance name, so the target world needs an entrance
    /// with this same id for the player to spawn there.
    /// </summary>
    private const string EntranceId = "Elevator";
    protected override bool PersistStateOnSave => false;

    [Serialize]
    [GameAssetId<WorldAsset>] 
    private readonly Guid _targetWorld = Guid.Empty;

    public ElevatorUpperFloorCutscene() : base()
    {
        State(WaitForUse);
    }

    protected override void OnStart()
    {
        if (_wentDown)
        {
            var player = World.TryGetUniqueEntityPlayer();
            var elevator = _elevatorId is null ? null : World.TryGetEntity(_elevatorId.Value);

            var targetElevator = GetOrCreateSave().TryGetTargetEntrance(World);
            // Only a load whose saved target entrance is this entity counts as an arrival; any
            // other load with the flag set is treated as a fresh start.
            if (targetElevator is not null && targetElevator.Value.Target.EntityId == Entity.EntityId)
            {
                // The player stays hidden until the arrival branch of WaitForUse sets alpha back
                // to 1.
                player?.SetAlpha(0);
                player?.SetFacing(Direction.Down);
            }
            else
            {
                // We warped by game start, make sure the elevator appears closed
                elevator?.PlaySpriteAnimation("idle");
                // Clearing the flag makes the next interaction start a descent rather than an
                // arrival.
                _wentDown = false;
            }
        }
    }

    public IEnumerator<Wait> WaitForUse()
    {
        yield return Wait.ForMessage<InteractMessage>();

        // Both disposables last until the routine leaves this method, so the player stays frozen
        // and the borders stay up for the whole sequence, including the transition.
        using var _ = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);

        using var __ = new CinematicBorder(World);

        var player = World.GetUniqueEntityPlayer();
        var elevator = _elevatorId is null ? null : World.TryGetEntity(_elevatorId.Value);

        if (elevator is null)
        {
            OnInvalidTarget("elevator");
            yield break;
        }

        elevator.RemoveHighlightSprite();

        var position = CinematicServices.GetAnchorPosition(Entity, "SpawnPosition");

        if (!_wentDown)
        {
            var thomas = NpcServices.FindEntityWithNpcId(World, NpcId.Thomas);
            if (thomas == null)
            {
                OnInvalidTarget();
                yield break;
            }

            // The intro dialogue plays only when Thomas is near the player and the first dialog
            // exists on this entity; otherwise the walk starts at once.
            if (ReactIfNearbyInteraction.IsNpcNearby(World, player, thomas) && DialogueServices.HasDialogue(World, Entity, _dialogs[0]))
            {
                yield return Wait.ForRoutine(DoTalkIntro(_dialogs[0], player, thomas));
            }

            // A normal move runs until it stops, then an eased 0.5 second move places the player
            // exactly on the anchor.
            player.SetMoveTo(position);
            while (player.IsMoving())
            {
                yield return Wait.NextFrame;
            }
            player.SetMoveToPerfect(position, 0.5f, EaseKind.QuadIn);
            yield return Wait.ForSeconds(0.5f);

            // go fully down
            player.SetFacing(Direction.Down);
            elevator.PlaySpriteAnimation("go_down");
            player.SetAlpha(0f);
            yield return Wait.ForSeconds(2f);

            // Mark to load next time this scene gets loaded
            _wentDown = true;

            // Track this elevator so that when we enter our next world we know also where to spawn
            TrackNextWorldEntrance(World.Guid(), EntranceId, _targetWorld, EntranceId);

            // And travel to the world
            yield return Wait.ForRoutine(MapServices.TransitionToScene(_targetWorld, World));

            // Restart the routine
            yield return GoTo(WaitForUse);
        }
        else
        {
            // reset for next time
            _wentDown = false;

            yield return Wait.ForSeconds(0.5f);
            elevator.PlaySpriteAnimation("arrive_down", "idle");
            // The player is revealed only after the elevator's arrival animation reports
            // completion.
            yield return Wait.ForMessage<AnimationCompleteMessage>(elevator);

            player.SetAlpha(1);
            yield return GoTo(WaitForUse);
        }       
    }

    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);
        if (message is InteractMessage im)
        {
            // Only the first interactor is stored; later interactions keep the original elevator
            // id.
            if (_elevatorId is null)
            {
                _elevatorId = im.Interactor?.EntityId;                
            }
        }
    }
}
