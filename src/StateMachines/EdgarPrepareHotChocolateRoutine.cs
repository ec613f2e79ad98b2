/*
 * Runs a kitchen scene as a chain of coroutine states. Go brings Edgar to the "e-1" anchor and
 * switches on the kitchen's cooking child, then PrepareChocolate polls every frame for the player
 * sitting on one of four chairs. When the player sits, or when a save blackboard flag asks for it,
 * control passes through GoToSit or goes straight to TalkOnSitAndOfferHotChocolate. That state
 * plays two dialogues around Edgar walking to the player's chair, then returns him to the stove
 * and goes back to PrepareChocolate. Chairs are matched by the entity id of each chair's
 * "Interaction" child. Skip switches off cooking and clears the Edgar flags the states may leave
 * set.
 */
using System.Collections.Generic;
using System.Numerics;
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Components;
using Murder.Core;
using Murder.Core.Ai;
using Murder.Core.Geometry;
using Murder.Data;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Serialization;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Services;
using Road.Systems;
using Road.Diagnostics;

#nullable enable
namespace Road.StateMachines;

[ImplementationStatus(ImplementationStatusFlags.ImplementedButNoArt)]
public class EdgarPrepareHotChocolateRoutine : RoutineStateMachine
{
    /// <summary>
    /// Dialogue played once the seated player is noticed, before Edgar walks to the offering anchor
    /// for their chair.
    /// </summary>
    public readonly SituationComponent _dialogueAfterSit = new();
    
    /// <summary>
    /// Dialogue played after Edgar reaches the offering anchor for the player's chair and turns
    /// toward it.
    /// </summary>
    public readonly SituationComponent _dialogueAfterGoingToOffer = new();
    
    protected override IEnumerator<Wait> Go()
    {
        Entity edgar = FetchRequiredActor(NpcId.Edgar, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(Go));
        
        // Stays set until TalkOnSitAndOfferHotChocolate has finished both dialogues; Skip also
        // removes it.
        edgar.SetIgnoreNpcUi();
        
        // On-screen behaviour
        if (edgar.HasInCamera())
        {
            // When the player can see Edgar he walks to the stove anchor, and off camera he is
            // placed there at once, so both branches leave him at "e-1".
            edgar.SetPathfind(FetchRequiredAnchor("e-1", nameof(Go)), PathfindAlgorithmKind.Astar);
            while (edgar.IsMoving())
                yield return Wait.NextFrame;
        }
        else
        {
            // Not in camera? Move right away (no pathfind).
            edgar.SetGlobalPosition(FetchRequiredAnchor("e-1", nameof(Go)));
        }

        // TalkOnSitAndOfferHotChocolate later restores this same anchor and upward facing when
        // Edgar comes back from the chair.
        edgar.SetFacing(Direction.Up);
        
        //Start cooking
        Entity kitchen = FetchRequiredTarget("kitchen", nameof(Go));
        // The cooking child is optional: when the kitchen has none, nothing is activated and the
        // routine still continues.
        kitchen.TryFetchChild("cooking")?.Activate();

        yield return GoTo(PrepareChocolate);
    }
    
