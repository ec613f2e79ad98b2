/*
 * Gives each component type from ForcePauseMenu to PlantTileCandidate a typed getter on Entity, so
 * a caller can write entity.GetHealth() instead of naming both the component type and its index.
 * Every method is a one-line extension that forwards to Entity.GetComponent<T>, passing T together
 * with the member of NeverwayComponentTypes that has the same name. The methods share no state,
 * need no call order and do nothing but that single lookup on the entity they are called on.
 * Whether a missing component throws or gives a default is decided by GetComponent, not here.
 */
namespace Bang.Entities;

#nullable enable

public static partial class NeverwayEntityExtensions
{
    /// <summary>
    /// The this modifier on the Entity parameter lets callers write entity.GetForcePauseMenu(). In
    /// each getter only two things change: the type argument T and the NeverwayComponentTypes
    /// member. When a line is copied to add a component, both must be changed to name the same
    /// component. Nothing here checks that the type and the index agree.
    /// </summary>
    public static Road.Components.ForcePauseMenuComponent GetForcePauseMenu(this Entity e) => e.GetComponent<Road.Components.ForcePauseMenuComponent>(NeverwayComponentTypes.ForcePauseMenu);

    /// <summary>
    /// The method name, the type name and the index member all spell the component the same way,
    /// minus the Component suffix. Renaming the component type or its NeverwayComponentTypes member
    /// means editing this line. Renaming the method breaks its callers instead.
    /// </summary>
    public static Road.Components.ForceTweenOffComponent GetForceTweenOff(this Entity e) => e.GetComponent<Road.Components.ForceTweenOffComponent>(NeverwayComponentTypes.ForceTweenOff);

    public static Road.Components.ForceUiOnFreezeComponent GetForceUiOnFreeze(this Entity e) => e.GetComponent<Road.Components.ForceUiOnFreezeComponent>(NeverwayComponentTypes.ForceUiOnFreeze);

    public static Road.Components.FreezeAgentComponent GetFreezeAgent(this Entity e) => e.GetComponent<Road.Components.FreezeAgentComponent>(NeverwayComponentTypes.FreezeAgent);

    /// <summary>
    /// Return types come from several namespaces below Road.Components, here Damage. Each getter
    /// spells out the full type name, so the file needs no using directives. A component that moves
    /// to another namespace must be updated on its line here.
    /// </summary>
    public static Road.Components.Damage.FrontalShieldComponent GetFrontalShield(this Entity e) => e.GetComponent<Road.Components.Damage.FrontalShieldComponent>(NeverwayComponentTypes.FrontalShield);

    public static Road.Components.FullCutsceneShownComponent GetFullCutsceneShown(this Entity e) => e.GetComponent<Road.Components.FullCutsceneShownComponent>(NeverwayComponentTypes.FullCutsceneShown);

    /// <summary>
    /// Unlike its neighbours, this return type lives under Murder.Components, not Road.Components.
    /// Its index still comes from NeverwayComponentTypes, so that table holds entries for types
    /// from both roots.
    /// </summary>
    public static Murder.Components.GameScenarioComponent GetGameScenario(this Entity e) => e.GetComponent<Murder.Components.GameScenarioComponent>(NeverwayComponentTypes.GameScenario);

    public static Road.Components.GameScenarioTrackerComponent GetGameScenarioTracker(this Entity e) => e.GetComponent<Road.Components.GameScenarioTrackerComponent>(NeverwayComponentTypes.GameScenarioTracker);

    public static Road.Components.GateComponent GetGate(this Entity e) => e.GetComponent<Road.Components.GateComponent>(NeverwayComponentTypes.Gate);

    public static Road.Components.GenericNpcIdComponent GetGenericNpcId(this Entity e) => e.GetComponent<Road.Components.GenericNpcIdComponent>(NeverwayComponentTypes.GenericNpcId);

    public static Road.Components.GlitchScreenComponent GetGlitchScreen(this Entity e) => e.GetComponent<Road.Components.GlitchScreenComponent>(NeverwayComponentTypes.GlitchScreen);

    public static Road.Components.GlitchShapeComponent GetGlitchShape(this Entity e) => e.GetComponent<Road.Components.GlitchShapeComponent>(NeverwayComponentTypes.GlitchShape);

    /// <summary>
    /// Harvested comes before HarvestState, so the getters are sorted by component name without
    /// regard to case. The same rule puts InteractionTriggered ahead of InteractOnAttempted further
    /// down. Adding a getter at its sorted place keeps lookups by eye working.
    /// </summary>
    public static Road.Components.HarvestedComponent GetHarvested(this Entity e) => e.GetComponent<Road.Components.HarvestedComponent>(NeverwayComponentTypes.Harvested);

