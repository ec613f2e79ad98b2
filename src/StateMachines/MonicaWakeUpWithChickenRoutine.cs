/*
 * Runs a wake-up cutscene in which Monica appears at the door with a freshly spawned chicken, then
 * hands off to states that walk Monica, and optionally the chicken, to the "thomas-garden" anchor
 * and keep her there. Go spawns the chicken and stores its entity id in a serialized field so
 * later states and Skip can find it again. It starts a KnockStateMachine on the door's "knock"
 * child and waits for any input before running the bed wake-up. It then waits for the player to
 * interact with the door and for the knock machine to end. AssignChickenToArea adopts the chicken
 * into the save, points it at its area and gives it a ChickenStateMachine.
 */
using System.Numerics;
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Core.Ai;
using Murder.Core.Graphics;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Messages;
using Murder.Serialization;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Services;

namespace Road.StateMachines;

public partial class MonicaWakeUpWithChickenRoutine : RoutineStateMachine
{
    [SerializeAttribute]
    [GameAssetIdAttribute<PrefabAsset>]
    private readonly Guid _chicken;
    /// <summary>
    /// Not serialized, unlike _chickenEntityId, so code that needs the chicken falls back to
    /// looking it up by id when this is null.
    /// </summary>
    private Entity _chickenEntity;
    /// <summary>
    /// Applied as a cutscene-origin situation override on Monica's interaction target once she
    /// settles at the garden.
    /// </summary>
    public readonly SituationComponent MonicaAtThomasSituation = new();

    [SerializeAttribute]
    [GameAssetIdAttribute<PrefabAsset>]
    private readonly LocalizedString _chickenName = new();

    [SerializeAttribute]
    private readonly MagicDoorFullStateMachine _peep = new();

    [SerializeAttribute]
    [Murder.Attributes.HideInEditor]
    // Chicken might not be created yet, so we keep track of its entityid and set it when first used.
    private int _chickenEntityId = -1;

    public MonicaWakeUpWithChickenRoutine() { }

    protected override IEnumerator<Wait> Go()
    {
        var player = World.GetUniqueEntityPlayer();

        var monica = FetchRequiredActor(NpcId.Monica, caller: nameof(Go));
        _chickenEntity = AssetServices.Create(World, _chicken);
        // The chicken starts offset by (15, -15) from the same door anchor Monica is later placed
        // on.
        _chickenEntity.SetPosition(FetchRequiredAnchor("door", nameof(Go)) + new Vector2(15, -15));
        // The prefab's own state machine is dropped so the chicken stays idle until
        // AssignChickenToArea installs a ChickenStateMachine.
        _chickenEntity.RemoveStateMachine();
        // Saved so GoToThomasWithChicken and Skip can recover the chicken through
        // World.TryGetEntity when _chickenEntity is null.
        _chickenEntityId = _chickenEntity.EntityId;

        var doorTarget = FetchRequiredTarget("door", nameof(Go));
        var peepKnockEntity = doorTarget.TryFetchChild("knock");
        if (peepKnockEntity is null)
        {
            // Reference wasn't created yet on the prefab.
            peepKnockEntity = World.AddEntity();
            // Registering the new entity under the name "knock" lets later TryFetchChild("knock")
            // calls on the door find it.
            doorTarget.AddChild(peepKnockEntity.EntityId, "knock");
        }

        var follow = World.GetUniqueEntityCameraFollow();
        var bed = FetchRequiredTarget("Bed", nameof(Go));
        WakeupServices.InitializePlayerPosition(World, bed, BedProperties.Normal);

        // Declared with a using statement rather than a block, so time stays stopped until Go
        // itself ends, including the waits for input and the door interaction.
        using var stopper = new StopTimeForCutscene(World);

        using (var freezer = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer))
        using (var border = new CinematicBorder(World))
        {
            yield return Wait.ForSeconds(Game.FixedDeltaTime);

            // Move Monica to door
            monica.SetGlobalPosition(FetchRequiredAnchor("door", nameof(Go)));
            monica.SetFacing(Direction.Down);
            yield return Wait.ForSeconds(1);

            // Move Camera to door
            follow.SetIdTarget(doorTarget.EntityId);
            // Follow is set again after the target changes, in dead-zone style.
            follow.SetCameraFollow(true, CameraStyle.DeadZone);
            yield return Wait.ForSeconds(1);

            // Start peeping cutscene
            peepKnockEntity.SetStateMachine(new StateMachineComponent<KnockStateMachine>(new KnockStateMachine(FetchRequiredAnchor(doorTarget, "knock1", nameof(Go)), FetchRequiredAnchor(doorTarget, "knock2", nameof(Go)), _peep)));
            yield return Wait.ForSeconds(2);

            // Reset camera back to player
            follow.RemoveIdTarget();
            follow.SetCameraFollow(true, CameraStyle.DeadZone);
            yield return Wait.ForSeconds(2);
        }