    protected IEnumerator<Wait> PrepareChocolate()
    {
        // Each chair is identified by its "Interaction" child's entity id, the value GoToSit
        // stores in IsSittingComponent.EntityBeingSit; a chair without that child gives 0.
        int id_chair1 = FetchRequiredTarget("chair1", nameof(PrepareChocolate)).TryFetchChild("Interaction")?.EntityId ?? 0;
        int id_chair2 = FetchRequiredTarget("chair2", nameof(PrepareChocolate)).TryFetchChild("Interaction")?.EntityId ?? 0;
        int id_chair3 = FetchRequiredTarget("chair3", nameof(PrepareChocolate)).TryFetchChild("Interaction")?.EntityId ?? 0;
        int id_chair4 = FetchRequiredTarget("chair4", nameof(PrepareChocolate)).TryFetchChild("Interaction")?.EntityId ?? 0;
        
        Entity? player = World.TryGetUniqueEntityPlayer();
        RoadSaveData save = SaveServices.GetOrCreateSave();

        // Without an active player the routine ends in Finish instead of polling.
        if (player is null || !player.IsActive)
        {
            yield return GoTo(Finish);
            yield break;
        }
        
        // Player offered to sit
        if (save.GameplayBlackboard.EdgarOfferedSitForHotChocolate)
        {
            // When the blackboard flag is on, GoToSit seats the player on chair1 rather than
            // waiting for them to sit; TalkOnSitAndOfferHotChocolate clears the flag afterwards.
            yield return GoTo(GoToSit);
        }

        while (true)
        {
            // Checked once per frame and fires only while nothing was offered today and the player
            // sits on one of the four chairs; for example, sitting on chair3 matches id_chair3 and
            // starts the talk after a one-second pause, with the player frozen and cinematic
            // borders shown.
            if (!save.GameplayBlackboard.EdgarOfferedHotChocolateToday &&
                player.TryGetIsSitting() is IsSittingComponent isSitting &&
                (isSitting.EntityBeingSit == id_chair1 || isSitting.EntityBeingSit == id_chair2 ||
                 isSitting.EntityBeingSit == id_chair3 || isSitting.EntityBeingSit == id_chair4))
            {
                using FreezeForCutscene freeze = new(World, FreezeForCutsceneFlags.StopPlayer);
                using CinematicBorder border = new CinematicBorder(World);
                yield return Wait.ForSeconds(1f);
                yield return GoTo(TalkOnSitAndOfferHotChocolate);
            }
            yield return Wait.NextFrame;
        }
    }
    
    protected IEnumerator<Wait> GoToSit()
    {
        // Uses the non-Try lookup because PrepareChocolate has just confirmed that an active
        // player exists.
        Entity player = World.GetUniqueEntityPlayer();
        
        using FreezeForCutscene freeze = new(World, FreezeForCutsceneFlags.StopPlayer);
        using CinematicBorder border = new CinematicBorder(World);

        yield return Wait.ForSeconds(1f);

        // The player is walked to "pre-chair1" and turned right, toward chair1, before being
        // seated.
        player.SetPathfind(FetchRequiredAnchor("pre-chair1", nameof(GoToSit)), PathfindAlgorithmKind.Astar);
        while (player.IsMoving())
            yield return Wait.NextFrame;

        player.SetFacing(Direction.Right);
        yield return Wait.ForSeconds(0.25f);
        
        Entity? interactionTarget = FetchRequiredTarget("chair1", nameof(GoToSit)).TryFetchChild("Interaction");
        SitDownComponent? sitDown = interactionTarget?.GetSitDown();
        // Both the Interaction child and its SitDownComponent are required; if either is missing
        // and the player is not already seated, TalkOnSitAndOfferHotChocolate finds no
        // IsSittingComponent and restarts from Go.
        if (interactionTarget is not null && sitDown is not null)
        {
            // Stores the interaction entity id, the same id the other states compare against, and
            // snaps the player onto the seat before the sit-down routine runs.
            player.SetIsSitting(interactionTarget.EntityId);
            player.SetPosition(interactionTarget.GetGlobalPosition());
            yield return Wait.ForRoutine(SitDownSystem.SitDown(World, player, sitDown.Value));
        }
        
        yield return Wait.ForSeconds(2f); // Let the player process
        yield return GoTo(TalkOnSitAndOfferHotChocolate);
    }
    