    public static Road.Components.HarvestStateComponent GetHarvestState(this Entity e) => e.GetComponent<Road.Components.HarvestStateComponent>(NeverwayComponentTypes.HarvestState);

    public static Road.Components.HasCorpseComponent GetHasCorpse(this Entity e) => e.GetComponent<Road.Components.HasCorpseComponent>(NeverwayComponentTypes.HasCorpse);

    public static Road.Components.HasIconComponent GetHasIcon(this Entity e) => e.GetComponent<Road.Components.HasIconComponent>(NeverwayComponentTypes.HasIcon);

    /// <summary>
    /// The return type has no ? marker. Under #nullable enable, the compiler will therefore not
    /// prompt callers to check the result. A caller that cannot be sure the entity holds a
    /// HealthComponent needs some check of its own before calling, since this getter adds none.
    /// </summary>
    public static Road.Components.HealthComponent GetHealth(this Entity e) => e.GetComponent<Road.Components.HealthComponent>(NeverwayComponentTypes.Health);

    public static Road.Components.HealthHudComponent GetHealthHud(this Entity e) => e.GetComponent<Road.Components.HealthHudComponent>(NeverwayComponentTypes.HealthHud);

    public static Road.Components.HideBalloonOnNoDialogueComponent GetHideBalloonOnNoDialogue(this Entity e) => e.GetComponent<Road.Components.HideBalloonOnNoDialogueComponent>(NeverwayComponentTypes.HideBalloonOnNoDialogue);

    /// <summary>
    /// HideHealthByDefaultComponent lives in the Player sub-namespace while HealthComponent and
    /// HealthHudComponent above sit directly in Road.Components. Names that read alike do not share
    /// a namespace, so take the full type name from each line, not from its neighbours.
    /// </summary>
    public static Road.Components.Player.HideHealthByDefaultComponent GetHideHealthByDefault(this Entity e) => e.GetComponent<Road.Components.Player.HideHealthByDefaultComponent>(NeverwayComponentTypes.HideHealthByDefault);

    /// <summary>
    /// Ui is one more sub-namespace. Others are Highway, Objects, Skills, Interactions, Harvest,
    /// Characters, Effects, Tags and Pinball. The sorted order follows the type name only and
    /// ignores the namespace, so getters from one namespace are scattered through the list.
    /// </summary>
    public static Road.Components.Ui.HideHudComponent GetHideHud(this Entity e) => e.GetComponent<Road.Components.Ui.HideHudComponent>(NeverwayComponentTypes.HideHud);

    public static Road.Components.Highway.HighwayManagerComponent GetHighwayManager(this Entity e) => e.GetComponent<Road.Components.Highway.HighwayManagerComponent>(NeverwayComponentTypes.HighwayManager);

    /// <summary>
    /// HoldingItemComponent comes from Road.Components.Objects. IsBeingHeldComponent, further down,
    /// sits directly in Road.Components. A caller that uses both needs two separate getters, and
    /// each one looks up a different index.
    /// </summary>
    public static Road.Components.Objects.HoldingItemComponent GetHoldingItem(this Entity e) => e.GetComponent<Road.Components.Objects.HoldingItemComponent>(NeverwayComponentTypes.HoldingItem);

    /// <summary>
    /// Like every getter here, this one does a lookup and nothing else. It does not add, replace or
    /// remove the component, so calling it leaves the entity's set of components as it was.
    /// </summary>
    public static Road.Components.Skills.HookShotAttachmentComponent GetHookShotAttachment(this Entity e) => e.GetComponent<Road.Components.Skills.HookShotAttachmentComponent>(NeverwayComponentTypes.HookShotAttachment);

    public static Road.Components.IgnoreBarRenderingComponent GetIgnoreBarRendering(this Entity e) => e.GetComponent<Road.Components.IgnoreBarRenderingComponent>(NeverwayComponentTypes.IgnoreBarRendering);

    public static Road.Components.IgnoreNpcUiComponent GetIgnoreNpcUi(this Entity e) => e.GetComponent<Road.Components.IgnoreNpcUiComponent>(NeverwayComponentTypes.IgnoreNpcUi);

    public static Road.Components.IgnoreRecipeOnCompleteComponent GetIgnoreRecipeOnComplete(this Entity e) => e.GetComponent<Road.Components.IgnoreRecipeOnCompleteComponent>(NeverwayComponentTypes.IgnoreRecipeOnComplete);

    public static Road.Components.IlluminateComponent GetIlluminate(this Entity e) => e.GetComponent<Road.Components.IlluminateComponent>(NeverwayComponentTypes.Illuminate);

