/*
 * Tests whether an Entity carries components named from BreakActivityId through PendingCart. Each
 * method passes one index from NeverwayComponentTypes to Entity.HasComponent and returns the bool
 * unchanged. None takes a type argument, reads component data or keeps state, so calls need no
 * particular order. These methods share the partial static class NeverwayEntityExtensions with the
 * getters and the A to B checks. Closely named components each get their own check, so a condition
 * on several of them has to be built from several calls.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Assets;
using Murder.Components;
using Murder.Core;
using Murder.Core.Sounds;
using Murder.Core.Graphics;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Murder.Save;
using Bang.Interactions;
using Bang.StateMachines;
using Murder.Assets.Graphics;

namespace Bang.Entities
{
    public static partial class NeverwayEntityExtensions{
    /// <summary>
    /// The block body holding a single return gives the same result as expression-bodied checks
    /// such as HasAction.
    /// </summary>
    public static bool HasBreakActivityId(this Entity e)
    {
        // The index passed here must match the BreakActivityId entry in NeverwayComponentTypes.
        // Passing another type's index would silently answer for a different component.
        return e.HasComponent(NeverwayComponentTypes.BreakActivityId);
    }

    public static bool HasBroadcastImminentExplosion(this Entity e)
    {
        // BroadcastImminentExplosion and ImminentExplosion are separate indices.
        return e.HasComponent(NeverwayComponentTypes.BroadcastImminentExplosion);
    }

    public static bool HasBroadCastMessages(this Entity e)
    {
        // C# identifiers are case-sensitive, so the method name and the NeverwayComponentTypes
        // member must both keep the capital C in BroadCastMessages exactly as written.
        return e.HasComponent(NeverwayComponentTypes.BroadCastMessages);
    }

    public static bool HasBroken(this Entity e)
    {
        // Broken and BreakActivityId are different components.
        return e.HasComponent(NeverwayComponentTypes.Broken);
    }

    public static bool HasBuildingId(this Entity e)
    {
        // BuildingId, BuildingStatus, IsBuildingBlocked and AffectBuildings each use their own
        // index.
        return e.HasComponent(NeverwayComponentTypes.BuildingId);
    }

    public static bool HasBuildingStatus(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.BuildingStatus);
    }

    public static bool HasBusy(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.Busy);
    }

    public static bool HasCableRenderer(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.CableRenderer);
    }

    public static bool HasCachedWorldInstance(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.CachedWorldInstance);
    }

    public static bool HasCanBeAlerted(this Entity e)
    {
        // CanBeAlerted, CanBeCut, CanBeDeactivated, CanBeKicked and CanBeStunned are five separate
        // checks. None of them implies any of the others.
        return e.HasComponent(NeverwayComponentTypes.CanBeAlerted);
    }

    public static bool HasCanBeCut(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.CanBeCut);
    }

    public static bool HasCanBeDeactivated(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.CanBeDeactivated);
    }

    /// <summary>
    /// CanBeHarvested is a separate component from Harvested and HarvestState, so all three
    /// presence tests are independent.
    /// </summary>
    public static bool HasCanBeHarvested(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.CanBeHarvested);
    }

    public static bool HasCanBeKicked(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.CanBeKicked);
    }

    public static bool HasCanBeStunned(this Entity e)
    {
        // This tests the CanBeStunned index only, separately from the Stun and StunResistance
        // components that the getters read.
        return e.HasComponent(NeverwayComponentTypes.CanBeStunned);
    }

    public static bool HasCart(this Entity e)
    {
        // Cart and PendingCart are distinct components.
        return e.HasComponent(NeverwayComponentTypes.Cart);
    }

    public static bool HasCheckedOnDay(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.CheckedOnDay);
    }

    public static bool HasChest(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.Chest);
    }

    public static bool HasCinematicBorder(this Entity e)
    {
        // CinematicBorder and CinematicTracker are separate, and SkipDrawingCinematicBorder, read
        // by a getter, is a third slot.
        return e.HasComponent(NeverwayComponentTypes.CinematicBorder);
    }

    public static bool HasCinematicTracker(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.CinematicTracker);
    }

    public static bool HasClampHealthOnOne(this Entity e)
    {
        // ClampHealthOnOne does not share an index with Health, so the two are tested
        // independently.
        return e.HasComponent(NeverwayComponentTypes.ClampHealthOnOne);
    }

    public static bool HasComboDisplayReceiver(this Entity e)
    {
        // ComboDisplayReceiver and AdvancedComboTutorial are unrelated indices.
        return e.HasComponent(NeverwayComponentTypes.ComboDisplayReceiver);
    }

    /// <summary>
    /// Corpse is a different component from HasCorpse and CorpseSpawnerForPossessor, so this
    /// returns true only for Corpse itself.
    /// </summary>
    public static bool HasCorpse(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.Corpse);
    }

    public static bool HasCorpseSpawnerForPossessor(this Entity e)
    {
        // CorpseSpawnerForPossessor, BlockCorpse, ForceCorpseOnKill, Corpse and HasCorpse make
        // five corpse-related slots, each tested by its own method.
        return e.HasComponent(NeverwayComponentTypes.CorpseSpawnerForPossessor);
    }

    public static bool HasCosmeticSprite(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.CosmeticSprite);
    }

    public static bool HasCraftingItems(this Entity e)
    {
        // CraftingItems is independent of the Disassemblable, DisassembleBlueprint and Blueprint
        // checks.
        return e.HasComponent(NeverwayComponentTypes.CraftingItems);
    }

    public static bool HasCreatedFromBuff(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.CreatedFromBuff);
    }

    public static bool HasCrop(this Entity e)
    {
        // Crop and IsNpcCrop are separate components.
        return e.HasComponent(NeverwayComponentTypes.Crop);
    }

    public static bool HasCurrentlyPressingTracker(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.CurrentlyPressingTracker);
    }

    public static bool HasCustomFootstepsArea(this Entity e)
    {
        // CustomFootstepsArea, FootstepOverride, ForceFootstepsEffects, Footprints and
        // AgentFootprints all use different indices.
        return e.HasComponent(NeverwayComponentTypes.CustomFootstepsArea);
    }

    public static bool HasCustomInteractionOnFastTransition(this Entity e)
    {
        // CustomInteractionOnFastTransition does not imply FastTransitionArea or
        // FastTransitionRecall, since each is tested on its own.
        return e.HasComponent(NeverwayComponentTypes.CustomInteractionOnFastTransition);
    }

    public static bool HasCustomInteractOnButtonPress(this Entity e)
    {
        // CustomInteractOnButtonPress is one of five button-press components, alongside
        // InteractOnButtonPress, InteractOnButtonPressingKind, DisableInteractOnButtonPress and
        // BlockAllInteractOnButtonPress. Each has its own index.
        return e.HasComponent(NeverwayComponentTypes.CustomInteractOnButtonPress);
    }

    public static bool HasDamageDealer(this Entity e)
    {
        // DamageDealer, DamageReceiver and DamageHit are three separate slots, and TakingDamage,
        // read by a getter, is a fourth.
        return e.HasComponent(NeverwayComponentTypes.DamageDealer);
    }

    public static bool HasDamageHit(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.DamageHit);
    }

    public static bool HasDamageOnInteractionComplete(this Entity e)
    {
        // DamageOnInteractionComplete is its own component, distinct from the DamageOverTime pair.
        return e.HasComponent(NeverwayComponentTypes.DamageOnInteractionComplete);
    }

    public static bool HasDamageOverTime(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.DamageOverTime);
    }

    /// <summary>
    /// DamageOverTime and DamageOverTimeRuntime are distinct component types, and each check sees
    /// only its own.
    /// </summary>
    public static bool HasDamageOverTimeRuntime(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.DamageOverTimeRuntime);
    }

    public static bool HasDamageReceiver(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.DamageReceiver);
    }

    public static bool HasDashing(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.Dashing);
    }

    public static bool HasDelayedDamageCheck(this Entity e)
    {
        // DelayedDamageCheck is tested separately from the other damage components.
        return e.HasComponent(NeverwayComponentTypes.DelayedDamageCheck);
    }

    public static bool HasDestroyAfterTalkTo(this Entity e)
    {
        // DestroyAfterTalkTo, DestroyOnAttack and DestroyOnIlluminate are separate indices.
        // DontDestroyOnDeath is another one again.
        return e.HasComponent(NeverwayComponentTypes.DestroyAfterTalkTo);
    }

    public static bool HasDestroyOnAttack(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.DestroyOnAttack);
    }

    public static bool HasDestroyOnIlluminate(this Entity e)
    {
        // DestroyOnIlluminate is not the same slot as Illuminate, Illuminated or
        // InteractOnIlluminate.
        return e.HasComponent(NeverwayComponentTypes.DestroyOnIlluminate);
    }

    public static bool HasDirty(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.Dirty);
    }

    /// <summary>
    /// DisableCanBeKicked is a separate component from CanBeKicked. This check does not look at
    /// CanBeKicked, so an entity can carry both, and callers must test each one themselves.
    /// </summary>
    public static bool HasDisableCanBeKicked(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.DisableCanBeKicked);
    }

    /// <summary>
    /// This tests DisableDropShadow only. DropShadow and OverrideDropShadow are separate components
    /// with their own checks, and any of the three may be present together.
    /// </summary>
    public static bool HasDisableDropShadow(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.DisableDropShadow);
    }

    /// <summary>
    /// DisableInteractOnButtonPress and InteractOnButtonPress are tested independently here.
    /// Neither check cancels or overrides the other.
    /// </summary>
    public static bool HasDisableInteractOnButtonPress(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.DisableInteractOnButtonPress);
    }

    /// <summary>
    /// This only reports whether DisableShield is present. It says nothing about FrontalShield,
    /// which has its own check.
    /// </summary>
    public static bool HasDisableShield(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.DisableShield);
    }

    public static bool HasDisassemblable(this Entity e)
    {
        // Disassemblable, DisassembleBlueprint and Blueprint each have their own index.
        return e.HasComponent(NeverwayComponentTypes.Disassemblable);
    }

    public static bool HasDisassembleBlueprint(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.DisassembleBlueprint);
    }

    public static bool HasDissolveScreen(this Entity e)
    {
        // DissolveScreen, GlitchScreen and FadeScreenAsGlitch are three independent checks.
        return e.HasComponent(NeverwayComponentTypes.DissolveScreen);
    }

    public static bool HasDistanceToDisplayHarvestBar(this Entity e)
    {
        // DistanceToDisplayHarvestBar and OverrideDistanceThresholdToShowUi are different
        // components, so each is tested by its own index.
        return e.HasComponent(NeverwayComponentTypes.DistanceToDisplayHarvestBar);
    }

    public static bool HasDistortedArea(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.DistortedArea);
    }

    public static bool HasDoNotAllowToSkipDialogue(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.DoNotAllowToSkipDialogue);
    }

    public static bool HasDoNotFade(this Entity e)
    {
        // DoNotFade, DoNotRespawn and DoNotShowPauseUi share a prefix, but DontDestroyOnDeath is
        // spelled without "Not". The method and the index member must keep that spelling.
        return e.HasComponent(NeverwayComponentTypes.DoNotFade);
    }

    public static bool HasDoNotRespawn(this Entity e)
    {
        // DoNotRespawn is tested independently of MaximumNumberOfRespawnsForEnemy and
        // MapRespawnerProperties.
        return e.HasComponent(NeverwayComponentTypes.DoNotRespawn);
    }

    public static bool HasDoNotShowPauseUi(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.DoNotShowPauseUi);
    }

    public static bool HasDontDestroyOnDeath(this Entity e)
    {
        // DontDestroyOnDeath, DropOnDeath, KillOnDeath and InteractOnDeath are four separate
        // slots.
        return e.HasComponent(NeverwayComponentTypes.DontDestroyOnDeath);
    }

    public static bool HasDoorWithCustomCloseAnimation(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.DoorWithCustomCloseAnimation);
    }

    public static bool HasDoorWithKey(this Entity e)
    {
        // DoorWithKey and Key are different components.
        return e.HasComponent(NeverwayComponentTypes.DoorWithKey);
    }

    public static bool HasDramaticLamp(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.DramaticLamp);
    }

    public static bool HasDropOnDeath(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.DropOnDeath);
    }

    public static bool HasDropShadow(this Entity e)
    {
        // DropShadow is not the SpriteDropShadow component that a getter reads.
        return e.HasComponent(NeverwayComponentTypes.DropShadow);
    }

    public static bool HasEmoji(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.Emoji);
    }

    public static bool HasEnableChildOnEvent(this Entity e)
    {
        // EnableChildOnEvent and EnableChildOnTime are separate indices.
        return e.HasComponent(NeverwayComponentTypes.EnableChildOnEvent);
    }

    public static bool HasEnableChildOnTime(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.EnableChildOnTime);
    }

    /// <summary>
    /// EnableChildOnTimeStatus is checked separately from EnableChildOnTime, so the presence of one
    /// says nothing about the other.
    /// </summary>
    public static bool HasEnableChildOnTimeStatus(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.EnableChildOnTimeStatus);
    }

    public static bool HasEnemyDeathInfo(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.EnemyDeathInfo);
    }

    public static bool HasEnemyId(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.EnemyId);
    }

    public static bool HasEntranceId(this Entity e)
    {
        // EntranceId and LocationId are unrelated slots.
        return e.HasComponent(NeverwayComponentTypes.EntranceId);
    }

    public static bool HasExperienceInfo(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.ExperienceInfo);
    }

    public static bool HasFaceSpeakerWhileTalking(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.FaceSpeakerWhileTalking);
    }

    public static bool HasFaction(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.Faction);
    }

    public static bool HasFadeScreenAsGlitch(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.FadeScreenAsGlitch);
    }

    public static bool HasFangUiBalloon(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.FangUiBalloon);
    }

    public static bool HasFarmArea(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.FarmArea);
    }

    public static bool HasFastTransitionArea(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.FastTransitionArea);
    }

    public static bool HasFastTransitionRecall(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.FastTransitionRecall);
    }

    public static bool HasFeedbackOnHit(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.FeedbackOnHit);
    }

    public static bool HasFinishedWaitingForQuest(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.FinishedWaitingForQuest);
    }

    public static bool HasFionaBed(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.FionaBed);
    }

    public static bool HasFireArea(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.FireArea);
    }

    public static bool HasFishingPool(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.FishingPool);
    }

    public static bool HasFlicker(this Entity e)
    {
        // Flicker, FlickeringFlame and FlickerTimer each have their own index.
        return e.HasComponent(NeverwayComponentTypes.Flicker);
    }

    public static bool HasFlickeringFlame(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.FlickeringFlame);
    }

    public static bool HasFlickerTimer(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.FlickerTimer);
    }

    public static bool HasFloatingBalloon(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.FloatingBalloon);
    }

    public static bool HasFocusCameraOnArea(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.FocusCameraOnArea);
    }

    public static bool HasFootprints(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.Footprints);
    }

    public static bool HasFootstepOverride(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.FootstepOverride);
    }

    public static bool HasForceAlwaysCombat(this Entity e)
    {
        // ForceAlwaysCombat starts the run of Force checks. Each one tests only its own index.
        return e.HasComponent(NeverwayComponentTypes.ForceAlwaysCombat);
    }

    public static bool HasForceClothes(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.ForceClothes);
    }

    public static bool HasForceCorpseOnKill(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.ForceCorpseOnKill);
    }

    public static bool HasForceDialogueUiPosition(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.ForceDialogueUiPosition);
    }

    public static bool HasForceFootstepsEffects(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.ForceFootstepsEffects);
    }

    public static bool HasForcePauseMenu(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.ForcePauseMenu);
    }

    public static bool HasForceTweenOff(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.ForceTweenOff);
    }

    public static bool HasForceUiOnFreeze(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.ForceUiOnFreeze);
    }

    public static bool HasFreezeAgent(this Entity e)
    {
        // FreezeAgent and ForceUiOnFreeze are tested independently.
        return e.HasComponent(NeverwayComponentTypes.FreezeAgent);
    }

    public static bool HasFrontalShield(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.FrontalShield);
    }

    public static bool HasFullCutsceneShown(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.FullCutsceneShown);
    }

    public static bool HasGameScenario(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.GameScenario);
    }

    public static bool HasGameScenarioTracker(this Entity e)
    {
        // GameScenario and GameScenarioTracker are separate, and ScenarioKind, read by a getter,
        // is a third.
        return e.HasComponent(NeverwayComponentTypes.GameScenarioTracker);
    }

    public static bool HasGate(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.Gate);
    }

    /// <summary>
    /// GenericNpcId is a different component from NpcId, so an entity with only this one returns
    /// false from HasNpcId.
    /// </summary>
    public static bool HasGenericNpcId(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.GenericNpcId);
    }

    public static bool HasGlitchScreen(this Entity e)
    {
        // GlitchScreen and GlitchShape are distinct components.
        return e.HasComponent(NeverwayComponentTypes.GlitchScreen);
    }

    public static bool HasGlitchShape(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.GlitchShape);
    }

    /// <summary>
    /// Harvested and HarvestState are different components, and this check reports only Harvested.
    /// </summary>
    public static bool HasHarvested(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.Harvested);
    }

    public static bool HasHarvestState(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.HarvestState);
    }

    /// <summary>
    /// This tests the component named HasCorpse, not Corpse. The doubled prefix comes from the Has
    /// + component-name pattern, and HasCorpse above is a separate check on a different component.
    /// </summary>
    public static bool HasHasCorpse(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.HasCorpse);
    }

    /// <summary>
    /// Same pattern as HasHasCorpse: the component itself is named HasIcon, so the prefix repeats.
    /// </summary>
    public static bool HasHasIcon(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.HasIcon);
    }

    public static bool HasHealth(this Entity e)
    {
        // Health, HealthHud and HideHealthByDefault are three separate checks.
        return e.HasComponent(NeverwayComponentTypes.Health);
    }

    public static bool HasHealthHud(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.HealthHud);
    }

    public static bool HasHideBalloonOnNoDialogue(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.HideBalloonOnNoDialogue);
    }

    public static bool HasHideHealthByDefault(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.HideHealthByDefault);
    }

    public static bool HasHideHud(this Entity e)
    {
        // HideHud, HideBalloonOnNoDialogue and IgnoreNpcUi do not share indices.
        return e.HasComponent(NeverwayComponentTypes.HideHud);
    }

    public static bool HasHighwayManager(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.HighwayManager);
    }

    public static bool HasHoldingItem(this Entity e)
    {
        // HoldingItem and IsBeingHeld are separate components.
        return e.HasComponent(NeverwayComponentTypes.HoldingItem);
    }

    public static bool HasHookShotAttachment(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.HookShotAttachment);
    }

    public static bool HasIgnoreBarRendering(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.IgnoreBarRendering);
    }

    public static bool HasIgnoreNpcUi(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.IgnoreNpcUi);
    }

    public static bool HasIgnoreRecipeOnComplete(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.IgnoreRecipeOnComplete);
    }

    public static bool HasIlluminate(this Entity e)
    {
        // Unlike HasIlluminated below, this check is public, so code outside the assembly can test
        // Illuminate but not Illuminated through these helpers.
        return e.HasComponent(NeverwayComponentTypes.Illuminate);
    }

    /// <summary>
    /// Unlike every other check in this class, this one is internal, so it can only be called from
    /// inside this assembly. Making it public would widen the API for every caller that imports
    /// Bang.Entities.
    /// </summary>
    internal static bool HasIlluminated(this Entity e)
    {
        // If this check is made public, it will be visible to every caller that imports
        // Bang.Entities, like the methods around it.
        return e.HasComponent(NeverwayComponentTypes.Illuminated);
    }

    public static bool HasImminentExplosion(this Entity e)
    {
        // ImminentExplosion is independent of BroadcastImminentExplosion.
        return e.HasComponent(NeverwayComponentTypes.ImminentExplosion);
    }

    public static bool HasInDanger(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.InDanger);
    }

    public static bool HasInsideJumpArea(this Entity e)
    {
        // InsideJumpArea and JumpArea are two different components.
        return e.HasComponent(NeverwayComponentTypes.InsideJumpArea);
    }

    public static bool HasInteractedAt(this Entity e)
    {
        // InteractedAt, InteractionConsumed and InteractionTriggered are separate slots, and
        // WasInteracted, read by a getter, is another.
        return e.HasComponent(NeverwayComponentTypes.InteractedAt);
    }

    public static bool HasInteractionConsumed(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.InteractionConsumed);
    }

    public static bool HasInteractionTriggered(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.InteractionTriggered);
    }

    public static bool HasInteractOnAttempted(this Entity e)
    {
        // InteractOnAttempted begins eleven InteractOn checks, running through InteractOnShovel.
        // Each one tests a distinct index.
        return e.HasComponent(NeverwayComponentTypes.InteractOnAttempted);
    }

    public static bool HasInteractOnButtonPress(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.InteractOnButtonPress);
    }

    public static bool HasInteractOnButtonPressingKind(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.InteractOnButtonPressingKind);
    }

    public static bool HasInteractOnCollisionWithWeight(this Entity e)
    {
        // InteractOnCollisionWithWeight does not test the Weight component that GetWeight reads.
        return e.HasComponent(NeverwayComponentTypes.InteractOnCollisionWithWeight);
    }

    public static bool HasInteractOnDamage(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.InteractOnDamage);
    }

    public static bool HasInteractOnDayTime(this Entity e)
    {
        // InteractOnDayTime is unrelated to the SpawnerOnDayTime slot.
        return e.HasComponent(NeverwayComponentTypes.InteractOnDayTime);
    }

    public static bool HasInteractOnDeath(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.InteractOnDeath);
    }

    public static bool HasInteractOnDoorOpened(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.InteractOnDoorOpened);
    }

    public static bool HasInteractOnIlluminate(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.InteractOnIlluminate);
    }

    public static bool HasInteractOnMonsterCount(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.InteractOnMonsterCount);
    }

    public static bool HasInteractOnShovel(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.InteractOnShovel);
    }

    public static bool HasInterior(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.Interior);
    }

    public static bool HasInventoryItem(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.InventoryItem);
    }

    public static bool HasIsBeingHeld(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.IsBeingHeld);
    }

    public static bool HasIsBeingSitByPlayer(this Entity e)
    {
        // IsBeingSitByPlayer, IsSitting and SitDown are three separate components.
        return e.HasComponent(NeverwayComponentTypes.IsBeingSitByPlayer);
    }

    public static bool HasIsBuildingBlocked(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.IsBuildingBlocked);
    }

    public static bool HasIsConfused(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.IsConfused);
    }

    /// <summary>
    /// IsDoor, NpcDoor, DoorWithKey and DoorWithCustomCloseAnimation are four separate component
    /// types. This check finds only IsDoor.
    /// </summary>
    public static bool HasIsDoor(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.IsDoor);
    }

    /// <summary>
    /// IsEnemy, EnemyId and EnemyDeathInfo are separate components, and this check tests IsEnemy
    /// alone.
    /// </summary>
    public static bool HasIsEnemy(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.IsEnemy);
    }

    public static bool HasIsGettingPoisoned(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.IsGettingPoisoned);
    }

    public static bool HasIsGettingSleepy(this Entity e)
    {
        // IsGettingSleepy and SkipSleeping use different indices.
        return e.HasComponent(NeverwayComponentTypes.IsGettingSleepy);
    }

    public static bool HasIsInInteractionRange(this Entity e)
    {
        // IsInInteractionRange and WasInInteractionRange are independent, so the two can disagree
        // on the same entity.
        return e.HasComponent(NeverwayComponentTypes.IsInInteractionRange);
    }

    public static bool HasIsLeaning(this Entity e)
    {
        // IsLeaning and Lean are separate components.
        return e.HasComponent(NeverwayComponentTypes.IsLeaning);
    }

    public static bool HasIsMessy(this Entity e)
    {
        // IsMessy, Dirty and NpcReactWhenMessedTag each have their own check.
        return e.HasComponent(NeverwayComponentTypes.IsMessy);
    }

    public static bool HasIsNpcCrop(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.IsNpcCrop);
    }

    public static bool HasIsNpcWaiting(this Entity e)
    {
        // IsNpcWaiting, FinishedWaitingForQuest and WaitingForQuest are three distinct slots.
        return e.HasComponent(NeverwayComponentTypes.IsNpcWaiting);
    }

    public static bool HasIsOrbingAround(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.IsOrbingAround);
    }

    public static bool HasIsPlantTile(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.IsPlantTile);
    }

    public static bool HasIsPlayingAmbience(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.IsPlayingAmbience);
    }

    public static bool HasIsPressed(this Entity e)
    {
        // IsPressed and CurrentlyPressingTracker are tested independently.
        return e.HasComponent(NeverwayComponentTypes.IsPressed);
    }

    public static bool HasIsPreviewTile(this Entity e)
    {
        // IsPreviewTile and IsPlantTile are different components.
        return e.HasComponent(NeverwayComponentTypes.IsPreviewTile);
    }

    public static bool HasIsSaving(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.IsSaving);
    }

    public static bool HasIsSitting(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.IsSitting);
    }

    /// <summary>
    /// Item, InventoryItem, HoldingItem and ItemEquipped are all separate component types. This
    /// check reports only Item.
    /// </summary>
    public static bool HasItem(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.Item);
    }

    public static bool HasItemEquipped(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.ItemEquipped);
    }

    /// <summary>
    /// ItemForSell and ItemForSellShopSlot are distinct component types, and each check sees only
    /// its own.
    /// </summary>
    public static bool HasItemForSell(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.ItemForSell);
    }

    public static bool HasItemForSellShopSlot(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.ItemForSellShopSlot);
    }

    public static bool HasItemMagnet(this Entity e)
    {
        // ItemMagnet and MagnecticKnife are unrelated indices.
        return e.HasComponent(NeverwayComponentTypes.ItemMagnet);
    }

    public static bool HasJumpArea(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.JumpArea);
    }

    public static bool HasJumpscareFlash(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.JumpscareFlash);
    }

    public static bool HasKeepFacing(this Entity e)
    {
        // KeepFacing, LookAtPlayer and FaceSpeakerWhileTalking each test their own component.
        return e.HasComponent(NeverwayComponentTypes.KeepFacing);
    }

    public static bool HasKeepUntil(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.KeepUntil);
    }

    public static bool HasKey(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.Key);
    }

    public static bool HasKillOnDeath(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.KillOnDeath);
    }

    public static bool HasLastUsedAtTimeSlot(this Entity e)
    {
        // LastUsedAtTimeSlot is separate from the TimeSlotChangeTracker component that a getter
        // reads.
        return e.HasComponent(NeverwayComponentTypes.LastUsedAtTimeSlot);
    }

    public static bool HasLean(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.Lean);
    }

    public static bool HasLineReaction(this Entity e)
    {
        // LineReaction and OnReaction are distinct components.
        return e.HasComponent(NeverwayComponentTypes.LineReaction);
    }

    public static bool HasListenMessageEventsOnVerticalPosition(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.ListenMessageEventsOnVerticalPosition);
    }

    public static bool HasLoadWithAnimation(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.LoadWithAnimation);
    }

    public static bool HasLocationId(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.LocationId);
    }

    public static bool HasLongGrass(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.LongGrass);
    }

    public static bool HasLookAtPlayer(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.LookAtPlayer);
    }

    public static bool HasLunaNightmare(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.LunaNightmare);
    }

    public static bool HasMagnecticKnife(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.MagnecticKnife);
    }

    public static bool HasMapRespawnerProperties(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.MapRespawnerProperties);
    }

    public static bool HasMaximumNumberOfRespawnsForEnemy(this Entity e)
    {
        // MaximumNumberOfRespawnsForEnemy is separate from DoNotRespawn and
        // MapRespawnerProperties.
        return e.HasComponent(NeverwayComponentTypes.MaximumNumberOfRespawnsForEnemy);
    }

    public static bool HasMessagePrompt(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.MessagePrompt);
    }

    public static bool HasMinimap(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.Minimap);
    }

    public static bool HasMirror(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.Mirror);
    }

    public static bool HasMonicaProp(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.MonicaProp);
    }

    public static bool HasMovingTrain(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.MovingTrain);
    }

    public static bool HasNoRainAllowed(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.NoRainAllowed);
    }

    public static bool HasNpcClothing(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.NpcClothing);
    }

    /// <summary>
    /// NpcDoor is checked by itself. NpcDoorForceClose and NpcDoorOpenTimes have their own checks
    /// and are not implied by this one.
    /// </summary>
    public static bool HasNpcDoor(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.NpcDoor);
    }

    public static bool HasNpcDoorForceClose(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.NpcDoorForceClose);
    }

    public static bool HasNpcDoorOpenTimes(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.NpcDoorOpenTimes);
    }

    /// <summary>
    /// NpcId, GenericNpcId and NpcPetId are separate component types, and this check matches only
    /// NpcId.
    /// </summary>
    public static bool HasNpcId(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.NpcId);
    }

    public static bool HasNpcJobTracker(this Entity e)
    {
        // NpcJobTracker, NpcMoveTracker and NpcQuestTracker are three tracker components with
        // three indices.
        return e.HasComponent(NeverwayComponentTypes.NpcJobTracker);
    }

    public static bool HasNpcMoveTracker(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.NpcMoveTracker);
    }

    public static bool HasNpcOptions(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.NpcOptions);
    }

    public static bool HasNpcPetId(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.NpcPetId);
    }

    public static bool HasNpcQuestTracker(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.NpcQuestTracker);
    }

    public static bool HasNpcReactWhenMessedTag(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.NpcReactWhenMessedTag);
    }

    public static bool HasNpcUnstoppable(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.NpcUnstoppable);
    }

    public static bool HasOnInteractionUnlocked(this Entity e)
    {
        // OnInteractionUnlocked is tested on its own, independent of the InteractOn checks.
        return e.HasComponent(NeverwayComponentTypes.OnInteractionUnlocked);
    }

    public static bool HasOnlyAllowPlanting(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.OnlyAllowPlanting);
    }

    public static bool HasOnReaction(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.OnReaction);
    }

    public static bool HasOpenOnStart(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.OpenOnStart);
    }

    public static bool HasOverrideDistanceThresholdToShowUi(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.OverrideDistanceThresholdToShowUi);
    }

    /// <summary>
    /// OverrideDropShadow is checked alone. Its presence does not imply that DropShadow is also on
    /// the entity.
    /// </summary>
    public static bool HasOverrideDropShadow(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.OverrideDropShadow);
    }

    public static bool HasOverrideInteraction(this Entity e)
    {
        // OverrideInteraction and RuntimeDisableInteraction use different indices.
        return e.HasComponent(NeverwayComponentTypes.OverrideInteraction);
    }

    public static bool HasOverrideItemForSellShopSprite(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.OverrideItemForSellShopSprite);
    }

    public static bool HasOverrideOnSpeakAnimation(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.OverrideOnSpeakAnimation);
    }

    public static bool HasOverrideSpeaker(this Entity e)
    {
        // OverrideSpeaker and OverrideSpeakerDefaultPortrait are separate, so having one does not
        // imply the other.
        return e.HasComponent(NeverwayComponentTypes.OverrideSpeaker);
    }

    public static bool HasOverrideSpeakerDefaultPortrait(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.OverrideSpeakerDefaultPortrait);
    }

    public static bool HasOverrideStatusOnDamage(this Entity e)
    {
        // OverrideStatusOnDamage is independent of the damage components.
        return e.HasComponent(NeverwayComponentTypes.OverrideStatusOnDamage);
    }

    /// <summary>
    /// This reports only whether an Owner component is present. It does not look up or validate the
    /// entity it may refer to.
    /// </summary>
    public static bool HasOwner(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.Owner);
    }

    public static bool HasPaintingHouse(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.PaintingHouse);
    }

    public static bool HasPaletteMask(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.PaletteMask);
    }

    public static bool HasPartialWork(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.PartialWork);
    }

    public static bool HasPartyDecoration(this Entity e)
    {
        // PartyDecoration and PrePartyDecoration are distinct slots.
        return e.HasComponent(NeverwayComponentTypes.PartyDecoration);
    }

    public static bool HasPauseDayTime(this Entity e)
    {
        // PauseDayTime and StopDayTime are separate components.
        return e.HasComponent(NeverwayComponentTypes.PauseDayTime);
    }

    public static bool HasPauseEnemyOnCutscene(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.PauseEnemyOnCutscene);
    }

    public static bool HasPauseMenuInfo(this Entity e)
    {
        // PauseMenuInfo, ForcePauseMenu, DoNotShowPauseUi and QueuePauseMenuOnResume are four
        // independent components.
        return e.HasComponent(NeverwayComponentTypes.PauseMenuInfo);
    }

    public static bool HasPendingCart(this Entity e)
    {
        // PendingCart is the last check in this run, and it tests an index separate from Cart.
        return e.HasComponent(NeverwayComponentTypes.PendingCart);
    }
}
}
