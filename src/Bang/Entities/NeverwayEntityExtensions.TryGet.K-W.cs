/*
 * Gives each component type from Key through WorldCustomPalette a TryGet extension on Entity that
 * returns the component when the entity has it and null when it does not. Every helper makes one
 * Has call and, only if that returns true, one Get call, so an absent component costs one lookup
 * and Get is never reached for it. The helpers share no state and never call one another, so
 * related components such as Wet and WetModifier are always looked up on their own. The first
 * block writes each helper as a one-line conditional and the later ones as an if with an early
 * return; both run the same steps in the same order. Return types in namespaces that are not
 * imported are written with their full namespace.
 */
using Road.Components;
using Road.Components.Ai;
using Road.Components.Characters;
using Road.Components.Damage;
using Road.Components.Dialogues;
using Road.Components.Effects;
using Road.Components.Enemies;
using Road.Components.Graphics;
using Road.Components.Harvest;
using Road.Components.Ui;
using Road.Interactions;

namespace Bang.Entities;

public static partial class NeverwayEntityExtensions
{
    /// <summary>
    /// Same check-then-get shape, for the components from Key to RandomRotation.
    /// </summary>
    public static Road.Components.KeyComponent? TryGetKey(this Entity e) => e.HasKey() ? e.GetKey() : null;
    /// <summary>
    /// The conditional evaluates the Has call first and runs the Get branch only when it returns
    /// true. This is the same order that the block-bodied helpers further down spell out with an if
    /// and an early return, so the two styles are interchangeable.
    /// </summary>
    public static Road.Components.KillOnDeathComponent? TryGetKillOnDeath(this Entity e) => e.HasKillOnDeath() ? e.GetKillOnDeath() : null;
    /// <summary>
    /// The null branch of the conditional converts to the nullable return type. A caller therefore
    /// receives null, not a default-constructed component, when the entity lacks this one.
    /// </summary>
    public static Road.Components.LastUsedAtTimeSlotComponent? TryGetLastUsedAtTimeSlot(this Entity e) => e.HasLastUsedAtTimeSlot() ? e.GetLastUsedAtTimeSlot() : null;
    public static Road.Components.LeanComponent? TryGetLean(this Entity e) => e.HasLean() ? e.GetLean() : null;
    public static Road.Components.LineReactionComponent? TryGetLineReaction(this Entity e) => e.HasLineReaction() ? e.GetLineReaction() : null;
    /// <summary>
    /// The helper name is TryGet plus the component name without its Component suffix, and the Has
    /// and Get calls use the same stem. A helper for a newly added component keeps this naming so
    /// callers can find it by the component's name.
    /// </summary>
    public static Road.Components.ListenMessageEventsOnVerticalPositionComponent? TryGetListenMessageEventsOnVerticalPosition(this Entity e) => e.HasListenMessageEventsOnVerticalPosition() ? e.GetListenMessageEventsOnVerticalPosition() : null;
    public static Road.Components.LoadWithAnimationComponent? TryGetLoadWithAnimation(this Entity e) => e.HasLoadWithAnimation() ? e.GetLoadWithAnimation() : null;
    public static Road.Components.LocationIdComponent? TryGetLocationId(this Entity e) => e.HasLocationId() ? e.GetLocationId() : null;
    /// <summary>
    /// This return type spells out Road.Components.Effects even though that namespace is imported.
    /// The full name resolves to the same type and also stays unambiguous if another imported
    /// namespace declares a type of the same short name.
    /// </summary>
    public static Road.Components.Effects.LongGrassComponent? TryGetLongGrass(this Entity e) => e.HasLongGrass() ? e.GetLongGrass() : null;
    public static Road.Components.LookAtPlayerComponent? TryGetLookAtPlayer(this Entity e) => e.HasLookAtPlayer() ? e.GetLookAtPlayer() : null;
    /// <summary>
    /// Road.Components.Tags is not among the imported namespaces, so this return type resolves only
    /// because it is written in full.
    /// </summary>
    public static Road.Components.Tags.LunaNightmareComponent? TryGetLunaNightmare(this Entity e) => e.HasLunaNightmare() ? e.GetLunaNightmare() : null;
    /// <summary>
    /// The component name is used exactly as declared. The return type, the Has call and the Get
    /// call all carry the same spelling, so a rename must change all three together or the helper
    /// stops compiling.
    /// </summary>
    public static Road.Components.MagnecticKnifeComponent? TryGetMagnecticKnife(this Entity e) => e.HasMagnecticKnife() ? e.GetMagnecticKnife() : null;
    public static Road.Components.MapRespawnerPropertiesComponent? TryGetMapRespawnerProperties(this Entity e) => e.HasMapRespawnerProperties() ? e.GetMapRespawnerProperties() : null;
    /// <summary>
    /// MapRespawnerProperties above and this component are separate types with separate checks. An
    /// entity holding one of them gets null from the other helper.
    /// </summary>
    public static Road.Components.MaximumNumberOfRespawnsForEnemyComponent? TryGetMaximumNumberOfRespawnsForEnemy(this Entity e) => e.HasMaximumNumberOfRespawnsForEnemy() ? e.GetMaximumNumberOfRespawnsForEnemy() : null;
    public static Road.Components.MessagePromptComponent? TryGetMessagePrompt(this Entity e) => e.HasMessagePrompt() ? e.GetMessagePrompt() : null;
    public static Road.Components.MinimapComponent? TryGetMinimap(this Entity e) => e.HasMinimap() ? e.GetMinimap() : null;
    public static Road.Components.Effects.MirrorComponent? TryGetMirror(this Entity e) => e.HasMirror() ? e.GetMirror() : null;
    public static Road.Components.MonicaPropComponent? TryGetMonicaProp(this Entity e) => e.HasMonicaProp() ? e.GetMonicaProp() : null;
    public static Road.Components.MovingTrainComponent? TryGetMovingTrain(this Entity e) => e.HasMovingTrain() ? e.GetMovingTrain() : null;
    public static Road.Components.NoRainAllowedComponent? TryGetNoRainAllowed(this Entity e) => e.HasNoRainAllowed() ? e.GetNoRainAllowed() : null;
    public static Road.Components.NpcClothingComponent? TryGetNpcClothing(this Entity e) => e.HasNpcClothing() ? e.GetNpcClothing() : null;
    /// <summary>
    /// NpcDoor, NpcDoorForceClose and NpcDoorOpenTimes are three independent lookups. For an entity
    /// holding only NpcDoor, the three helpers return the component, null and null, in that order.
    /// No helper infers one component from the presence of another.
    /// </summary>
    public static Road.Components.NpcDoorComponent? TryGetNpcDoor(this Entity e) => e.HasNpcDoor() ? e.GetNpcDoor() : null;
    public static Road.Components.NpcDoorForceCloseComponent? TryGetNpcDoorForceClose(this Entity e) => e.HasNpcDoorForceClose() ? e.GetNpcDoorForceClose() : null;
    public static Road.Components.NpcDoorOpenTimesComponent? TryGetNpcDoorOpenTimes(this Entity e) => e.HasNpcDoorOpenTimes() ? e.GetNpcDoorOpenTimes() : null;
    /// <summary>
    /// NpcId, NpcPetId, PetId and PropagateNpcId are four distinct component types. A non-null
    /// result here says nothing about the other three, and each caller has to ask for the one it
    /// reads.
    /// </summary>
    public static Road.Components.NpcIdComponent? TryGetNpcId(this Entity e) => e.HasNpcId() ? e.GetNpcId() : null;
    public static Road.Components.NpcJobTrackerComponent? TryGetNpcJobTracker(this Entity e) => e.HasNpcJobTracker() ? e.GetNpcJobTracker() : null;
    public static Road.Components.NpcMoveTrackerComponent? TryGetNpcMoveTracker(this Entity e) => e.HasNpcMoveTracker() ? e.GetNpcMoveTracker() : null;
    public static Road.Components.NpcOptionsComponent? TryGetNpcOptions(this Entity e) => e.HasNpcOptions() ? e.GetNpcOptions() : null;
    public static Road.Components.NpcPetIdComponent? TryGetNpcPetId(this Entity e) => e.HasNpcPetId() ? e.GetNpcPetId() : null;
    public static Road.Components.NpcQuestTrackerComponent? TryGetNpcQuestTracker(this Entity e) => e.HasNpcQuestTracker() ? e.GetNpcQuestTracker() : null;
    public static Road.Components.NpcReactWhenMessedTagComponent? TryGetNpcReactWhenMessedTag(this Entity e) => e.HasNpcReactWhenMessedTag() ? e.GetNpcReactWhenMessedTag() : null;
    public static Road.Components.NpcUnstoppableComponent? TryGetNpcUnstoppable(this Entity e) => e.HasNpcUnstoppable() ? e.GetNpcUnstoppable() : null;
    public static Road.Components.OnInteractionUnlockedComponent? TryGetOnInteractionUnlocked(this Entity e) => e.HasOnInteractionUnlocked() ? e.GetOnInteractionUnlocked() : null;
    public static Road.Components.OnlyAllowPlantingComponent? TryGetOnlyAllowPlanting(this Entity e) => e.HasOnlyAllowPlanting() ? e.GetOnlyAllowPlanting() : null;
    public static Road.Components.OnReactionComponent? TryGetOnReaction(this Entity e) => e.HasOnReaction() ? e.GetOnReaction() : null;
    public static Road.Components.OpenOnStartComponent? TryGetOpenOnStart(this Entity e) => e.HasOpenOnStart() ? e.GetOpenOnStart() : null;
    /// <summary>
    /// Each Override helper reports only whether its own component is present. A null result says
    /// nothing about whether the entity carries the value or component that the override would
    /// stand in for.
    /// </summary>
    public static Road.Components.OverrideDistanceThresholdToShowUiComponent? TryGetOverrideDistanceThresholdToShowUi(this Entity e) => e.HasOverrideDistanceThresholdToShowUi() ? e.GetOverrideDistanceThresholdToShowUi() : null;
    public static Road.Components.OverrideDropShadowComponent? TryGetOverrideDropShadow(this Entity e) => e.HasOverrideDropShadow() ? e.GetOverrideDropShadow() : null;
    public static Road.Components.OverrideInteractionComponent? TryGetOverrideInteraction(this Entity e) => e.HasOverrideInteraction() ? e.GetOverrideInteraction() : null;
    public static Road.Components.OverrideItemForSellShopSpriteComponent? TryGetOverrideItemForSellShopSprite(this Entity e) => e.HasOverrideItemForSellShopSprite() ? e.GetOverrideItemForSellShopSprite() : null;
    public static Road.Components.OverrideOnSpeakAnimationComponent? TryGetOverrideOnSpeakAnimation(this Entity e) => e.HasOverrideOnSpeakAnimation() ? e.GetOverrideOnSpeakAnimation() : null;
    public static Road.Components.OverrideSpeakerComponent? TryGetOverrideSpeaker(this Entity e) => e.HasOverrideSpeaker() ? e.GetOverrideSpeaker() : null;
    public static Road.Components.OverrideSpeakerDefaultPortraitComponent? TryGetOverrideSpeakerDefaultPortrait(this Entity e) => e.HasOverrideSpeakerDefaultPortrait() ? e.GetOverrideSpeakerDefaultPortrait() : null;
    public static Road.Components.OverrideStatusOnDamageComponent? TryGetOverrideStatusOnDamage(this Entity e) => e.HasOverrideStatusOnDamage() ? e.GetOverrideStatusOnDamage() : null;
    public static Road.Components.OwnerComponent? TryGetOwner(this Entity e) => e.HasOwner() ? e.GetOwner() : null;
    public static Road.Components.PaintingHouseComponent? TryGetPaintingHouse(this Entity e) => e.HasPaintingHouse() ? e.GetPaintingHouse() : null;
    public static Road.Components.PaletteMaskComponent? TryGetPaletteMask(this Entity e) => e.HasPaletteMask() ? e.GetPaletteMask() : null;
    public static Road.Components.PartialWorkComponent? TryGetPartialWork(this Entity e) => e.HasPartialWork() ? e.GetPartialWork() : null;
    public static Road.Components.PartyDecorationComponent? TryGetPartyDecoration(this Entity e) => e.HasPartyDecoration() ? e.GetPartyDecoration() : null;
    /// <summary>
    /// PauseDayTime and the StopDayTime helper further down read different component types through
    /// their own Has and Get calls. An entity holding one still gets null from the other.
    /// </summary>
    public static Road.Components.PauseDayTimeComponent? TryGetPauseDayTime(this Entity e) => e.HasPauseDayTime() ? e.GetPauseDayTime() : null;
    public static Road.Components.PauseEnemyOnCutsceneComponent? TryGetPauseEnemyOnCutscene(this Entity e) => e.HasPauseEnemyOnCutscene() ? e.GetPauseEnemyOnCutscene() : null;
    public static Road.Components.PauseMenuInfoComponent? TryGetPauseMenuInfo(this Entity e) => e.HasPauseMenuInfo() ? e.GetPauseMenuInfo() : null;
    public static Road.Components.PendingCartComponent? TryGetPendingCart(this Entity e) => e.HasPendingCart() ? e.GetPendingCart() : null;
    public static Road.Components.PendingItemEffectComponent? TryGetPendingItemEffect(this Entity e) => e.HasPendingItemEffect() ? e.GetPendingItemEffect() : null;
    public static Road.Components.PersistentDamageAreaComponent? TryGetPersistentDamageArea(this Entity e) => e.HasPersistentDamageArea() ? e.GetPersistentDamageArea() : null;
    public static Road.Components.PersistPositionOnLoadComponent? TryGetPersistPositionOnLoad(this Entity e) => e.HasPersistPositionOnLoad() ? e.GetPersistPositionOnLoad() : null;
    public static Road.Components.PetIdComponent? TryGetPetId(this Entity e) => e.HasPetId() ? e.GetPetId() : null;
    /// <summary>
    /// The four Pinball helpers write Road.Components.Pinball in full because that namespace is not
    /// imported. Each still checks and reads only its own component.
    /// </summary>
    public static Road.Components.Pinball.PinballActorComponent? TryGetPinballActor(this Entity e) => e.HasPinballActor() ? e.GetPinballActor() : null;
    public static Road.Components.Pinball.PinballFlipperComponent? TryGetPinballFlipper(this Entity e) => e.HasPinballFlipper() ? e.GetPinballFlipper() : null;
    public static Road.Components.Pinball.PinballPlayerComponent? TryGetPinballPlayer(this Entity e) => e.HasPinballPlayer() ? e.GetPinballPlayer() : null;
    public static Road.Components.Pinball.PinballRotationComponent? TryGetPinballRotation(this Entity e) => e.HasPinballRotation() ? e.GetPinballRotation() : null;
    /// <summary>
    /// Road.Components.Harvest is imported, so the full name on this return type is not required.
    /// It still names the same type the short name would.
    /// </summary>
    public static Road.Components.Harvest.PlantTileCandidateComponent? TryGetPlantTileCandidate(this Entity e) => e.HasPlantTileCandidate() ? e.GetPlantTileCandidate() : null;
    public static Road.Components.PlayAmbienceOnRedAlertVisibleComponent? TryGetPlayAmbienceOnRedAlertVisible(this Entity e) => e.HasPlayAmbienceOnRedAlertVisible() ? e.GetPlayAmbienceOnRedAlertVisible() : null;
    public static Road.Components.Damage.PlayAnimationOnDamageComponent? TryGetPlayAnimationOnDamage(this Entity e) => e.HasPlayAnimationOnDamage() ? e.GetPlayAnimationOnDamage() : null;
    public static Road.Components.Damage.PlayAnimationOnParentOnDeathComponent? TryGetPlayAnimationOnParentOnDeath(this Entity e) => e.HasPlayAnimationOnParentOnDeath() ? e.GetPlayAnimationOnParentOnDeath() : null;
    /// <summary>
    /// PlayerClone is its own component type. TryGetPlayer below checks HasPlayer, not this one, so
    /// an entity holding only PlayerClone gets this component here and null from TryGetPlayer.
    /// </summary>
    public static Road.Components.PlayerCloneComponent? TryGetPlayerClone(this Entity e) => e.HasPlayerClone() ? e.GetPlayerClone() : null;
    public static Road.Components.PlayerComponent? TryGetPlayer(this Entity e) => e.HasPlayer() ? e.GetPlayer() : null;
    /// <summary>
    /// This helper is internal while its neighbours are public, so only code in the same assembly
    /// can call it. Making it public would also require its component type to be at least public,
    /// or the declaration would not compile.
    /// </summary>
    internal static Road.Components.PlayerInsideComponent? TryGetPlayerInside(this Entity e) => e.HasPlayerInside() ? e.GetPlayerInside() : null;
    public static Road.Components.PlayerModifierAreaComponent? TryGetPlayerModifierArea(this Entity e) => e.HasPlayerModifierArea() ? e.GetPlayerModifierArea() : null;
    /// <summary>
    /// This type sits in Road.Components.Agents, which is not imported, so the namespace is written
    /// in full.
    /// </summary>
    public static Road.Components.Agents.PlayerSlowdownAreaComponent? TryGetPlayerSlowdownArea(this Entity e) => e.HasPlayerSlowdownArea() ? e.GetPlayerSlowdownArea() : null;
    public static Road.Components.PlayEventOnEmptyDialogueComponent? TryGetPlayEventOnEmptyDialogue(this Entity e) => e.HasPlayEventOnEmptyDialogue() ? e.GetPlayEventOnEmptyDialogue() : null;
    public static Road.Components.PlayEventOnStartDialogueComponent? TryGetPlayEventOnStartDialogue(this Entity e) => e.HasPlayEventOnStartDialogue() ? e.GetPlayEventOnStartDialogue() : null;
    /// <summary>
    /// PocketQuickSkill and PocketSkill on the next line are separate lookups. For an entity
    /// holding only PocketSkill, this helper returns null and the next one returns the component.
    /// </summary>
    public static Road.Components.PocketQuickSkillComponent? TryGetPocketQuickSkill(this Entity e) => e.HasPocketQuickSkill() ? e.GetPocketQuickSkill() : null;
    public static Road.Components.PocketSkillComponent? TryGetPocketSkill(this Entity e) => e.HasPocketSkill() ? e.GetPocketSkill() : null;
    public static Road.Components.PoisonAreaComponent? TryGetPoisonArea(this Entity e) => e.HasPoisonArea() ? e.GetPoisonArea() : null;
    public static Road.Components.Effects.PopOutParticlesComponent? TryGetPopOutParticles(this Entity e) => e.HasPopOutParticles() ? e.GetPopOutParticles() : null;
    /// <summary>
    /// Road.Interactions is imported, but this type lives in Road.Components.Interactions, which is
    /// not. The full name is what makes it resolve.
    /// </summary>
    public static Road.Components.Interactions.PotentialInteractionComponent? TryGetPotentialInteraction(this Entity e) => e.HasPotentialInteraction() ? e.GetPotentialInteraction() : null;
    public static Road.Components.PrePartyDecorationComponent? TryGetPrePartyDecoration(this Entity e) => e.HasPrePartyDecoration() ? e.GetPrePartyDecoration() : null;
    /// <summary>
    /// Road.Components.Util is not imported, so this return type is fully qualified. The Has and
    /// Get pair still use the short stem PreviousNpcPosition.
    /// </summary>
    public static Road.Components.Util.PreviousNpcPositionComponent? TryGetPreviousNpcPosition(this Entity e) => e.HasPreviousNpcPosition() ? e.GetPreviousNpcPosition() : null;
    public static Road.Components.ProcessingItemComponent? TryGetProcessingItem(this Entity e) => e.HasProcessingItem() ? e.GetProcessingItem() : null;
    public static Road.Components.ProcessingItemSoundsComponent? TryGetProcessingItemSounds(this Entity e) => e.HasProcessingItemSounds() ? e.GetProcessingItemSounds() : null;
    public static Road.Components.ProjectileComponent? TryGetProjectile(this Entity e) => e.HasProjectile() ? e.GetProjectile() : null;
    /// <summary>
    /// PropagateNpcId is checked apart from NpcId. An entity may hold either one, both or neither,
    /// and each helper answers only for its own.
    /// </summary>
    public static Road.Components.PropagateNpcIdComponent? TryGetPropagateNpcId(this Entity e) => e.HasPropagateNpcId() ? e.GetPropagateNpcId() : null;
    public static Road.Components.PurchasableComponent? TryGetPurchasable(this Entity e) => e.HasPurchasable() ? e.GetPurchasable() : null;
    public static Road.Components.QueuePauseMenuOnResumeComponent? TryGetQueuePauseMenuOnResume(this Entity e) => e.HasQueuePauseMenuOnResume() ? e.GetQueuePauseMenuOnResume() : null;
    /// <summary>
    /// This is the last of the one-line helpers. From ReactedAt onward the same check is written as
    /// a block, and return types are named by their short names through the imports.
    /// </summary>
    public static Road.Components.RandomRotationComponent? TryGetRandomRotation(this Entity e) => e.HasRandomRotation() ? e.GetRandomRotation() : null;