    /// <summary>
    /// Only this getter is internal; all the others are public. Code outside this assembly can call
    /// GetIlluminate just above but not GetIlluminated. Changing this modifier changes what other
    /// assemblies can see, while the lookup itself stays the same.
    /// </summary>
    internal static Road.Components.IlluminatedComponent GetIlluminated(this Entity e) => e.GetComponent<Road.Components.IlluminatedComponent>(NeverwayComponentTypes.Illuminated);

    public static Road.Components.ImminentExplosionComponent GetImminentExplosion(this Entity e) => e.GetComponent<Road.Components.ImminentExplosionComponent>(NeverwayComponentTypes.ImminentExplosion);

    public static Road.Components.InDangerComponent GetInDanger(this Entity e) => e.GetComponent<Road.Components.InDangerComponent>(NeverwayComponentTypes.InDanger);

    public static Road.Components.InsideJumpAreaComponent GetInsideJumpArea(this Entity e) => e.GetComponent<Road.Components.InsideJumpAreaComponent>(NeverwayComponentTypes.InsideJumpArea);

    /// <summary>
    /// InteractedAtComponent and InteractionTriggeredComponent live in Interactions, but
    /// InteractionConsumedComponent between them sits directly in Road.Components. That is why the
    /// namespaces alternate inside this sorted run.
    /// </summary>
    public static Road.Components.Interactions.InteractedAtComponent GetInteractedAt(this Entity e) => e.GetComponent<Road.Components.Interactions.InteractedAtComponent>(NeverwayComponentTypes.InteractedAt);

    public static Road.Components.InteractionConsumedComponent GetInteractionConsumed(this Entity e) => e.GetComponent<Road.Components.InteractionConsumedComponent>(NeverwayComponentTypes.InteractionConsumed);

    public static Road.Components.Interactions.InteractionTriggeredComponent GetInteractionTriggered(this Entity e) => e.GetComponent<Road.Components.Interactions.InteractionTriggeredComponent>(NeverwayComponentTypes.InteractionTriggered);

    /// <summary>
    /// The InteractOn… getters from here down come from four different namespaces: the root,
    /// Interactions, Damage and Skills. The namespace, not the shared name prefix, decides which
    /// type each one returns.
    /// </summary>
    public static Road.Components.InteractOnAttemptedComponent GetInteractOnAttempted(this Entity e) => e.GetComponent<Road.Components.InteractOnAttemptedComponent>(NeverwayComponentTypes.InteractOnAttempted);

    public static Road.Components.InteractOnButtonPressComponent GetInteractOnButtonPress(this Entity e) => e.GetComponent<Road.Components.InteractOnButtonPressComponent>(NeverwayComponentTypes.InteractOnButtonPress);

    public static Road.Components.InteractOnButtonPressingKindComponent GetInteractOnButtonPressingKind(this Entity e) => e.GetComponent<Road.Components.InteractOnButtonPressingKindComponent>(NeverwayComponentTypes.InteractOnButtonPressingKind);

    public static Road.Components.InteractOnCollisionWithWeightComponent GetInteractOnCollisionWithWeight(this Entity e) => e.GetComponent<Road.Components.InteractOnCollisionWithWeightComponent>(NeverwayComponentTypes.InteractOnCollisionWithWeight);

    /// <summary>
    /// Interactions.InteractOnDamageComponent and Damage.InteractOnDeathComponent two lines down
    /// sit in different namespaces despite their similar names. A search for damage-related
    /// components has to cover both.
    /// </summary>
    public static Road.Components.Interactions.InteractOnDamageComponent GetInteractOnDamage(this Entity e) => e.GetComponent<Road.Components.Interactions.InteractOnDamageComponent>(NeverwayComponentTypes.InteractOnDamage);

    public static Road.Components.Interactions.InteractOnDayTimeComponent GetInteractOnDayTime(this Entity e) => e.GetComponent<Road.Components.Interactions.InteractOnDayTimeComponent>(NeverwayComponentTypes.InteractOnDayTime);

    public static Road.Components.Damage.InteractOnDeathComponent GetInteractOnDeath(this Entity e) => e.GetComponent<Road.Components.Damage.InteractOnDeathComponent>(NeverwayComponentTypes.InteractOnDeath);

    public static Road.Components.InteractOnDoorOpenedComponent GetInteractOnDoorOpened(this Entity e) => e.GetComponent<Road.Components.InteractOnDoorOpenedComponent>(NeverwayComponentTypes.InteractOnDoorOpened);

    public static Road.Components.InteractOnIlluminateComponent GetInteractOnIlluminate(this Entity e) => e.GetComponent<Road.Components.InteractOnIlluminateComponent>(NeverwayComponentTypes.InteractOnIlluminate);