        using (var freezeForCutscene = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer))
        {
            // Polls once per frame. The player stays frozen by this second FreezeForCutscene until
            // the wake-up routine completes.
            while (!RoadInputServices.HasAnyInput())
            {
                yield return Wait.NextFrame;
            }

            yield return Wait.ForRoutine(WakeupServices.Wakeup(bed, player, BedProperties.Normal));
        }

        // Runs only after both freeze scopes are disposed.
        WakeupServices.OnFinished(World, WakeupFlags.StartMusicOnDoor);

        // Suspends until the door target receives an InteractMessage.
        yield return Wait.ForMessage<InteractMessage>(doorTarget);

        using (var hideUi = new HideUiForCutscene())
        {
            // Finishes when the knock entity no longer has a state machine, with the UI hidden for
            // that whole time.
            while (peepKnockEntity.HasStateMachine())
            {
                yield return Wait.NextFrame;
            }
        }

        yield return GoTo(StartCutscene);
    }

    protected IEnumerator<Wait> GoToThomas()
    {
        // The routine counts as played as soon as Monica is sent walking.
        RecordPlayed = true;

        var monica = FetchRequiredActor(NpcId.Monica, caller: nameof(GoToThomas));

        monica.SetPathfind(FetchRequiredAnchor("thomas-garden", nameof(GoToThomas)), PathfindAlgorithmKind.Astar);

        // Wait for monica to finish
        while (monica.IsMoving())
        {
            yield return Wait.NextFrame;
        }

        yield return GoTo(StayAtThomas);
    }

    protected IEnumerator<Wait> GoToThomasWithChicken()
    {
        // Uses the live reference when it exists; otherwise it falls back to the saved id.
        var chicken = _chickenEntity ?? World.TryGetEntity(_chickenEntityId);
        if (chicken is null)
        {
            GameLogger.Error($"Where is chicken for monica cutscene!?");
            // Ends this state without a GoTo, leaving Monica where she is.
            yield break;
        }

        RecordPlayed = true;

        var monica = FetchRequiredActor(NpcId.Monica, caller: nameof(GoToThomasWithChicken));

        monica.SetPathfind(FetchRequiredAnchor("thomas-garden", nameof(GoToThomasWithChicken)), PathfindAlgorithmKind.Astar);

        // wait a little in case monica "teleports" to somewhere just to pathfind back to the same node (just an auto-correct
        //  warp without any other movement).
        yield return Wait.ForSeconds(0.25f);

        // The chicken moves at Monica's agent speed. AssignChickenToArea removes this override
        // once it arrives.
        chicken.SetOverrideAgentSpeed(monica.GetAgent().Speed);
        // The chicken targets a point offset by (20, 10) from Monica's destination.
        chicken.SetPathfind(FetchRequiredAnchor("thomas-garden", nameof(GoToThomasWithChicken)) + new Vector2(20, 10), PathfindAlgorithmKind.Astar);

        var pickup = chicken.TryFetchChild("Pickup");
        // Picking up the chicken is disabled during the walk and re-enabled in
        // AssignChickenToArea.
        pickup?.SetDisableInteractOnButtonPress();
        while (monica.IsMoving())
        {
            // Monica is slower to pathfind, so if she hit an obstacle, we wait for her and pause the chicken's agent.
            if (monica.HasAgentPause() && !chicken.HasAgentPause())
            {
                chicken.SetAgentPause();
            }
            if (!monica.HasAgentPause() && chicken.HasAgentPause())
            {
                chicken.RemoveAgentPause();
            }

            // The pause state is synced every 0.1 seconds, so the chicken can lag Monica's pause
            // or resume by up to that much.
            yield return Wait.ForSeconds(0.1f);
        }

        // Wait for the chicken to finish
        while (chicken.IsMoving())
        {
            yield return Wait.NextFrame;
        }

        AssignChickenToArea(chicken, "thomas_chicken_area");

        yield return GoTo(StayAtThomas);
    }

    protected IEnumerator<Wait> StayAtThomas()
    {
        var monica = FetchRequiredActor(NpcId.Monica, caller: nameof(StayAtThomas));
        MonicaAtThomas(monica);
        // Never finishes on its own; it only holds the state.
        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    private void MonicaAtThomas(Bang.Entities.Entity monica)
    {
        monica.InteractionTarget().SetOverrideSituation(SituationOrigin.Cutscene, MonicaAtThomasSituation);
    }

    private void AssignChickenToArea(Bang.Entities.Entity chicken, string target)
    {
        var anchor = FetchRequiredTarget(target, nameof(AssignChickenToArea));

        var builder = System.Collections.Immutable.ImmutableDictionary.CreateBuilder<string, int>();
        // The chicken's target collection carries its area entity under the key "anchor".
        builder["anchor"] = anchor.EntityId;

        // The player took the chicken: it is adopted once, and its pet id is its slot in the save.
        if (!chicken.HasPetId())
        {
            // The HasPetId guard means that calling this more than once, for example from both
            // GoToThomasWithChicken and Skip, adopts the chicken only once.
            chicken.SetPetId(SaveServices.GetOrCreateSave().Adopt(PetKind.Chicken, _chickenName));
        }

        chicken.RemoveOverrideAgentSpeed();
        chicken.SetIdTargetCollection(builder.ToImmutable());
        chicken.SetStateMachine(new StateMachineComponent<ChickenStateMachine>());

        var pickup = chicken.TryFetchChild("Pickup");
        if (pickup is not null)
        {
            // Chicken placed, now make it interactive!
            if (pickup.TryGetInteractOnButtonPress() is InteractOnButtonPressComponent interaction)
            {
                // Renames the existing interaction with _chickenName; nothing is added if the
                // component is absent.
                pickup.SetInteractOnButtonPress(interaction.WithName(_chickenName));
            }
            pickup.RemoveDisableInteractOnButtonPress();
        }
    }

    protected override void Skip()
    {
        var bed = FetchRequiredTarget("Bed", nameof(Skip));
        WakeupServices.Reset(World, bed);

        // When the flag is false, the chicken is left wherever it is.
        if (SaveServices.GetOrCreateSave().GameplayBlackboard.AcceptedChickenFromMonica)
        {
            // If player has already accepted the chicken, immediately move it to the right spot
            var chicken = _chickenEntity ?? World.TryGetEntity(_chickenEntityId);
            if (chicken is not null)
            {
                AssignChickenToArea(chicken, "thomas_chicken_area");
            }
        }
    }
}
