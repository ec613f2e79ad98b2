/*
 * Runs an elevator that sends the player to _targetWorld and also plays the arrival when the
 * player comes out of it. The unsaved flag _arrivedFromUp chooses the branch. OnStart keeps it
 * true only when the save's target entrance is this entity, in which case it hides the player, and
 * each use in WaitForUse flips it. The departure branch walks the player to the "SpawnPosition"
 * anchor, plays "go_up", records the entrance pair and transitions. The arrival branch plays
 * "arrive_up" and makes the player visible again.
 */
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Components;
using Murder.Services;
using Road.Core;
using Road.Messages;
using Road.Services;
using System.Numerics;
using Murder.Core;
using Murder.Utilities;
using Murder.Helpers;
using Murder.Attributes;
using Murder.Messages;

namespace Road.StateMachines.Cutscenes.Server;

public class ElevatorCutscene : CutsceneStateMachine
{
    private const string EntranceId = "Elevator";
    
    protected override bool PersistStateOnSave => false;
    
    [Serialize]
    [GameAssetId<WorldAsset>]
    private readonly Guid _targetWorld = Guid.Empty;
    
    /// <summary>
    /// Starts true and is flipped on every use, so arrival and departure alternate while this
    /// machine lives.
    /// </summary>
    private bool _arrivedFromUp = true;

    public ElevatorCutscene()
    {
        State(WaitForUse);
    }
    
    protected override void OnStart()
    {
        if (_arrivedFromUp)
        {
            var save = SaveServices.GetOrCreateSave();

            if (save.TryGetTargetEntrance(World) is { } spawnInformation && spawnInformation.Target.EntityId == Entity.EntityId)
            {
                World.TryGetUniqueEntityPlayer()?.SetAlpha(0f);

                if (World.TryGetUniqueEntityPlayer() is Entity player)
                {
                    player.SetFacing(Direction.Down);
                }
                
                return;
            }

            _arrivedFromUp = false;
        }
    }
    
    public IEnumerator<Wait> WaitForUse()
    {
        // Both branches begin only after an InteractMessage reaches this entity, and that includes
        // the arrival.
        yield return Wait.ForMessage<InteractMessage>();
        
        using FreezeForCutscene freeze = new(World, FreezeForCutsceneFlags.StopPlayer);
        using CinematicBorder border = new(World);

        Entity player = World.GetUniqueEntityPlayer();
        // EntranceId names the elevator target here and also the entrance on both sides of the
        // trip, so the elevator in the destination world carries the same id.
        Entity? elevator = EntityServices.FetchTarget(Entity, World, EntranceId);

        if (elevator is null)
        {
            OnInvalidTarget();
            yield break;
        }
        
        elevator.RemoveHighlightSprite();
        
        if (_arrivedFromUp)
        {
            _arrivedFromUp = false;
            yield return Wait.ForSeconds(0.5f);
            elevator.PlaySpriteAnimation("arrive_up", "idle");
            yield return Wait.ForMs(1150);
            // The player, hidden since OnStart, appears 1.15 seconds after "arrive_up" starts.
            player.SetAlpha(1f);

            // When the sword quest progress is exactly 1, pressing the button no longer interacts
            // with the elevator after the arrival.
            if (SaveServices.GetOrCreateSave().QuestBlackboard.SwordQuestProgress == 1)
            {
                elevator.SetDisableInteractOnButtonPress();
            }
            
            yield return Wait.ForSeconds(0.5f);

            yield return GoTo(WaitForUse);
        }
        else
        {
            _arrivedFromUp = true;
            Vector2 position = CinematicServices.GetAnchorPosition(Entity, "SpawnPosition");
            player.SetMoveTo(position);
            // Waits for the walk to finish, then SetMoveToPerfect puts the player exactly on the
            // anchor.
            while (player.IsMoving())
            {
                yield return Wait.NextFrame;
            }
            player.SetMoveToPerfect(position, 0.5f);

            yield return Wait.ForSeconds(0.5f);
            
            player.SetFacing(Direction.Down);
            
            elevator.PlaySpriteAnimation("go_up");
            
            yield return Wait.ForSeconds(0.8f);
            
            player.SetAlpha(0f);
            
            yield return Wait.ForSeconds(0.4f);

            // By this point the player has been invisible for 0.4 seconds. The entrance is
            // recorded before the transition starts, with this world and EntranceId as the origin
            // and _targetWorld with the same id as the destination.
            SaveServices.TrackNextWorldEntrance(World.Guid(), EntranceId, _targetWorld, EntranceId);
            yield return Wait.ForRoutine(MapServices.TransitionToScene(_targetWorld, World));
            
            yield return GoTo(WaitForUse);
        }
    }
}