    public static Road.Components.Interactions.InteractOnMonsterCountComponent GetInteractOnMonsterCount(this Entity e) => e.GetComponent<Road.Components.Interactions.InteractOnMonsterCountComponent>(NeverwayComponentTypes.InteractOnMonsterCount);

    /// <summary>
    /// InteractOnShovelComponent is taken from Road.Components.Skills, the same namespace as
    /// HookShotAttachmentComponent above.
    /// </summary>
    public static Road.Components.Skills.InteractOnShovelComponent GetInteractOnShovel(this Entity e) => e.GetComponent<Road.Components.Skills.InteractOnShovelComponent>(NeverwayComponentTypes.InteractOnShovel);

    public static Road.Components.InteriorComponent GetInterior(this Entity e) => e.GetComponent<Road.Components.InteriorComponent>(NeverwayComponentTypes.Interior);

    public static Road.Components.InventoryItemComponent GetInventoryItem(this Entity e) => e.GetComponent<Road.Components.InventoryItemComponent>(NeverwayComponentTypes.InventoryItem);

    public static Road.Components.IsBeingHeldComponent GetIsBeingHeld(this Entity e) => e.GetComponent<Road.Components.IsBeingHeldComponent>(NeverwayComponentTypes.IsBeingHeld);

    public static Road.Components.IsBeingSitByPlayerComponent GetIsBeingSitByPlayer(this Entity e) => e.GetComponent<Road.Components.IsBeingSitByPlayerComponent>(NeverwayComponentTypes.IsBeingSitByPlayer);

    /// <summary>
    /// IsBuildingBlockedComponent and IsPreviewTileComponent come from Road.Components.Harvest.
    /// IsPlantTileComponent, sorted between them, sits directly in Road.Components.
    /// </summary>
    public static Road.Components.Harvest.IsBuildingBlockedComponent GetIsBuildingBlocked(this Entity e) => e.GetComponent<Road.Components.Harvest.IsBuildingBlockedComponent>(NeverwayComponentTypes.IsBuildingBlocked);

    public static Road.Components.IsConfusedComponent GetIsConfused(this Entity e) => e.GetComponent<Road.Components.IsConfusedComponent>(NeverwayComponentTypes.IsConfused);

    public static Road.Components.IsDoorComponent GetIsDoor(this Entity e) => e.GetComponent<Road.Components.IsDoorComponent>(NeverwayComponentTypes.IsDoor);

    public static Road.Components.Interactions.IsEnemyComponent GetIsEnemy(this Entity e) => e.GetComponent<Road.Components.Interactions.IsEnemyComponent>(NeverwayComponentTypes.IsEnemy);

    public static Road.Components.IsGettingPoisonedComponent GetIsGettingPoisoned(this Entity e) => e.GetComponent<Road.Components.IsGettingPoisonedComponent>(NeverwayComponentTypes.IsGettingPoisoned);

    public static Road.Components.IsGettingSleepyComponent GetIsGettingSleepy(this Entity e) => e.GetComponent<Road.Components.IsGettingSleepyComponent>(NeverwayComponentTypes.IsGettingSleepy);

    public static Road.Components.IsInInteractionRangeComponent GetIsInInteractionRange(this Entity e) => e.GetComponent<Road.Components.IsInInteractionRangeComponent>(NeverwayComponentTypes.IsInInteractionRange);

    public static Road.Components.IsLeaningComponent GetIsLeaning(this Entity e) => e.GetComponent<Road.Components.IsLeaningComponent>(NeverwayComponentTypes.IsLeaning);

    public static Road.Components.IsMessyComponent GetIsMessy(this Entity e) => e.GetComponent<Road.Components.IsMessyComponent>(NeverwayComponentTypes.IsMessy);

    public static Road.Components.IsNpcCropComponent GetIsNpcCrop(this Entity e) => e.GetComponent<Road.Components.IsNpcCropComponent>(NeverwayComponentTypes.IsNpcCrop);

    public static Road.Components.IsNpcWaitingComponent GetIsNpcWaiting(this Entity e) => e.GetComponent<Road.Components.IsNpcWaitingComponent>(NeverwayComponentTypes.IsNpcWaiting);

    public static Road.Components.IsOrbingAroundComponent GetIsOrbingAround(this Entity e) => e.GetComponent<Road.Components.IsOrbingAroundComponent>(NeverwayComponentTypes.IsOrbingAround);

    public static Road.Components.IsPlantTileComponent GetIsPlantTile(this Entity e) => e.GetComponent<Road.Components.IsPlantTileComponent>(NeverwayComponentTypes.IsPlantTile);

