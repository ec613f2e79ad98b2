/*
 * Runs apartment-scene sequences as coroutine state machines that yield Wait values and switch
 * states with GoTo. A cutscene waits for an interaction, with an optional world rule as a gate,
 * then freezes the player under cinematic borders. A traffic machine builds a fixed pool of car
 * entities and sends them one at a time between two anchors, forever. Two train machines stage an
 * arrival that ends in a world transition and a departure after the player steps off. Targets and
 * anchors are looked up by the string names held in their readonly fields.
 */
using Bang;
using Bang.StateMachines;
using Murder.Assets;
using Murder.Attributes;
using Murder.Utilities.Attributes;
using Bang.Entities;
using Murder;
using Murder.Components;
using Murder.Core.Graphics;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Road.Components;
using Road.Core;
using Road.Services;
using System.Numerics;

namespace Road.StateMachines;

public class PauseAgentAndTalkCutscene : CutsceneStateMachine
{
    /// <summary>
    /// The running state is not kept when the game is saved.
    /// </summary>
    protected override bool PersistStateOnSave => false;

    public PauseAgentAndTalkCutscene()
    {
        State(WaitUntil);
    }

    public IEnumerator<Wait> WaitUntil()
    {
        yield return Wait.ForMessage<InteractMessage>();

        // With no rule on the entity, any interaction goes straight to StartTalking. If a rule
        // exists but the world does not match it, the interaction is dropped and the machine waits
        // for a new one.
        if (Entity.TryGetOnlyApplyOnRule() is { } onlyApplyOnRule)
        {
            if (!World.Match(onlyApplyOnRule))
            {
                // Yielding a frame first keeps the state from being re-entered within the same
                // frame.
                yield return Wait.NextFrame;
                yield return GoTo(WaitUntil);
            }
        }

        yield return GoTo(StartTalking);
    }

    public IEnumerator<Wait> StartTalking()
    {
        using var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);
        using var cinematic = new CinematicBorder(World);

        yield break;
    }

}
public class ApartmentCarsPassingStateMachine : StateMachine
{
    /// <summary>
    /// Index of the next car to dispatch in _carPool, kept in 0..9 by the modulo in Traffic and
    /// saved with the machine.
    /// </summary>
    [Serialize, HideInEditor] private int _index;

    [GameAssetId<PrefabAsset>] public readonly Guid Car = Guid.Empty;
    [Anchor] public readonly string StartPosition = string.Empty;
    [Anchor] public readonly string TargetPosition = string.Empty;

    /// <summary>
    /// Entity ids of the ten cars that Initialize creates. Each dispatch looks its car up again by
    /// id.
    /// </summary>
    [Serialize, HideInEditor] private readonly int[] _carPool = new int[10];

    public ApartmentCarsPassingStateMachine()
    {
        State(Prepare);
    }

    /// <summary>
    /// The pool is filled once here, before Traffic starts using the stored ids.
    /// </summary>
    public IEnumerator<Wait> Prepare()
    {
        Initialize();

        yield return GoTo(Traffic);
    }

    public IEnumerator<Wait> Traffic()
    {
        if (CinematicServices.TryGetAnchorPosition(Entity, StartPosition) is not { } startPosition ||
            CinematicServices.TryGetAnchorPosition(Entity, TargetPosition) is not { } targetPosition)
        {
            GameLogger.Error("Missing start and target car position.");
            yield break;
        }

        // Parks every car at the start anchor so none stay at a stale position.
        for (int i = 0; i < _carPool.Length; i++)
        {
            World.GetEntity(_carPool[i]).SetPosition(startPosition);
        }
        
        // Only X is used. Start X 400 and target X 0 give a distance of 400, which is positive
        // when the start lies to the right of the target.
        float distance = startPosition.X - targetPosition.X;

        float previousArrivalTime = 0;

        while (true)
        {
            var car = World.GetEntity(_carPool[_index]);
            
            float migrationSpeed = Game.Random.NextFloat(80, 100);
            float timeOut = Game.Random.NextFloat(2, 10);

            // arrivalTime is a duration, and arrivals are kept at least 2 s apart. Example:
            // distance 400 and speed 80 give 5 s. If Now is 10 and the previous car arrives at 14,
            // then 15 <= 16, so the duration becomes 14 + 2 - 10 = 6 s and this car drives slower.
            float arrivalTime = distance / migrationSpeed + Game.Now <= previousArrivalTime + 2 ?
                previousArrivalTime + 2 - Game.Now :
                distance / migrationSpeed;

            // Stored as an absolute time so the next car's check can compare against it.
            previousArrivalTime = arrivalTime + Game.Now;

            car.SetFlipSprite(ImageFlip.Horizontal);
            car.SetPosition(startPosition);
            car.SetMoveToPerfect(targetPosition, arrivalTime, EaseKind.Linear, MoveToPerfectSettings.None);
            
            // A random gap of 2 to 10 s passes before the next car leaves. A car is reused only
            // after the other nine have been sent.
            yield return Wait.ForSeconds(timeOut);

            // The index wraps from 9 back to 0.
            _index++;
            _index %= _carPool.Length;
        }
    }