    protected IEnumerator<Wait> TalkOnSitAndOfferHotChocolate()
    {
        Entity player = World.GetUniqueEntityPlayer();
        Entity edgar = FetchRequiredActor(NpcId.Edgar, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(TalkOnSitAndOfferHotChocolate));

        // Chair ids are looked up again because this state can be entered from GoToSit without
        // passing through PrepareChocolate.
        int id_chair1 = FetchRequiredTarget("chair1", nameof(TalkOnSitAndOfferHotChocolate)).TryFetchChild("Interaction")?.EntityId ?? 0;
        int id_chair2 = FetchRequiredTarget("chair2", nameof(TalkOnSitAndOfferHotChocolate)).TryFetchChild("Interaction")?.EntityId ?? 0;
        int id_chair3 = FetchRequiredTarget("chair3", nameof(TalkOnSitAndOfferHotChocolate)).TryFetchChild("Interaction")?.EntityId ?? 0;
        int id_chair4 = FetchRequiredTarget("chair4", nameof(TalkOnSitAndOfferHotChocolate)).TryFetchChild("Interaction")?.EntityId ?? 0;

        // If the player is no longer sitting, the scene restarts from Go, which sends Edgar back
        // to the stove.
        if (player.TryGetIsSitting() is not { } playerIsSitting)
        {
            yield return GoTo(Go);
            yield break;
        }
        
        Vector2 anchor;
        Direction faceDir;
        // Maps the occupied chair to Edgar's serving anchor and facing; any id other than chair1
        // to chair3 falls through to chair4, and chair2, for example, gives "offer-chair2" facing
        // Down.
        if (playerIsSitting.EntityBeingSit == id_chair1)
        {
            anchor = FetchRequiredAnchor("offer-chair1", nameof(TalkOnSitAndOfferHotChocolate));
            faceDir = Direction.Left;
        } else if (playerIsSitting.EntityBeingSit == id_chair2)
        {
            anchor = FetchRequiredAnchor("offer-chair2", nameof(TalkOnSitAndOfferHotChocolate));
            faceDir = Direction.Down;
        } else if (playerIsSitting.EntityBeingSit == id_chair3)
        {
            anchor = FetchRequiredAnchor("offer-chair3", nameof(TalkOnSitAndOfferHotChocolate));
            faceDir = Direction.Right;
        }
        else
        {
            anchor = FetchRequiredAnchor("offer-chair4", nameof(TalkOnSitAndOfferHotChocolate));
            faceDir = Direction.Left;
        }
        
        // Fetched once so the same cooking particles can be stopped while Edgar leaves the stove
        // and restarted when he is back.
        Entity? kitchenCooking = FetchRequiredTarget("kitchen", nameof(TalkOnSitAndOfferHotChocolate)).TryFetchChild("cooking");
        
        // The player stays frozen with cinematic borders through both dialogues and Edgar's walk;
        // both are disposed when this block ends, before Edgar returns to the stove.
        using (FreezeForCutscene freeze = new(World, FreezeForCutsceneFlags.StopPlayer))
        using (CinematicBorder border = new CinematicBorder(World))
        {
            yield return Wait.ForRoutine(Talk(_dialogueAfterSit));
            yield return Wait.ForSeconds(0.5f);
            
            //Edgar cooking stop
            kitchenCooking?.SetDisableParticleSystem();

            edgar.SetPathfind(anchor, PathfindAlgorithmKind.Astar);
            while (edgar.IsMoving())
                yield return Wait.NextFrame;
            edgar.SetFacing(faceDir);
            
            yield return Wait.ForSeconds(1f); // Let the player process
            yield return Wait.ForRoutine(Talk(_dialogueAfterGoingToOffer));
        }
        
        // Clearing the flag stops PrepareChocolate from sending the player to chair1 again when it
        // is re-entered below.
        SaveServices.SetGameplayValue("EdgarOfferedSitForHotChocolate", false);

        edgar.RemoveIgnoreNpcUi();
        
        yield return Wait.ForSeconds(0.5f);
        // Edgar is unstoppable only for the walk back to "e-1"; Skip also clears this flag.
        edgar.SetNpcUnstoppable();
        edgar.SetPathfind(FetchRequiredAnchor("e-1", nameof(TalkOnSitAndOfferHotChocolate)), PathfindAlgorithmKind.Astar);
        while (edgar.IsMoving())
            yield return Wait.NextFrame;

        edgar.SetFacing(Direction.Up);
        edgar.RemoveNpcUnstoppable();

        //Edgar cooking start
        kitchenCooking?.RemoveDisableParticleSystem();
        
        yield return GoTo(PrepareChocolate);
    }
    
    /// <summary>
    /// Deactivates the cooking child instead of toggling its particles, and clears both Edgar flags
    /// that Go and TalkOnSitAndOfferHotChocolate may leave set.
    /// </summary>
    protected override void Skip()
    {
        Entity kitchen = FetchRequiredTarget("kitchen", nameof(Skip));
        kitchen.TryFetchChild("cooking")?.Deactivate();
        
        Entity edgar = FetchRequiredActor(NpcId.Edgar, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(Skip));
        
        edgar.RemoveNpcUnstoppable();
        edgar.RemoveIgnoreNpcUi();
    }
}