    public static Road.Components.IsPlayingAmbienceComponent GetIsPlayingAmbience(this Entity e) => e.GetComponent<Road.Components.IsPlayingAmbienceComponent>(NeverwayComponentTypes.IsPlayingAmbience);

    /// <summary>
    /// IsPressedComponent is in Interactions, like IsEnemyComponent above. The other Is… getters in
    /// this run sit directly in Road.Components.
    /// </summary>
    public static Road.Components.Interactions.IsPressedComponent GetIsPressed(this Entity e) => e.GetComponent<Road.Components.Interactions.IsPressedComponent>(NeverwayComponentTypes.IsPressed);

    public static Road.Components.Harvest.IsPreviewTileComponent GetIsPreviewTile(this Entity e) => e.GetComponent<Road.Components.Harvest.IsPreviewTileComponent>(NeverwayComponentTypes.IsPreviewTile);

    public static Road.Components.IsSavingComponent GetIsSaving(this Entity e) => e.GetComponent<Road.Components.IsSavingComponent>(NeverwayComponentTypes.IsSaving);

    public static Road.Components.IsSittingComponent GetIsSitting(this Entity e) => e.GetComponent<Road.Components.IsSittingComponent>(NeverwayComponentTypes.IsSitting);

    /// <summary>
    /// ItemComponent is from Objects and ItemEquippedComponent is from Characters. ItemForSell and
    /// ItemForSellShopSlot sit directly in Road.Components. So the four Item… getters use three
    /// namespaces.
    /// </summary>
    public static Road.Components.Objects.ItemComponent GetItem(this Entity e) => e.GetComponent<Road.Components.Objects.ItemComponent>(NeverwayComponentTypes.Item);

    public static Road.Components.Characters.ItemEquippedComponent GetItemEquipped(this Entity e) => e.GetComponent<Road.Components.Characters.ItemEquippedComponent>(NeverwayComponentTypes.ItemEquipped);

    public static Road.Components.ItemForSellComponent GetItemForSell(this Entity e) => e.GetComponent<Road.Components.ItemForSellComponent>(NeverwayComponentTypes.ItemForSell);

    public static Road.Components.ItemForSellShopSlotComponent GetItemForSellShopSlot(this Entity e) => e.GetComponent<Road.Components.ItemForSellShopSlotComponent>(NeverwayComponentTypes.ItemForSellShopSlot);

    public static Road.Components.Objects.ItemMagnetComponent GetItemMagnet(this Entity e) => e.GetComponent<Road.Components.Objects.ItemMagnetComponent>(NeverwayComponentTypes.ItemMagnet);

    public static Road.Components.JumpAreaComponent GetJumpArea(this Entity e) => e.GetComponent<Road.Components.JumpAreaComponent>(NeverwayComponentTypes.JumpArea);

    public static Road.Components.JumpscareFlashComponent GetJumpscareFlash(this Entity e) => e.GetComponent<Road.Components.JumpscareFlashComponent>(NeverwayComponentTypes.JumpscareFlash);

    public static Road.Components.KeepFacingComponent GetKeepFacing(this Entity e) => e.GetComponent<Road.Components.KeepFacingComponent>(NeverwayComponentTypes.KeepFacing);

    /// <summary>
    /// Each call goes through GetComponent again and keeps nothing here. A caller that needs the
    /// same component several times in one step can store the result rather than repeat the lookup.
    /// </summary>
    public static Road.Components.KeepUntilComponent GetKeepUntil(this Entity e) => e.GetComponent<Road.Components.KeepUntilComponent>(NeverwayComponentTypes.KeepUntil);

    public static Road.Components.KeyComponent GetKey(this Entity e) => e.GetComponent<Road.Components.KeyComponent>(NeverwayComponentTypes.Key);

    public static Road.Components.KillOnDeathComponent GetKillOnDeath(this Entity e) => e.GetComponent<Road.Components.KillOnDeathComponent>(NeverwayComponentTypes.KillOnDeath);

    public static Road.Components.LastUsedAtTimeSlotComponent GetLastUsedAtTimeSlot(this Entity e) => e.GetComponent<Road.Components.LastUsedAtTimeSlotComponent>(NeverwayComponentTypes.LastUsedAtTimeSlot);

    public static Road.Components.LeanComponent GetLean(this Entity e) => e.GetComponent<Road.Components.LeanComponent>(NeverwayComponentTypes.Lean);

    public static Road.Components.LineReactionComponent GetLineReaction(this Entity e) => e.GetComponent<Road.Components.LineReactionComponent>(NeverwayComponentTypes.LineReaction);

    public static Road.Components.ListenMessageEventsOnVerticalPositionComponent GetListenMessageEventsOnVerticalPosition(this Entity e) => e.GetComponent<Road.Components.ListenMessageEventsOnVerticalPositionComponent>(NeverwayComponentTypes.ListenMessageEventsOnVerticalPosition);