    private void Initialize()
    {
        for (int i = 0; i < _carPool.Length; i++)
        {
            _carPool[i] = AssetServices.Create(World, Car).EntityId;
        }
    }
}

/// <summary>
/// Animation events sent to the train below.
/// </summary>
[EventMessages("Stopping", "Stop")]
public class ApartmentTrainArrivingStateMachine : StateMachine
{
    [Target] public readonly string Trigger = string.Empty;
    [Target] public readonly string Train = string.Empty;
    [Anchor] public readonly string TrainGoal = string.Empty;
    [Target] public readonly string PreTrainCollider = string.Empty;
    [GameAssetId<WorldAsset>] public readonly Guid NextWorld = Guid.Empty;

    public ApartmentTrainArrivingStateMachine()
    {
        State(WaitToArrive);
    }

    /// <summary>
    /// When the switch is interacted with, the train plays its Stopping event, and after 10 s
    /// control moves on to Arrive.
    /// </summary>
    public IEnumerator<Wait> WaitToArrive()
    {
        var switchEntity = EntityServices.FetchTarget(Entity, World, Trigger);
        var train = EntityServices.FetchTarget(Entity, World, Train);

        if (train == null || switchEntity == null)
        {
            GameLogger.Error($"Unable to find {Trigger} target.");
            yield break;
        }
        
        yield return Wait.ForMessage<InteractMessage>(switchEntity);

        train.SendAnimationEventMessage("Stopping");
        yield return Wait.ForSeconds(10);
        
        yield return GoTo(Arrive);
    }
    
    public IEnumerator<Wait> Arrive()
    {
        var preTrainCollider = EntityServices.FetchTarget(Entity, World, PreTrainCollider);
        var train = EntityServices.FetchTarget(Entity, World, Train);

        if (train == null || preTrainCollider == null)
        {
            GameLogger.Error($"Unable to find {Train} target.");
            yield break;
        }

        // The train eases to TrainGoal over 4 s. The two 2 s waits below make the Stop event land
        // as this move ends.
        train.SetMoveToPerfect(CinematicServices.GetAnchorPosition(Entity, TrainGoal), 4, EaseKind.CircOut, MoveToPerfectSettings.None);

        var door = train.TryFetchChild("door");
        if (door == null)
        {
            GameLogger.Error("No door for the train?");
            yield break;
        }
        
        yield return Wait.ForSeconds(2);
        
        door.PlaySpriteAnimation("closed");
        
        yield return Wait.ForSeconds(2);
        
        train.SendAnimationEventMessage("Stop");

        // The blocking collider is removed while the door opens, so the player can reach the train
        // trigger.
        preTrainCollider.Deactivate();
        door.SetToggleDoor(ToggleDoorStyle.Open);

        var trigger = train.TryFetchChild("trigger");
        if (trigger == null)
        {
            GameLogger.Error("No trigger for the train?");
            yield break;
        }
        
        yield return Wait.ForMessage<InteractMessage>(trigger);

        var player = World.TryGetUniqueEntityPlayer();
        if (player == null)
        {
            GameLogger.Error("No player for the train?");
            yield break;
        }

        using var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);
        using var cinematic = new CinematicBorder(World);

        // Y decreases, so the player walks 40 units up into the train.
        player.SetMoveTo(player.GetGlobalPosition() + new Vector2(0,-40));
        
        World.AddEntity(new FadeScreenWithSolidColorComponent(3, Palette.Colors[1], FadeType.Pop, 0.5f, 1f));
        
        // The fade runs for half a second before audio stops and the game saves.
        yield return Wait.ForSeconds(0.5f);
        
        SoundServices.Stop(SoundLayer.Music, true);
        SoundServices.Stop(SoundLayer.Sfx, true);
        