    /// <summary>
    /// Each TryGet helper here follows one rule: Has is checked before Get, so Get is only reached
    /// when the entity holds that component. Null always means "absent", never a stored value.
    /// Callers can tell a missing component apart from a present one whose fields hold defaults,
    /// which a plain default return could not. The class is declared in Entity's own namespace, so
    /// these extensions show up wherever Entity is used, without an extra using.
    /// </summary>
    public static ReactedAtComponent? TryGetReactedAt(this Entity e) {
        // Keep this check before the Get call. Reordering or dropping it would make Get run on
        // entities without the component.
        if (!e.HasReactedAt()) {
            // The literal null becomes the empty value of the nullable return type. Returning here
            // keeps the single Get call below on the one path where the component exists.
            return null;
        }
        // Reached only after HasReactedAt returned true, so the value returned is the stored
        // component.
        return e.GetReactedAt();
    }
    /// <summary>
    /// Same check-then-get shape as above. The entity itself must be non-null, since the Has call
    /// is made on it directly.
    /// </summary>
    public static ReactWithDialogueComponent? TryGetReactWithDialogue(this Entity e) {
        if (!e.HasReactWithDialogue()) {
            return null;
        }
        return e.GetReactWithDialogue();
    }
    /// <summary>
    /// ReactedAt, ReactWithDialogue and ReactWithEvent each have their own check. An entity holding
    /// only ReactWithEvent yields null from the first two helpers and the component from this one.
    /// </summary>
    public static ReactWithEventComponent? TryGetReactWithEvent(this Entity e) {
        if (!e.HasReactWithEvent()) {
            return null;
        }
        return e.GetReactWithEvent();
    }
    /// <summary>
    /// An entity with no such component yields null here. A null result tells the caller nothing
    /// about the entity beyond that absence.
    /// </summary>
    public static RemoveInteractionOnSituationEmptyComponent? TryGetRemoveInteractionOnSituationEmpty(this Entity e) {
        if (!e.HasRemoveInteractionOnSituationEmpty()) {
            return null;
        }
        return e.GetRemoveInteractionOnSituationEmpty();
    }
    /// <summary>
    /// Like every helper here, this makes at most two calls on the entity: one Has, then one Get
    /// only when Has returned true. An entity without the component costs a single call.
    /// </summary>
    public static RenderCollidersAtTilesComponent? TryGetRenderCollidersAtTiles(this Entity e) {
        if (!e.HasRenderCollidersAtTiles()) {
            return null;
        }
        return e.GetRenderCollidersAtTiles();
    }
    public static RenderUiComponent? TryGetRenderUi(this Entity e) {
        if (!e.HasRenderUi()) {
            return null;
        }
        return e.GetRenderUi();
    }
    /// <summary>
    /// ResistDamage and the StunResistance helper further down are separate component types.
    /// Neither helper falls back to the other when its own component is missing.
    /// </summary>
    public static ResistDamageComponent? TryGetResistDamage(this Entity e) {
        if (!e.HasResistDamage()) {
            return null;
        }
        return e.GetResistDamage();
    }
    /// <summary>
    /// The Has and Get pair must name the same component. A helper whose check and read disagree
    /// would return null for present components or read absent ones.
    /// </summary>
    public static ResourcesComponent? TryGetResources(this Entity e) {
        if (!e.HasResources()) {
            return null;
        }
        return e.GetResources();
    }
    public static RobotSpiderComponent? TryGetRobotSpider(this Entity e) {
        if (!e.HasRobotSpider()) {
            return null;
        }
        return e.GetRobotSpider();
    }
    public static RomanceChoiceComponent? TryGetRomanceChoice(this Entity e) {
        if (!e.HasRomanceChoice()) {
            return null;
        }
        return e.GetRomanceChoice();
    }
    public static RotatableComponent? TryGetRotatable(this Entity e) {
        if (!e.HasRotatable()) {
            return null;
        }
        return e.GetRotatable();
    }
    /// <summary>
    /// RoutineManager and RoutinePlayingId on the next helper are looked up independently. A
    /// non-null manager does not imply that the entity also holds a RoutinePlayingId.
    /// </summary>
    public static RoutineManagerComponent? TryGetRoutineManager(this Entity e) {
        if (!e.HasRoutineManager()) {
            return null;
        }
        return e.GetRoutineManager();
    }
    public static RoutinePlayingIdComponent? TryGetRoutinePlayingId(this Entity e) {
        if (!e.HasRoutinePlayingId()) {
            return null;
        }
        return e.GetRoutinePlayingId();
    }
    /// <summary>
    /// The check names RuntimeDisableInteraction only. Other interaction-related components such as
    /// OverrideInteraction or WalkToInteract have their own helpers and are not consulted here.
    /// </summary>
    public static RuntimeDisableInteractionComponent? TryGetRuntimeDisableInteraction(this Entity e) {
        if (!e.HasRuntimeDisableInteraction()) {
            return null;
        }
        return e.GetRuntimeDisableInteraction();
    }
    /// <summary>
    /// The check and the read are two separate calls. If another step removes the component between
    /// them, the result depends on Get, not on this helper.
    /// </summary>
    public static ScenarioKindComponent? TryGetScenarioKind(this Entity e) {
        if (!e.HasScenarioKind()) {
            return null;
        }
        return e.GetScenarioKind();
    }
    /// <summary>
    /// ScrollingOnly, ScrollingSprite, ScrollingSpriteDistance and ScrollSpeed each get their own
    /// lookup. Code needing several of them calls several helpers and must handle null from each
    /// one separately.
    /// </summary>
    public static ScrollingOnlyComponent? TryGetScrollingOnly(this Entity e) {
        if (!e.HasScrollingOnly()) {
            return null;
        }
        return e.GetScrollingOnly();
    }
    public static ScrollingSpriteComponent? TryGetScrollingSprite(this Entity e) {
        if (!e.HasScrollingSprite()) {
            return null;
        }
        return e.GetScrollingSprite();
    }
    /// <summary>
    /// The return type keeps the name ScrollingSpriteDistance as declared, without the Component
    /// suffix the other helpers use. Its check and read still pair by that same name.
    /// </summary>
    public static ScrollingSpriteDistance? TryGetScrollingSpriteDistance(this Entity e) {
        if (!e.HasScrollingSpriteDistance()) {
            return null;
        }
        return e.GetScrollingSpriteDistance();
    }
    /// <summary>
    /// A caller wanting a fallback can write e.TryGetScrollSpeed() ?? fallback. The fallback then
    /// applies only when the component is absent, never when a present component holds zero or
    /// default fields.
    /// </summary>
    public static ScrollSpeedComponent? TryGetScrollSpeed(this Entity e) {
        if (!e.HasScrollSpeed()) {
            return null;
        }
        return e.GetScrollSpeed();
    }
    /// <summary>
    /// Null means the entity has no such component. It does not mean an empty or default value.
    /// </summary>
    public static SeasonsComponent? TryGetSeasons(this Entity e) {
        if (!e.HasSeasons()) {
            return null;
        }
        return e.GetSeasons();
    }
    public static ServerOffComponent? TryGetServerOff(this Entity e) {
        if (!e.HasServerOff()) {
            return null;
        }
        return e.GetServerOff();
    }
    /// <summary>
    /// A caller can bind the result in one step, as in e.TryGetShield() is { } shield. The pattern
    /// matches only when the helper returned a component, so the null case falls through without a
    /// separate Has call.
    /// </summary>
    public static ShieldComponent? TryGetShield(this Entity e) {
        if (!e.HasShield()) {
            return null;
        }
        return e.GetShield();
    }
    /// <summary>
    /// ShovelEquipped and ShovelHolder on the next helper are distinct components. For an entity
    /// holding only ShovelHolder, this returns null and the next helper returns the component.
    /// </summary>
    public static ShovelEquippedComponent? TryGetShovelEquipped(this Entity e) {
        if (!e.HasShovelEquipped()) {
            return null;
        }
        return e.GetShovelEquipped();
    }
    public static ShovelHolderComponent? TryGetShovelHolder(this Entity e) {
        if (!e.HasShovelHolder()) {
            return null;
        }
        return e.GetShovelHolder();
    }
    public static ShowEndOfDaySummaryComponent? TryGetShowEndOfDaySummary(this Entity e) {
        if (!e.HasShowEndOfDaySummary()) {
            return null;
        }
        return e.GetShowEndOfDaySummary();
    }
    public static ShowTodoComponent? TryGetShowTodo(this Entity e) {
        if (!e.HasShowTodo()) {
            return null;
        }
        return e.GetShowTodo();
    }
    public static SilhouetteComponent? TryGetSilhouette(this Entity e) {
        if (!e.HasSilhouette()) {
            return null;
        }
        return e.GetSilhouette();
    }
    public static SitDownComponent? TryGetSitDown(this Entity e) {
        if (!e.HasSitDown()) {
            return null;
        }
        return e.GetSitDown();
    }
    /// <summary>
    /// Returns the entity's stored component when present. The helper adds no defaults or copies of
    /// its own.
    /// </summary>
    public static SkillComponent? TryGetSkill(this Entity e) {
        if (!e.HasSkill()) {
            return null;
        }
        return e.GetSkill();
    }
    /// <summary>
    /// Skill, SkillEquipped, PocketSkill and SwordSkill are all separate types. A caller checking
    /// several of them pays one Has call per helper, since no helper shares a lookup with another.
    /// </summary>
    public static SkillEquippedComponent? TryGetSkillEquipped(this Entity e) {
        if (!e.HasSkillEquipped()) {
            return null;
        }
        return e.GetSkillEquipped();
    }
    /// <summary>
    /// The Skip helpers from here through SkipSleeping each test only the component they name. An
    /// entity can carry any subset of them, and each missing one gives null on its own.
    /// </summary>
    public static SkipAllTalkComponent? TryGetSkipAllTalk(this Entity e) {
        if (!e.HasSkipAllTalk()) {
            return null;
        }
        return e.GetSkipAllTalk();
    }
    public static SkipDrawingCinematicBorderComponent? TryGetSkipDrawingCinematicBorder(this Entity e) {
        if (!e.HasSkipDrawingCinematicBorder()) {
            return null;
        }
        return e.GetSkipDrawingCinematicBorder();
    }
    public static SkipOverridingDialogueComponent? TryGetSkipOverridingDialogue(this Entity e) {
        if (!e.HasSkipOverridingDialogue()) {
            return null;
        }
        return e.GetSkipOverridingDialogue();
    }
    public static SkipSleepingComponent? TryGetSkipSleeping(this Entity e) {
        if (!e.HasSkipSleeping()) {
            return null;
        }
        return e.GetSkipSleeping();
    }
    public static SlowTransitionComponent? TryGetSlowTransition(this Entity e) {
        if (!e.HasSlowTransition()) {
            return null;
        }
        return e.GetSlowTransition();
    }
    /// <summary>
    /// SpawnBurst, Spawner and SpawnerOnDayTime are three independent lookups. For an entity
    /// holding Spawner and SpawnerOnDayTime but not SpawnBurst, the three helpers give null, the
    /// component and the component.
    /// </summary>
    public static SpawnBurstComponent? TryGetSpawnBurst(this Entity e) {
        if (!e.HasSpawnBurst()) {
            return null;
        }
        return e.GetSpawnBurst();
    }
    /// <summary>
    /// The Has check guards the read, so callers test the result for null instead of calling Has
    /// themselves.
    /// </summary>
    public static SpawnerComponent? TryGetSpawner(this Entity e) {
        if (!e.HasSpawner()) {
            return null;
        }
        return e.GetSpawner();
    }
    public static SpawnerOnDayTimeComponent? TryGetSpawnerOnDayTime(this Entity e) {
        if (!e.HasSpawnerOnDayTime()) {
            return null;
        }
        return e.GetSpawnerOnDayTime();
    }
    /// <summary>
    /// SpeechBubbleKind and SpeechBubbleTracker are separate components with separate checks. One
    /// being present never makes the other's helper return non-null.
    /// </summary>
    public static SpeechBubbleKindComponent? TryGetSpeechBubbleKind(this Entity e) {
        if (!e.HasSpeechBubbleKind()) {
            return null;
        }
        return e.GetSpeechBubbleKind();
    }
    public static SpeechBubbleTrackerComponent? TryGetSpeechBubbleTracker(this Entity e) {
        if (!e.HasSpeechBubbleTracker()) {
            return null;
        }
        return e.GetSpeechBubbleTracker();
    }
    public static SpookyComponent? TryGetSpooky(this Entity e) {
        if (!e.HasSpooky()) {
            return null;
        }
        return e.GetSpooky();
    }
    public static SpriteDropShadowComponent? TryGetSpriteDropShadow(this Entity e) {
        if (!e.HasSpriteDropShadow()) {
            return null;
        }
        return e.GetSpriteDropShadow();
    }
    public static StaminaOnCooldownComponent? TryGetStaminaOnCooldown(this Entity e) {
        if (!e.HasStaminaOnCooldown()) {
            return null;
        }
        return e.GetStaminaOnCooldown();
    }
    public static StopDayTimeComponent? TryGetStopDayTime(this Entity e) {
        if (!e.HasStopDayTime()) {
            return null;
        }
        return e.GetStopDayTime();
    }
    /// <summary>
    /// StopPauseOrInteractions, StopSelectedSkills and StopSkills each check only their own type. A
    /// caller needing to know whether any of them is present calls each helper and combines the
    /// results itself.
    /// </summary>
    public static StopPauseOrInteractionsComponent? TryGetStopPauseOrInteractions(this Entity e) {
        if (!e.HasStopPauseOrInteractions()) {
            return null;
        }
        return e.GetStopPauseOrInteractions();
    }
    public static StopSelectedSkillsComponent? TryGetStopSelectedSkills(this Entity e) {
        if (!e.HasStopSelectedSkills()) {
            return null;
        }
        return e.GetStopSelectedSkills();
    }
    public static StopSkillsComponent? TryGetStopSkills(this Entity e) {
        if (!e.HasStopSkills()) {
            return null;
        }
        return e.GetStopSkills();
    }
    /// <summary>
    /// Null means the entity has no component of this kind at this moment. A later call may differ
    /// once the component is added or removed.
    /// </summary>
    public static StunComponent? TryGetStun(this Entity e) {
        if (!e.HasStun()) {
            return null;
        }
        return e.GetStun();
    }
    /// <summary>
    /// Stun and StunResistance are looked up apart. For an entity holding StunResistance but no
    /// Stun, TryGetStun returns null and this helper returns the stored component.
    /// </summary>
    public static StunResistanceComponent? TryGetStunResistance(this Entity e) {
        if (!e.HasStunResistance()) {
            return null;
        }
        return e.GetStunResistance();
    }
    /// <summary>
    /// Sword, SwordDialogueTrigger and SwordSkill are three distinct components. Each helper
    /// reports only its own, so a non-null Sword says nothing about the other two.
    /// </summary>
    public static SwordComponent? TryGetSword(this Entity e) {
        if (!e.HasSword()) {
            return null;
        }
        return e.GetSword();
    }
    public static SwordDialogueTriggerComponent? TryGetSwordDialogueTrigger(this Entity e) {
        if (!e.HasSwordDialogueTrigger()) {
            return null;
        }
        return e.GetSwordDialogueTrigger();
    }
    public static SwordSkillComponent? TryGetSwordSkill(this Entity e) {
        if (!e.HasSwordSkill()) {
            return null;
        }
        return e.GetSwordSkill();
    }
    public static TakingDamageComponent? TryGetTakingDamage(this Entity e) {
        if (!e.HasTakingDamage()) {
            return null;
        }
        return e.GetTakingDamage();
    }
    /// <summary>
    /// Teleport and TeleporterId are separate lookups. An entity holding only TeleporterId yields
    /// null here and the component from the next helper.
    /// </summary>
    public static TeleportComponent? TryGetTeleport(this Entity e) {
        if (!e.HasTeleport()) {
            return null;
        }
        return e.GetTeleport();
    }
    public static TeleporterIdComponent? TryGetTeleporterId(this Entity e) {
        if (!e.HasTeleporterId()) {
            return null;
        }
        return e.GetTeleporterId();
    }
    public static TemporaryInvulnerabilityComponent? TryGetTemporaryInvulnerability(this Entity e) {
        if (!e.HasTemporaryInvulnerability()) {
            return null;
        }
        return e.GetTemporaryInvulnerability();
    }
    public static ThreatComponent? TryGetThreat(this Entity e) {
        if (!e.HasThreat()) {
            return null;
        }
        return e.GetThreat();
    }
    public static TimeSlotChangeTrackerComponent? TryGetTimeSlotChangeTracker(this Entity e) {
        if (!e.HasTimeSlotChangeTracker()) {
            return null;
        }
        return e.GetTimeSlotChangeTracker();
    }
    public static ToggleDoorComponent? TryGetToggleDoor(this Entity e) {
        if (!e.HasToggleDoor()) {
            return null;
        }
        return e.GetToggleDoor();
    }
    public static TotalHarvestAccumulatedComponent? TryGetTotalHarvestAccumulated(this Entity e) {
        if (!e.HasTotalHarvestAccumulated()) {
            return null;
        }
        return e.GetTotalHarvestAccumulated();
    }
    /// <summary>
    /// TrackItemsNearby and TrackItemsNearbyEditor are different component types. This helper never
    /// returns the editor variant, and the next one never returns this one.
    /// </summary>
    public static TrackItemsNearbyComponent? TryGetTrackItemsNearby(this Entity e) {
        if (!e.HasTrackItemsNearby()) {
            return null;
        }
        return e.GetTrackItemsNearby();
    }
    public static TrackItemsNearbyEditorComponent? TryGetTrackItemsNearbyEditor(this Entity e) {
        if (!e.HasTrackItemsNearbyEditor()) {
            return null;
        }
        return e.GetTrackItemsNearbyEditor();
    }
    /// <summary>
    /// Training and TrainingCorrupted are checked separately. An entity holding both gets a
    /// component from each helper, and one holding only TrainingCorrupted gets null here.
    /// </summary>
    public static TrainingComponent? TryGetTraining(this Entity e) {
        if (!e.HasTraining()) {
            return null;
        }
        return e.GetTraining();
    }
    public static TrainingCorruptedComponent? TryGetTrainingCorrupted(this Entity e) {
        if (!e.HasTrainingCorrupted()) {
            return null;
        }
        return e.GetTrainingCorrupted();
    }
    /// <summary>
    /// Same pattern as the helpers above: an absent component gives null, a present one gives its
    /// stored value.
    /// </summary>
    public static TransitionAreaComponent? TryGetTransitionArea(this Entity e) {
        if (!e.HasTransitionArea()) {
            return null;
        }
        return e.GetTransitionArea();
    }
    /// <summary>
    /// TransitionArea, TransitionLastArea and TransitionTexture each have their own check. A caller
    /// reading several of them handles null from each helper independently.
    /// </summary>
    public static TransitionLastAreaComponent? TryGetTransitionLastArea(this Entity e) {
        if (!e.HasTransitionLastArea()) {
            return null;
        }
        return e.GetTransitionLastArea();
    }
    /// <summary>
    /// The return type is written with its full Murder.Components namespace because that namespace
    /// is not among the usings at the top. Removing the prefix would need a matching using, or a
    /// type of that name reachable through the imported namespaces.
    /// </summary>
    public static Murder.Components.TransitionTextureComponent? TryGetTransitionTexture(this Entity e) {
        if (!e.HasTransitionTexture()) {
            return null;
        }
        // Reached only when HasTransitionTexture is true, matching the fully qualified return type
        // above.
        return e.GetTransitionTexture();
    }
    public static TrashComponent? TryGetTrash(this Entity e) {
        if (!e.HasTrash()) {
            return null;
        }
        return e.GetTrash();
    }
    /// <summary>
    /// TriggerAfterDays and TriggerOnHarvestComplete on the next helper are separate components. An
    /// entity may hold either, both or neither, and each helper answers only for its own.
    /// </summary>
    public static TriggerAfterDaysComponent? TryGetTriggerAfterDays(this Entity e) {
        if (!e.HasTriggerAfterDays()) {
            return null;
        }
        return e.GetTriggerAfterDays();
    }
    public static TriggerOnHarvestCompleteComponent? TryGetTriggerOnHarvestComplete(this Entity e) {
        if (!e.HasTriggerOnHarvestComplete()) {
            return null;
        }
        return e.GetTriggerOnHarvestComplete();
    }
    public static TutorialWatcherComponent? TryGetTutorialWatcher(this Entity e) {
        if (!e.HasTutorialWatcher()) {
            return null;
        }
        return e.GetTutorialWatcher();
    }
    public static TvComponent? TryGetTv(this Entity e) {
        if (!e.HasTv()) {
            return null;
        }
        return e.GetTv();
    }
    /// <summary>
    /// Null here means the entity has no such component. It is not an offset whose fields are zero.
    /// </summary>
    public static UiOffsetComponent? TryGetUiOffset(this Entity e) {
        if (!e.HasUiOffset()) {
            return null;
        }
        return e.GetUiOffset();
    }
    /// <summary>
    /// As with every helper here, the result reflects the entity at the moment of the Has call. A
    /// component added after this call returns is not seen until the helper is called again.
    /// </summary>
    public static UnderAttackHistoryComponent? TryGetUnderAttackHistory(this Entity e) {
        if (!e.HasUnderAttackHistory()) {
            return null;
        }
        return e.GetUnderAttackHistory();
    }
    public static UnfoldBuffComponent? TryGetUnfoldBuff(this Entity e) {
        if (!e.HasUnfoldBuff()) {
            return null;
        }
        return e.GetUnfoldBuff();
    }
    public static VirusComponent? TryGetVirus(this Entity e) {
        if (!e.HasVirus()) {
            return null;
        }
        return e.GetVirus();
    }
    /// <summary>
    /// The return type is the component itself, not any single field inside it. A caller reads
    /// whatever fields it needs from the non-null result.
    /// </summary>
    public static WaitForSecondsBeforeComponent? TryGetWaitForSecondsBefore(this Entity e) {
        if (!e.HasWaitForSecondsBefore()) {
            return null;
        }
        return e.GetWaitForSecondsBefore();
    }
    public static WaitingForQuestComponent? TryGetWaitingForQuest(this Entity e) {
        if (!e.HasWaitingForQuest()) {
            return null;
        }
        return e.GetWaitingForQuest();
    }
    public static WalkToInteractComponent? TryGetWalkToInteract(this Entity e) {
        if (!e.HasWalkToInteract()) {
            return null;
        }
        return e.GetWalkToInteract();
    }
    /// <summary>
    /// WasInInteractionRange, WasInteracted and WasKicked are three independent lookups. For an
    /// entity holding only WasKicked, the three helpers return null, null and the component.
    /// </summary>
    public static WasInInteractionRangeComponent? TryGetWasInInteractionRange(this Entity e) {
        if (!e.HasWasInInteractionRange()) {
            return null;
        }
        return e.GetWasInInteractionRange();
    }
    public static WasInteractedComponent? TryGetWasInteracted(this Entity e) {
        if (!e.HasWasInteracted()) {
            return null;
        }
        return e.GetWasInteracted();
    }
    public static WasKickedComponent? TryGetWasKicked(this Entity e) {
        if (!e.HasWasKicked()) {
            return null;
        }
        return e.GetWasKicked();
    }
    public static WavyMovementComponent? TryGetWavyMovement(this Entity e) {
        if (!e.HasWavyMovement()) {
            return null;
        }
        return e.GetWavyMovement();
    }
    /// <summary>
    /// Null means no weight component is present. A present component is returned as stored, even
    /// if its fields hold zero.
    /// </summary>
    public static WeightComponent? TryGetWeight(this Entity e) {
        if (!e.HasWeight()) {
            return null;
        }
        return e.GetWeight();
    }
    /// <summary>
    /// Null means the entity has no wetness component at all. It is distinct from a component that
    /// is present but holds a zero or default amount.
    /// </summary>
    public static WetComponent? TryGetWet(this Entity e) {
        if (!e.HasWet()) {
            return null;
        }
        return e.GetWet();
    }
    /// <summary>
    /// Wet and WetModifier are looked up separately. An entity can hold either, both or neither,
    /// and each helper answers only for its own component.
    /// </summary>
    public static WetModifierComponent? TryGetWetModifier(this Entity e) {
        if (!e.HasWetModifier()) {
            return null;
        }
        return e.GetWetModifier();
    }
    /// <summary>
    /// WorkbenchId and WorkbenchNotificationTracker on the next helper are separate components. A
    /// non-null id does not imply that a tracker is present, or the other way round.
    /// </summary>
    public static WorkbenchIdComponent? TryGetWorkbenchId(this Entity e) {
        if (!e.HasWorkbenchId()) {
            return null;
        }
        return e.GetWorkbenchId();
    }
    public static WorkbenchNotificationTrackerComponent? TryGetWorkbenchNotificationTracker(this Entity e) {
        if (!e.HasWorkbenchNotificationTracker()) {
            return null;
        }
        return e.GetWorkbenchNotificationTracker();
    }
    /// <summary>
    /// Last helper in this part of the partial class. A new component helper keeps the same order
    /// of steps: check with Has, return null on absence, then Get.
    /// </summary>
    public static WorldCustomPaletteComponent? TryGetWorldCustomPalette(this Entity e) {
        if (!e.HasWorldCustomPalette()) {
            return null;
        }
        // Reached only when HasWorldCustomPalette returned true, so Get runs just for entities
        // that hold this component, as in every helper above.
        return e.GetWorldCustomPalette();
    }
}