    public static Road.Components.LoadWithAnimationComponent GetLoadWithAnimation(this Entity e) => e.GetComponent<Road.Components.LoadWithAnimationComponent>(NeverwayComponentTypes.LoadWithAnimation);

    public static Road.Components.LocationIdComponent GetLocationId(this Entity e) => e.GetComponent<Road.Components.LocationIdComponent>(NeverwayComponentTypes.LocationId);

    /// <summary>
    /// LongGrassComponent and MirrorComponent further down both come from Road.Components.Effects.
    /// </summary>
    public static Road.Components.Effects.LongGrassComponent GetLongGrass(this Entity e) => e.GetComponent<Road.Components.Effects.LongGrassComponent>(NeverwayComponentTypes.LongGrass);

    public static Road.Components.LookAtPlayerComponent GetLookAtPlayer(this Entity e) => e.GetComponent<Road.Components.LookAtPlayerComponent>(NeverwayComponentTypes.LookAtPlayer);

    /// <summary>
    /// LunaNightmareComponent is the only type here taken from Road.Components.Tags.
    /// </summary>
    public static Road.Components.Tags.LunaNightmareComponent GetLunaNightmare(this Entity e) => e.GetComponent<Road.Components.Tags.LunaNightmareComponent>(NeverwayComponentTypes.LunaNightmare);

    /// <summary>
    /// The method, the type and the index member all keep the spelling MagnecticKnife. Callers must
    /// use that exact spelling.
    /// </summary>
    public static Road.Components.MagnecticKnifeComponent GetMagnecticKnife(this Entity e) => e.GetComponent<Road.Components.MagnecticKnifeComponent>(NeverwayComponentTypes.MagnecticKnife);

    public static Road.Components.MapRespawnerPropertiesComponent GetMapRespawnerProperties(this Entity e) => e.GetComponent<Road.Components.MapRespawnerPropertiesComponent>(NeverwayComponentTypes.MapRespawnerProperties);

    public static Road.Components.MaximumNumberOfRespawnsForEnemyComponent GetMaximumNumberOfRespawnsForEnemy(this Entity e) => e.GetComponent<Road.Components.MaximumNumberOfRespawnsForEnemyComponent>(NeverwayComponentTypes.MaximumNumberOfRespawnsForEnemy);

    public static Road.Components.MessagePromptComponent GetMessagePrompt(this Entity e) => e.GetComponent<Road.Components.MessagePromptComponent>(NeverwayComponentTypes.MessagePrompt);

    public static Road.Components.MinimapComponent GetMinimap(this Entity e) => e.GetComponent<Road.Components.MinimapComponent>(NeverwayComponentTypes.Minimap);

    public static Road.Components.Effects.MirrorComponent GetMirror(this Entity e) => e.GetComponent<Road.Components.Effects.MirrorComponent>(NeverwayComponentTypes.Mirror);

    public static Road.Components.MonicaPropComponent GetMonicaProp(this Entity e) => e.GetComponent<Road.Components.MonicaPropComponent>(NeverwayComponentTypes.MonicaProp);

    public static Road.Components.MovingTrainComponent GetMovingTrain(this Entity e) => e.GetComponent<Road.Components.MovingTrainComponent>(NeverwayComponentTypes.MovingTrain);

    public static Road.Components.NoRainAllowedComponent GetNoRainAllowed(this Entity e) => e.GetComponent<Road.Components.NoRainAllowedComponent>(NeverwayComponentTypes.NoRainAllowed);

    public static Road.Components.NpcClothingComponent GetNpcClothing(this Entity e) => e.GetComponent<Road.Components.NpcClothingComponent>(NeverwayComponentTypes.NpcClothing);

    public static Road.Components.NpcDoorComponent GetNpcDoor(this Entity e) => e.GetComponent<Road.Components.NpcDoorComponent>(NeverwayComponentTypes.NpcDoor);

    public static Road.Components.NpcDoorForceCloseComponent GetNpcDoorForceClose(this Entity e) => e.GetComponent<Road.Components.NpcDoorForceCloseComponent>(NeverwayComponentTypes.NpcDoorForceClose);

    public static Road.Components.NpcDoorOpenTimesComponent GetNpcDoorOpenTimes(this Entity e) => e.GetComponent<Road.Components.NpcDoorOpenTimesComponent>(NeverwayComponentTypes.NpcDoorOpenTimes);