        // The steps run in order: record the "Train" entrance for the next world, persist this
        // world, save with the next world as current, then queue the transition.
        SaveServices.TrackNextWorldEntrance(World.Guid(), "Train", NextWorld, "Train");
        SaveServices.PersistWorld(World);
        SaveServices.TrackNextWorldAndSave(NextWorld);
        Game.Instance.QueueWorldTransition(NextWorld);
    }
}

[EventMessages("StartMoving", "Moving")]
public class ApartmentTrainArrivingFromWork : StateMachine
{
    [Target] public readonly string Train = string.Empty;
    [Target] public readonly string PretrainCollider = string.Empty;
    [Anchor] public readonly string LeaveGoal = string.Empty;

    [Target] public readonly string HazardMan1 = string.Empty;
    [Target] public readonly string HazardMan2 = string.Empty;

    [Target] public readonly string Sign = string.Empty;
    
    public ApartmentTrainArrivingFromWork()
    {
        State(WaitToArrive);
    }

    /// <summary>
    /// The sign stays inactive until this entity is interacted with, and is switched on again after
    /// that.
    /// </summary>
    public IEnumerator<Wait> WaitToArrive()
    {
        var restartSignInteractable = EntityServices.FetchTarget(Entity, World, Sign);
        if (restartSignInteractable != null)
            restartSignInteractable.Deactivate();
        
        yield return Wait.ForMessage<InteractMessage>();
        
        MisplaceServices.ActivateMisplaceEffects(World);
        
        var hazard1 = EntityServices.FetchTarget(Entity, World, HazardMan1);
        var hazard2 = EntityServices.FetchTarget(Entity, World, HazardMan2);
        var hazardSign1 = EntityServices.FetchTarget(Entity, World, "HazardSign1");
        var hazardSign2 = EntityServices.FetchTarget(Entity, World, "HazardSign2");
        
        var trainSignObstacle = EntityServices.FetchTarget(Entity, World, "TrainSign");
        var signEntity = EntityServices.FetchTarget(Entity, World, Sign);

        // The hazard entities and their signs are optional, so a missing one is skipped.
        if (hazard1 != null) hazard1.Deactivate();
        if (hazard2 != null) hazard2.Deactivate();
        
        if (hazardSign1 != null) hazardSign1.Deactivate();
        if (hazardSign2 != null) hazardSign2.Deactivate();

        if (signEntity != null) signEntity.Activate();
        
        var train = EntityServices.FetchTarget(Entity, World, Train);
        var preTrainCollider = EntityServices.FetchTarget(Entity, World, PretrainCollider);
        var door = train?.TryFetchChild("door");

        // Only the train, its door and the collider are required. A null train also yields a null
        // door through the ?. operator.
        if (train is null || door is null || preTrainCollider is null)
        {
            GameLogger.Error($"Unable to find {Train} for TrainWayBackController.");
            yield break;
        }
        // The player is frozen, placed at SpawnPosition as the door opens, then walked to MoveTo.
        // The loop waits frame by frame until the walk ends, and the freeze lifts when the block
        // exits.
        using (var freeze = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer))
        {
            var player = World.GetUniqueEntityPlayer();
            player.SetPosition(CinematicServices.GetAnchorPosition(Entity, "SpawnPosition"));
            door.SendOpenedMessage();
            
            player.SetMoveTo(CinematicServices.GetAnchorPosition(Entity, "MoveTo"));

            while (player.IsMoving())
            {
                yield return Wait.NextFrame;
            }
        }

        // Blocks the track again and shuts the door behind the player before the train leaves.
        preTrainCollider.Activate();
        door.SetToggleDoor(ToggleDoorStyle.Close);

        yield return Wait.ForSeconds(0.5f);
        
        train.SendAnimationEventMessage("StartMoving");

        yield return Wait.ForSeconds(1.5f);
        
        if (trainSignObstacle != null)
            trainSignObstacle.SendSkipMessage();
        
        // CircIn starts slowly and speeds up over 4 s. The moving sound is cut off after 2 s.
        train.SetMoveToPerfect(CinematicServices.GetAnchorPosition(Entity, LeaveGoal), 4, EaseKind.CircIn, MoveToPerfectSettings.None);
        
        var movingSoundEventId = train.TryGetSoundForEvent("Moving");
        
        if (movingSoundEventId is not null)
            SoundServices.Play(movingSoundEventId.Value, train);
        
        yield return Wait.ForSeconds(2);
        
        SoundServices.Stop(movingSoundEventId, true, train.EntityId);
    }
}
