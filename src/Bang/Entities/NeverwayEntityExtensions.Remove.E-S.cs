/*
 * Gives Entity one named removal call per component type in this alphabetical range, from
 * EntranceId to ShovelEquipped. Each method forwards to Entity.RemoveComponent with the matching
 * NeverwayComponentTypes member and returns that bool unchanged. None of the methods adds logic of
 * its own, checks anything first, or calls another method here. They share no state, so nothing in
 * this class makes one call depend on another or sets an order between them.
 */
namespace Bang.Entities;

public static partial class NeverwayEntityExtensions
{
    /// <summary>
    /// This is an extension method, so callers write entity.RemoveEntranceId(). The bool is
    /// whatever RemoveComponent reports, passed straight back, so what true or false means is
    /// decided there and not in this class.
    /// </summary>
    public static bool RemoveEntranceId(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.EntranceId);
    }

    /// <summary>
    /// Only the ExperienceInfo member is passed. This method does nothing to any other component on
    /// the entity.
    /// </summary>
    public static bool RemoveExperienceInfo(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.ExperienceInfo);
    }

    public static bool RemoveFaceSpeakerWhileTalking(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.FaceSpeakerWhileTalking);
    }

    public static bool RemoveFaction(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.Faction);
    }

    public static bool RemoveFadeScreenAsGlitch(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.FadeScreenAsGlitch);
    }

    /// <summary>
    /// FangUiBalloon, FloatingBalloon and HideBalloonOnNoDialogue are three separate members.
    /// Removing this one leaves the other two on the entity.
    /// </summary>
    public static bool RemoveFangUiBalloon(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.FangUiBalloon);
    }

    public static bool RemoveFarmArea(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.FarmArea);
    }

    /// <summary>
    /// FastTransitionArea and FastTransitionRecall (below) are distinct members. Clearing both from
    /// an entity takes two calls.
    /// </summary>
    public static bool RemoveFastTransitionArea(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.FastTransitionArea);
    }

    public static bool RemoveFastTransitionRecall(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.FastTransitionRecall);
    }

    public static bool RemoveFeedbackOnHit(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.FeedbackOnHit);
    }

    public static bool RemoveFinishedWaitingForQuest(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.FinishedWaitingForQuest);
    }

    public static bool RemoveFionaBed(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.FionaBed);
    }

    public static bool RemoveFireArea(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.FireArea);
    }

    public static bool RemoveFishingPool(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.FishingPool);
    }

    /// <summary>
    /// This targets Flicker alone. An entity that also carries FlickeringFlame or FlickerTimer
    /// keeps them unless their own methods are called as well.
    /// </summary>
    public static bool RemoveFlicker(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.Flicker);
    }

    public static bool RemoveFlickeringFlame(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.FlickeringFlame);
    }

    /// <summary>
    /// FlickerTimer is removed on its own here. RemoveFlicker above does not touch it, so the two
    /// calls are independent.
    /// </summary>
    public static bool RemoveFlickerTimer(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.FlickerTimer);
    }

    public static bool RemoveFloatingBalloon(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.FloatingBalloon);
    }

    public static bool RemoveFocusCameraOnArea(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.FocusCameraOnArea);
    }

    /// <summary>
    /// Footprints, FootstepOverride and ForceFootstepsEffects are separate members with separate
    /// methods. One call removes only one of them.
    /// </summary>
    public static bool RemoveFootprints(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.Footprints);
    }

    public static bool RemoveFootstepOverride(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.FootstepOverride);
    }

    public static bool RemoveForceAlwaysCombat(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.ForceAlwaysCombat);
    }

    public static bool RemoveForceClothes(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.ForceClothes);
    }

    public static bool RemoveForceCorpseOnKill(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.ForceCorpseOnKill);
    }

    public static bool RemoveForceDialogueUiPosition(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.ForceDialogueUiPosition);
    }

    public static bool RemoveForceFootstepsEffects(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.ForceFootstepsEffects);
    }

    /// <summary>
    /// ForcePauseMenu is independent of PauseMenuInfo and QueuePauseMenuOnResume further down.
    /// Removing it passes only this member to RemoveComponent.
    /// </summary>
    public static bool RemoveForcePauseMenu(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.ForcePauseMenu);
    }

    public static bool RemoveForceTweenOff(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.ForceTweenOff);
    }

    public static bool RemoveForceUiOnFreeze(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.ForceUiOnFreeze);
    }

    public static bool RemoveFreezeAgent(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.FreezeAgent);
    }

    public static bool RemoveFrontalShield(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.FrontalShield);
    }

    public static bool RemoveFullCutsceneShown(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.FullCutsceneShown);
    }

    /// <summary>
    /// GameScenario and GameScenarioTracker are different members, and ScenarioKind further down is
    /// another. This call touches only GameScenario.
    /// </summary>
    public static bool RemoveGameScenario(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.GameScenario);
    }

    public static bool RemoveGameScenarioTracker(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.GameScenarioTracker);
    }

    public static bool RemoveGate(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.Gate);
    }

    public static bool RemoveGenericNpcId(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.GenericNpcId);
    }

    /// <summary>
    /// GlitchScreen is separate from GlitchShape below and from FadeScreenAsGlitch above. Each
    /// needs its own call.
    /// </summary>
    public static bool RemoveGlitchScreen(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.GlitchScreen);
    }

    public static bool RemoveGlitchShape(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.GlitchShape);
    }

    /// <summary>
    /// Harvested and HarvestState are distinct members. Removing Harvested leaves any HarvestState
    /// component in place.
    /// </summary>
    public static bool RemoveHarvested(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.Harvested);
    }

    public static bool RemoveHarvestState(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.HarvestState);
    }

    public static bool RemoveHasCorpse(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.HasCorpse);
    }

    public static bool RemoveHasIcon(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.HasIcon);
    }

    /// <summary>
    /// Only Health is passed. HealthHud, HideHealthByDefault and IgnoreBarRendering remain on the
    /// entity unless they are removed through their own methods.
    /// </summary>
    public static bool RemoveHealth(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.Health);
    }

    public static bool RemoveHealthHud(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.HealthHud);
    }

    public static bool RemoveHideBalloonOnNoDialogue(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.HideBalloonOnNoDialogue);
    }

    public static bool RemoveHideHealthByDefault(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.HideHealthByDefault);
    }

    /// <summary>
    /// HideHud is not the same member as HealthHud above. Removing it does not affect HealthHud.
    /// </summary>
    public static bool RemoveHideHud(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.HideHud);
    }

    public static bool RemoveHighwayManager(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.HighwayManager);
    }

    /// <summary>
    /// HoldingItem is separate from IsBeingHeld further down, so removing one does not clear the
    /// other. This method takes a single entity and touches only that entity's components; any
    /// other entity involved is left as it is.
    /// </summary>
    public static bool RemoveHoldingItem(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.HoldingItem);
    }

    public static bool RemoveHookShotAttachment(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.HookShotAttachment);
    }

    public static bool RemoveIgnoreBarRendering(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.IgnoreBarRendering);
    }

    public static bool RemoveIgnoreNpcUi(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.IgnoreNpcUi);
    }

    public static bool RemoveIgnoreRecipeOnComplete(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.IgnoreRecipeOnComplete);
    }

    /// <summary>
    /// Illuminate, Illuminated and InteractOnIlluminate are three different members. This removes
    /// only Illuminate.
    /// </summary>
    public static bool RemoveIlluminate(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.Illuminate);
    }

    /// <summary>
    /// Unlike its public neighbours, this method is internal, so it can only be called from code in
    /// the same assembly. Code in other assemblies cannot use this helper.
    /// </summary>
    internal static bool RemoveIlluminated(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.Illuminated);
    }

    public static bool RemoveImminentExplosion(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.ImminentExplosion);
    }

    public static bool RemoveInDanger(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.InDanger);
    }

    public static bool RemoveInsideJumpArea(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.InsideJumpArea);
    }

    /// <summary>
    /// InteractedAt, InteractionConsumed and InteractionTriggered are separate members. Removing
    /// one does not remove the others.
    /// </summary>
    public static bool RemoveInteractedAt(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.InteractedAt);
    }

    public static bool RemoveInteractionConsumed(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.InteractionConsumed);
    }

    public static bool RemoveInteractionTriggered(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.InteractionTriggered);
    }

    /// <summary>
    /// Each InteractOn member from here through InteractOnShovel has its own method. Removing one
    /// trigger kind leaves any other InteractOn components on the same entity.
    /// </summary>
    public static bool RemoveInteractOnAttempted(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.InteractOnAttempted);
    }

    /// <summary>
    /// InteractOnButtonPress and InteractOnButtonPressingKind, next, are distinct members. This
    /// call passes only InteractOnButtonPress.
    /// </summary>
    public static bool RemoveInteractOnButtonPress(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.InteractOnButtonPress);
    }

    public static bool RemoveInteractOnButtonPressingKind(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.InteractOnButtonPressingKind);
    }

    /// <summary>
    /// This removes the InteractOnCollisionWithWeight member only. Other collision-related
    /// components, if any, are not touched here.
    /// </summary>
    public static bool RemoveInteractOnCollisionWithWeight(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.InteractOnCollisionWithWeight);
    }

    public static bool RemoveInteractOnDamage(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.InteractOnDamage);
    }

    public static bool RemoveInteractOnDayTime(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.InteractOnDayTime);
    }

    public static bool RemoveInteractOnDeath(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.InteractOnDeath);
    }

    /// <summary>
    /// InteractOnDoorOpened is unrelated at this level to IsDoor, NpcDoor and OpenOnStart. Each has
    /// its own member and its own method.
    /// </summary>
    public static bool RemoveInteractOnDoorOpened(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.InteractOnDoorOpened);
    }

    public static bool RemoveInteractOnIlluminate(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.InteractOnIlluminate);
    }

    public static bool RemoveInteractOnMonsterCount(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.InteractOnMonsterCount);
    }

    public static bool RemoveInteractOnShovel(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.InteractOnShovel);
    }

    /// <summary>
    /// Only Interior is passed. PlayerInside, which has its own internal method further down, stays
    /// on the entity.
    /// </summary>
    public static bool RemoveInterior(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.Interior);
    }

    public static bool RemoveInventoryItem(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.InventoryItem);
    }

    /// <summary>
    /// IsBeingHeld and IsBeingSitByPlayer are separate members. Neither call affects the other.
    /// </summary>
    public static bool RemoveIsBeingHeld(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.IsBeingHeld);
    }

    public static bool RemoveIsBeingSitByPlayer(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.IsBeingSitByPlayer);
    }

    public static bool RemoveIsBuildingBlocked(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.IsBuildingBlocked);
    }

    /// <summary>
    /// IsConfused is removed on its own. Other status components such as IsGettingPoisoned and
    /// IsGettingSleepy have their own methods.
    /// </summary>
    public static bool RemoveIsConfused(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.IsConfused);
    }

    public static bool RemoveIsDoor(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.IsDoor);
    }

    public static bool RemoveIsEnemy(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.IsEnemy);
    }

    public static bool RemoveIsGettingPoisoned(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.IsGettingPoisoned);
    }

    public static bool RemoveIsGettingSleepy(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.IsGettingSleepy);
    }

    public static bool RemoveIsInInteractionRange(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.IsInInteractionRange);
    }

    /// <summary>
    /// IsLeaning and Lean, further down, are different members. Removing IsLeaning leaves Lean
    /// unless RemoveLean is also called.
    /// </summary>
    public static bool RemoveIsLeaning(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.IsLeaning);
    }

    public static bool RemoveIsMessy(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.IsMessy);
    }

    public static bool RemoveIsNpcCrop(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.IsNpcCrop);
    }

    public static bool RemoveIsNpcWaiting(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.IsNpcWaiting);
    }

    public static bool RemoveIsOrbingAround(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.IsOrbingAround);
    }

    /// <summary>
    /// IsPlantTile, IsPreviewTile and PlantTileCandidate are three members. This call removes
    /// IsPlantTile alone.
    /// </summary>
    public static bool RemoveIsPlantTile(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.IsPlantTile);
    }

    public static bool RemoveIsPlayingAmbience(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.IsPlayingAmbience);
    }

    public static bool RemoveIsPressed(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.IsPressed);
    }

    public static bool RemoveIsPreviewTile(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.IsPreviewTile);
    }

    public static bool RemoveIsSaving(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.IsSaving);
    }

    public static bool RemoveIsSitting(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.IsSitting);
    }

    /// <summary>
    /// This passes only the Item member. It leaves ItemEquipped, ItemForSell, ItemForSellShopSlot,
    /// ItemMagnet and InventoryItem, which are each removed by their own method.
    /// </summary>
    public static bool RemoveItem(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.Item);
    }

    public static bool RemoveItemEquipped(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.ItemEquipped);
    }

    public static bool RemoveItemForSell(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.ItemForSell);
    }

    /// <summary>
    /// ItemForSellShopSlot is distinct from ItemForSell above. Removing the slot member leaves
    /// ItemForSell on the entity.
    /// </summary>
    public static bool RemoveItemForSellShopSlot(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.ItemForSellShopSlot);
    }

    public static bool RemoveItemMagnet(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.ItemMagnet);
    }

    /// <summary>
    /// JumpArea is separate from InsideJumpArea above. One call does not clear both.
    /// </summary>
    public static bool RemoveJumpArea(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.JumpArea);
    }

    public static bool RemoveJumpscareFlash(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.JumpscareFlash);
    }

    public static bool RemoveKeepFacing(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.KeepFacing);
    }

    /// <summary>
    /// KeepUntil is removed by member like every other component here. Any value it carried is not
    /// read or returned by this method.
    /// </summary>
    public static bool RemoveKeepUntil(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.KeepUntil);
    }

    public static bool RemoveKey(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.Key);
    }

    public static bool RemoveKillOnDeath(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.KillOnDeath);
    }

    public static bool RemoveLastUsedAtTimeSlot(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.LastUsedAtTimeSlot);
    }

    /// <summary>
    /// Lean is removed on its own. It does not affect IsLeaning.
    /// </summary>
    public static bool RemoveLean(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.Lean);
    }

    public static bool RemoveLineReaction(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.LineReaction);
    }

    public static bool RemoveListenMessageEventsOnVerticalPosition(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.ListenMessageEventsOnVerticalPosition);
    }

    public static bool RemoveLoadWithAnimation(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.LoadWithAnimation);
    }

    public static bool RemoveLocationId(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.LocationId);
    }

    public static bool RemoveLongGrass(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.LongGrass);
    }

    public static bool RemoveLookAtPlayer(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.LookAtPlayer);
    }

    public static bool RemoveLunaNightmare(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.LunaNightmare);
    }

    /// <summary>
    /// The method name copies the member name as spelled, MagnecticKnife. Renaming the member in
    /// NeverwayComponentTypes breaks compilation of this line until it is updated, while callers
    /// keep using this method name.
    /// </summary>
    public static bool RemoveMagnecticKnife(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.MagnecticKnife);
    }

    public static bool RemoveMapRespawnerProperties(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.MapRespawnerProperties);
    }

    /// <summary>
    /// MaximumNumberOfRespawnsForEnemy and MapRespawnerProperties are separate members. Removing
    /// one leaves the other.
    /// </summary>
    public static bool RemoveMaximumNumberOfRespawnsForEnemy(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.MaximumNumberOfRespawnsForEnemy);
    }

    public static bool RemoveMessagePrompt(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.MessagePrompt);
    }

    public static bool RemoveMinimap(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.Minimap);
    }

    public static bool RemoveMirror(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.Mirror);
    }

    public static bool RemoveMonicaProp(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.MonicaProp);
    }

    public static bool RemoveMovingTrain(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.MovingTrain);
    }

    public static bool RemoveNoRainAllowed(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.NoRainAllowed);
    }

    public static bool RemoveNpcClothing(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.NpcClothing);
    }

    /// <summary>
    /// NpcDoor, NpcDoorForceClose and NpcDoorOpenTimes are three members with three methods.
    /// Removing NpcDoor leaves the other two on the entity.
    /// </summary>
    public static bool RemoveNpcDoor(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.NpcDoor);
    }

    public static bool RemoveNpcDoorForceClose(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.NpcDoorForceClose);
    }

    public static bool RemoveNpcDoorOpenTimes(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.NpcDoorOpenTimes);
    }

    /// <summary>
    /// NpcId is distinct from GenericNpcId, NpcPetId, PetId and PropagateNpcId. This call passes
    /// only NpcId.
    /// </summary>
    public static bool RemoveNpcId(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.NpcId);
    }

    /// <summary>
    /// NpcJobTracker, NpcMoveTracker and NpcQuestTracker are independent members. Each tracker
    /// needs its own removal call.
    /// </summary>
    public static bool RemoveNpcJobTracker(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.NpcJobTracker);
    }

    public static bool RemoveNpcMoveTracker(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.NpcMoveTracker);
    }

    public static bool RemoveNpcOptions(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.NpcOptions);
    }

    public static bool RemoveNpcPetId(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.NpcPetId);
    }

    public static bool RemoveNpcQuestTracker(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.NpcQuestTracker);
    }

    public static bool RemoveNpcReactWhenMessedTag(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.NpcReactWhenMessedTag);
    }

    public static bool RemoveNpcUnstoppable(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.NpcUnstoppable);
    }

    public static bool RemoveOnInteractionUnlocked(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.OnInteractionUnlocked);
    }

    public static bool RemoveOnlyAllowPlanting(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.OnlyAllowPlanting);
    }

    public static bool RemoveOnReaction(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.OnReaction);
    }

    public static bool RemoveOpenOnStart(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.OpenOnStart);
    }

    /// <summary>
    /// Each Override member from here through OverrideStatusOnDamage maps to its own member.
    /// Removing one override leaves the others in effect on the entity.
    /// </summary>
    public static bool RemoveOverrideDistanceThresholdToShowUi(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.OverrideDistanceThresholdToShowUi);
    }

    public static bool RemoveOverrideDropShadow(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.OverrideDropShadow);
    }

    public static bool RemoveOverrideInteraction(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.OverrideInteraction);
    }

    public static bool RemoveOverrideItemForSellShopSprite(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.OverrideItemForSellShopSprite);
    }

    public static bool RemoveOverrideOnSpeakAnimation(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.OverrideOnSpeakAnimation);
    }

    /// <summary>
    /// OverrideSpeaker and OverrideSpeakerDefaultPortrait, next, are different members. This call
    /// removes only OverrideSpeaker.
    /// </summary>
    public static bool RemoveOverrideSpeaker(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.OverrideSpeaker);
    }

    public static bool RemoveOverrideSpeakerDefaultPortrait(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.OverrideSpeakerDefaultPortrait);
    }

    public static bool RemoveOverrideStatusOnDamage(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.OverrideStatusOnDamage);
    }

    public static bool RemoveOwner(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.Owner);
    }

    public static bool RemovePaintingHouse(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.PaintingHouse);
    }

    public static bool RemovePaletteMask(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.PaletteMask);
    }

    /// <summary>
    /// PartialWork is passed by itself. No other component is examined or changed.
    /// </summary>
    public static bool RemovePartialWork(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.PartialWork);
    }

    /// <summary>
    /// PartyDecoration and PrePartyDecoration are separate members. Removing one leaves the other.
    /// </summary>
    public static bool RemovePartyDecoration(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.PartyDecoration);
    }

    /// <summary>
    /// PauseDayTime is separate from InteractOnDayTime above. This call does not remove the
    /// InteractOnDayTime component.
    /// </summary>
    public static bool RemovePauseDayTime(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.PauseDayTime);
    }

    public static bool RemovePauseEnemyOnCutscene(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.PauseEnemyOnCutscene);
    }

    public static bool RemovePauseMenuInfo(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.PauseMenuInfo);
    }

    public static bool RemovePendingCart(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.PendingCart);
    }

    /// <summary>
    /// PendingItemEffect is removed independently of PendingCart and ProcessingItem. Each has its
    /// own method.
    /// </summary>
    public static bool RemovePendingItemEffect(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.PendingItemEffect);
    }

    public static bool RemovePersistentDamageArea(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.PersistentDamageArea);
    }

    public static bool RemovePersistPositionOnLoad(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.PersistPositionOnLoad);
    }

    public static bool RemovePetId(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.PetId);
    }

    /// <summary>
    /// The Pinball members (Actor, Flipper, Player, Rotation) each have their own method. One call
    /// strips only one of them.
    /// </summary>
    public static bool RemovePinballActor(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.PinballActor);
    }

    public static bool RemovePinballFlipper(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.PinballFlipper);
    }

    public static bool RemovePinballPlayer(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.PinballPlayer);
    }

    public static bool RemovePinballRotation(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.PinballRotation);
    }

    public static bool RemovePlantTileCandidate(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.PlantTileCandidate);
    }

    public static bool RemovePlayAmbienceOnRedAlertVisible(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.PlayAmbienceOnRedAlertVisible);
    }

    public static bool RemovePlayAnimationOnDamage(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.PlayAnimationOnDamage);
    }

    public static bool RemovePlayAnimationOnParentOnDeath(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.PlayAnimationOnParentOnDeath);
    }

    /// <summary>
    /// PlayerClone is a separate member from Player, declared next. Removing the clone component
    /// does not affect Player.
    /// </summary>
    public static bool RemovePlayerClone(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.PlayerClone);
    }
    
    /// <summary>
    /// Only the Player member is passed. PlayerClone, PlayerModifierArea and PlayerSlowdownArea,
    /// plus PlayerInside, which has its own internal method, are left untouched.
    /// </summary>
    public static bool RemovePlayer(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.Player);
    }

    /// <summary>
    /// Declared internal, so only code in this assembly can call it. This mirrors RemoveIlluminated
    /// above.
    /// </summary>
    internal static bool RemovePlayerInside(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.PlayerInside);
    }

    public static bool RemovePlayerModifierArea(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.PlayerModifierArea);
    }

    public static bool RemovePlayerSlowdownArea(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.PlayerSlowdownArea);
    }

    public static bool RemovePlayEventOnEmptyDialogue(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.PlayEventOnEmptyDialogue);
    }

    public static bool RemovePlayEventOnStartDialogue(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.PlayEventOnStartDialogue);
    }

    /// <summary>
    /// PocketQuickSkill and PocketSkill are different members. Each must be removed separately.
    /// </summary>
    public static bool RemovePocketQuickSkill(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.PocketQuickSkill);
    }

    public static bool RemovePocketSkill(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.PocketSkill);
    }

    /// <summary>
    /// PoisonArea is separate from IsGettingPoisoned and PersistentDamageArea. Removing the area
    /// leaves those components in place.
    /// </summary>
    public static bool RemovePoisonArea(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.PoisonArea);
    }

    public static bool RemovePopOutParticles(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.PopOutParticles);
    }

    public static bool RemovePotentialInteraction(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.PotentialInteraction);
    }

    public static bool RemovePrePartyDecoration(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.PrePartyDecoration);
    }

    public static bool RemovePreviousNpcPosition(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.PreviousNpcPosition);
    }

    /// <summary>
    /// ProcessingItem and ProcessingItemSounds are distinct members. This call leaves the sounds
    /// component in place.
    /// </summary>
    public static bool RemoveProcessingItem(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.ProcessingItem);
    }

    public static bool RemoveProcessingItemSounds(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.ProcessingItemSounds);
    }

    public static bool RemoveProjectile(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.Projectile);
    }

    public static bool RemovePropagateNpcId(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.PropagateNpcId);
    }

    public static bool RemoveQueuePauseMenuOnResume(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.QueuePauseMenuOnResume);
    }

    public static bool RemoveRandomRotation(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.RandomRotation);
    }

    /// <summary>
    /// ReactedAt, ReactWithDialogue, ReactWithEvent, OnReaction and LineReaction are separate
    /// members. Each is cleared only by its own method.
    /// </summary>
    public static bool RemoveReactedAt(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.ReactedAt);
    }

    public static bool RemoveReactWithDialogue(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.ReactWithDialogue);
    }

    public static bool RemoveReactWithEvent(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.ReactWithEvent);
    }

    /// <summary>
    /// The doubled prefix comes from joining "Remove" to the member name
    /// RemoveInteractionOnSituationEmpty. The call removes that component and does not itself
    /// remove any interaction.
    /// </summary>
    public static bool RemoveRemoveInteractionOnSituationEmpty(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.RemoveInteractionOnSituationEmpty);
    }

    public static bool RemoveRenderCollidersAtTiles(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.RenderCollidersAtTiles);
    }

    public static bool RemoveRenderUi(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.RenderUi);
    }

    public static bool RemoveResistDamage(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.ResistDamage);
    }

    public static bool RemoveResources(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.Resources);
    }

    public static bool RemoveRobotSpider(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.RobotSpider);
    }
    
    public static bool RemoveRomanceChoice(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.RomanceChoice);
    }

    public static bool RemoveRotatable(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.Rotatable);
    }

    /// <summary>
    /// RoutineManager and RoutinePlayingId are separate members. Removing the manager component
    /// does not clear RoutinePlayingId.
    /// </summary>
    public static bool RemoveRoutineManager(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.RoutineManager);
    }

    public static bool RemoveRoutinePlayingId(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.RoutinePlayingId);
    }

    /// <summary>
    /// RuntimeDisableInteraction is distinct from OverrideInteraction and PotentialInteraction.
    /// This call passes only its own member.
    /// </summary>
    public static bool RemoveRuntimeDisableInteraction(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.RuntimeDisableInteraction);
    }

    public static bool RemoveScenarioKind(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.ScenarioKind);
    }

    public static bool RemoveScrollingOnly(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.ScrollingOnly);
    }

    /// <summary>
    /// ScrollingSprite, ScrollingSpriteDistance, ScrollingOnly and ScrollSpeed are four members.
    /// This removes only ScrollingSprite.
    /// </summary>
    public static bool RemoveScrollingSprite(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.ScrollingSprite);
    }

    public static bool RemoveScrollingSpriteDistance(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.ScrollingSpriteDistance);
    }

    public static bool RemoveScrollSpeed(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.ScrollSpeed);
    }

    public static bool RemoveSeasons(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.Seasons);
    }

    public static bool RemoveServerOff(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.ServerOff);
    }

    /// <summary>
    /// Shield and FrontalShield are separate members. Removing Shield leaves any FrontalShield
    /// component on the entity.
    /// </summary>
    public static bool RemoveShield(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.Shield);
    }

    /// <summary>
    /// ShovelEquipped is independent of InteractOnShovel. Like the rest, it returns
    /// RemoveComponent's bool without change.
    /// </summary>
    public static bool RemoveShovelEquipped(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.ShovelEquipped);
    }
}