    /// <summary>
    /// The Npc… getters from NpcClothing to NpcUnstoppable all sit directly in Road.Components.
    /// Each has its own NeverwayComponentTypes member, so an entity can hold any mix of them.
    /// </summary>
    public static Road.Components.NpcIdComponent GetNpcId(this Entity e) => e.GetComponent<Road.Components.NpcIdComponent>(NeverwayComponentTypes.NpcId);

    public static Road.Components.NpcJobTrackerComponent GetNpcJobTracker(this Entity e) => e.GetComponent<Road.Components.NpcJobTrackerComponent>(NeverwayComponentTypes.NpcJobTracker);

    public static Road.Components.NpcMoveTrackerComponent GetNpcMoveTracker(this Entity e) => e.GetComponent<Road.Components.NpcMoveTrackerComponent>(NeverwayComponentTypes.NpcMoveTracker);

    public static Road.Components.NpcOptionsComponent GetNpcOptions(this Entity e) => e.GetComponent<Road.Components.NpcOptionsComponent>(NeverwayComponentTypes.NpcOptions);

    public static Road.Components.NpcPetIdComponent GetNpcPetId(this Entity e) => e.GetComponent<Road.Components.NpcPetIdComponent>(NeverwayComponentTypes.NpcPetId);

    public static Road.Components.NpcQuestTrackerComponent GetNpcQuestTracker(this Entity e) => e.GetComponent<Road.Components.NpcQuestTrackerComponent>(NeverwayComponentTypes.NpcQuestTracker);

    public static Road.Components.NpcReactWhenMessedTagComponent GetNpcReactWhenMessedTag(this Entity e) => e.GetComponent<Road.Components.NpcReactWhenMessedTagComponent>(NeverwayComponentTypes.NpcReactWhenMessedTag);

    public static Road.Components.NpcUnstoppableComponent GetNpcUnstoppable(this Entity e) => e.GetComponent<Road.Components.NpcUnstoppableComponent>(NeverwayComponentTypes.NpcUnstoppable);

    public static Road.Components.OnInteractionUnlockedComponent GetOnInteractionUnlocked(this Entity e) => e.GetComponent<Road.Components.OnInteractionUnlockedComponent>(NeverwayComponentTypes.OnInteractionUnlocked);

    public static Road.Components.OnlyAllowPlantingComponent GetOnlyAllowPlanting(this Entity e) => e.GetComponent<Road.Components.OnlyAllowPlantingComponent>(NeverwayComponentTypes.OnlyAllowPlanting);

    public static Road.Components.OnReactionComponent GetOnReaction(this Entity e) => e.GetComponent<Road.Components.OnReactionComponent>(NeverwayComponentTypes.OnReaction);

    public static Road.Components.OpenOnStartComponent GetOpenOnStart(this Entity e) => e.GetComponent<Road.Components.OpenOnStartComponent>(NeverwayComponentTypes.OpenOnStart);

    /// <summary>
    /// The Override… getters from here to OverrideStatusOnDamage all return types directly in
    /// Road.Components. Each uses its own index, so one override can be read without touching the
    /// others.
    /// </summary>
    public static Road.Components.OverrideDistanceThresholdToShowUiComponent GetOverrideDistanceThresholdToShowUi(this Entity e) => e.GetComponent<Road.Components.OverrideDistanceThresholdToShowUiComponent>(NeverwayComponentTypes.OverrideDistanceThresholdToShowUi);

    public static Road.Components.OverrideDropShadowComponent GetOverrideDropShadow(this Entity e) => e.GetComponent<Road.Components.OverrideDropShadowComponent>(NeverwayComponentTypes.OverrideDropShadow);

    public static Road.Components.OverrideInteractionComponent GetOverrideInteraction(this Entity e) => e.GetComponent<Road.Components.OverrideInteractionComponent>(NeverwayComponentTypes.OverrideInteraction);

    public static Road.Components.OverrideItemForSellShopSpriteComponent GetOverrideItemForSellShopSprite(this Entity e) => e.GetComponent<Road.Components.OverrideItemForSellShopSpriteComponent>(NeverwayComponentTypes.OverrideItemForSellShopSprite);

    public static Road.Components.OverrideOnSpeakAnimationComponent GetOverrideOnSpeakAnimation(this Entity e) => e.GetComponent<Road.Components.OverrideOnSpeakAnimationComponent>(NeverwayComponentTypes.OverrideOnSpeakAnimation);

    public static Road.Components.OverrideSpeakerComponent GetOverrideSpeaker(this Entity e) => e.GetComponent<Road.Components.OverrideSpeakerComponent>(NeverwayComponentTypes.OverrideSpeaker);

    public static Road.Components.OverrideSpeakerDefaultPortraitComponent GetOverrideSpeakerDefaultPortrait(this Entity e) => e.GetComponent<Road.Components.OverrideSpeakerDefaultPortraitComponent>(NeverwayComponentTypes.OverrideSpeakerDefaultPortrait);

    public static Road.Components.OverrideStatusOnDamageComponent GetOverrideStatusOnDamage(this Entity e) => e.GetComponent<Road.Components.OverrideStatusOnDamageComponent>(NeverwayComponentTypes.OverrideStatusOnDamage);

    public static Road.Components.OwnerComponent GetOwner(this Entity e) => e.GetComponent<Road.Components.OwnerComponent>(NeverwayComponentTypes.Owner);

    public static Road.Components.PaintingHouseComponent GetPaintingHouse(this Entity e) => e.GetComponent<Road.Components.PaintingHouseComponent>(NeverwayComponentTypes.PaintingHouse);

    public static Road.Components.PaletteMaskComponent GetPaletteMask(this Entity e) => e.GetComponent<Road.Components.PaletteMaskComponent>(NeverwayComponentTypes.PaletteMask);

    public static Road.Components.PartialWorkComponent GetPartialWork(this Entity e) => e.GetComponent<Road.Components.PartialWorkComponent>(NeverwayComponentTypes.PartialWork);

    public static Road.Components.PartyDecorationComponent GetPartyDecoration(this Entity e) => e.GetComponent<Road.Components.PartyDecorationComponent>(NeverwayComponentTypes.PartyDecoration);

    public static Road.Components.PauseDayTimeComponent GetPauseDayTime(this Entity e) => e.GetComponent<Road.Components.PauseDayTimeComponent>(NeverwayComponentTypes.PauseDayTime);

    public static Road.Components.PauseEnemyOnCutsceneComponent GetPauseEnemyOnCutscene(this Entity e) => e.GetComponent<Road.Components.PauseEnemyOnCutsceneComponent>(NeverwayComponentTypes.PauseEnemyOnCutscene);

    public static Road.Components.PauseMenuInfoComponent GetPauseMenuInfo(this Entity e) => e.GetComponent<Road.Components.PauseMenuInfoComponent>(NeverwayComponentTypes.PauseMenuInfo);

    public static Road.Components.PendingCartComponent GetPendingCart(this Entity e) => e.GetComponent<Road.Components.PendingCartComponent>(NeverwayComponentTypes.PendingCart);

    public static Road.Components.PendingItemEffectComponent GetPendingItemEffect(this Entity e) => e.GetComponent<Road.Components.PendingItemEffectComponent>(NeverwayComponentTypes.PendingItemEffect);

    public static Road.Components.PersistentDamageAreaComponent GetPersistentDamageArea(this Entity e) => e.GetComponent<Road.Components.PersistentDamageAreaComponent>(NeverwayComponentTypes.PersistentDamageArea);

    public static Road.Components.PersistPositionOnLoadComponent GetPersistPositionOnLoad(this Entity e) => e.GetComponent<Road.Components.PersistPositionOnLoadComponent>(NeverwayComponentTypes.PersistPositionOnLoad);

    public static Road.Components.PetIdComponent GetPetId(this Entity e) => e.GetComponent<Road.Components.PetIdComponent>(NeverwayComponentTypes.PetId);

    /// <summary>
    /// The four Pinball getters, PinballActor, PinballFlipper, PinballPlayer and PinballRotation,
    /// are the only ones that use Road.Components.Pinball.
    /// </summary>
    public static Road.Components.Pinball.PinballActorComponent GetPinballActor(this Entity e) => e.GetComponent<Road.Components.Pinball.PinballActorComponent>(NeverwayComponentTypes.PinballActor);

    public static Road.Components.Pinball.PinballFlipperComponent GetPinballFlipper(this Entity e) => e.GetComponent<Road.Components.Pinball.PinballFlipperComponent>(NeverwayComponentTypes.PinballFlipper);

    public static Road.Components.Pinball.PinballPlayerComponent GetPinballPlayer(this Entity e) => e.GetComponent<Road.Components.Pinball.PinballPlayerComponent>(NeverwayComponentTypes.PinballPlayer);

    public static Road.Components.Pinball.PinballRotationComponent GetPinballRotation(this Entity e) => e.GetComponent<Road.Components.Pinball.PinballRotationComponent>(NeverwayComponentTypes.PinballRotation);

    /// <summary>
    /// PlantTileCandidateComponent comes from Road.Components.Harvest. This getter is the last one
    /// in the file, and the sorted order ends with it.
    /// </summary>
    public static Road.Components.Harvest.PlantTileCandidateComponent GetPlantTileCandidate(this Entity e) => e.GetComponent<Road.Components.Harvest.PlantTileCandidateComponent>(NeverwayComponentTypes.PlantTileCandidate);
}
