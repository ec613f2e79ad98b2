/*
 * Gives each Bang Entity one typed read accessor per game component, so a caller can write
 * e.GetCrop() instead of naming both a component type and its index. Every method is an
 * expression-bodied extension that forwards to Entity.GetComponent<T>. It passes the component
 * class as the generic argument and the matching slot from NeverwayComponentTypes as the index.
 * None of the methods holds state or calls another method here, so they can be called in any
 * order; all real work happens inside the entity lookup. The accessors follow alphabetical order
 * of the component type name, ignoring case.
 */
using Bang.Components;
using Murder.Components;
using Murder.Diagnostics;

using Bang.Entities;
using Road.Components;
using Road.Components.Agents;
using Road.Components.Graphics;
using Road.Components.Tutorials;
using Road.Components.Objects;
using Road.Components.Util;
using Road.Components.Effects;
using Road.Components.Characters;
using Road.Components.Interactions;
using Road.Components.Skills;
using Road.Components.Damage;
using Road.Components.Blueprints;
using Road.Components.Harvest;
using Road.Components.Ai;
using Road.Systems;
using Road;

namespace Bang.Entities;

public static partial class NeverwayEntityExtensions
{
    /// <summary>
    /// The index argument, not the method name, decides which slot is read. GetAction passes
    /// NeverwayComponentTypes.Action together with ActionComponent as T, and nothing in this line
    /// checks that the two describe the same component. A copied line that changes the type but not
    /// the index still compiles, so keep the method name, the type and the index name in step when
    /// adding or editing an accessor.
    /// </summary>
    public static ActionComponent GetAction( this Entity e ) => e.GetComponent<ActionComponent>(NeverwayComponentTypes.Action);

	/// <summary>
	/// ActiveRoutineTracker and ActiveRoutineTrackerRoutineId below are separate components with
	/// separate indexes. Reading both costs two lookups, and holding one says nothing here about
	/// holding the other.
	/// </summary>
	public static ActiveRoutineTrackerComponent GetActiveRoutineTracker( this Entity e ) => e.GetComponent<ActiveRoutineTrackerComponent>(NeverwayComponentTypes.ActiveRoutineTracker);

	public static ActiveRoutineTrackerRoutineIdComponent GetActiveRoutineTrackerRoutineId( this Entity e ) => e.GetComponent<ActiveRoutineTrackerRoutineIdComponent>(NeverwayComponentTypes.ActiveRoutineTrackerRoutineId);

	/// <summary>
	/// Each accessor adds no presence check of its own. Whether an absent component raises an error
	/// or yields a default is left entirely to Entity.GetComponent, so callers get exactly that
	/// behaviour.
	/// </summary>
	public static AdaptivePaletteAreaComponent GetAdaptivePaletteArea( this Entity e ) => e.GetComponent<AdaptivePaletteAreaComponent>(NeverwayComponentTypes.AdaptivePaletteArea);

	public static AdaptivePaletteMaskComponent GetAdaptivePaletteMask( this Entity e ) => e.GetComponent<AdaptivePaletteMaskComponent>(NeverwayComponentTypes.AdaptivePaletteMask);

	/// <summary>
	/// AdvancedComboTutorialComponent sorts before AdvanceTimeUiShowingComponent because the order
	/// ignores case. Compared letter by letter, "Advanced" and "AdvanceT" first differ at d versus
	/// t, and d comes first. An ordinal comparison would instead have put the uppercase T ahead.
	/// </summary>
	public static AdvancedComboTutorialComponent GetAdvancedComboTutorial( this Entity e ) => e.GetComponent<AdvancedComboTutorialComponent>(NeverwayComponentTypes.AdvancedComboTutorial);

	public static AdvanceTimeUiShowingComponent GetAdvanceTimeUiShowing( this Entity e ) => e.GetComponent<AdvanceTimeUiShowingComponent>(NeverwayComponentTypes.AdvanceTimeUiShowing);

	public static AffectBuildingsComponent GetAffectBuildings( this Entity e ) => e.GetComponent<AffectBuildingsComponent>(NeverwayComponentTypes.AffectBuildings);

	/// <summary>
	/// The type is AffectedBuildingsOnGrownComponent while the one above is
	/// AffectBuildingsComponent. They are distinct components with distinct indexes, so pick the
	/// accessor by the exact type a system stores.
	/// </summary>
	public static AffectedBuildingsOnGrownComponent GetAffectedBuildingsOnGrown( this Entity e ) => e.GetComponent<AffectedBuildingsOnGrownComponent>(NeverwayComponentTypes.AffectedBuildingsOnGrown);

	public static AfterMisplaceComponent GetAfterMisplace( this Entity e ) => e.GetComponent<AfterMisplaceComponent>(NeverwayComponentTypes.AfterMisplace);

	public static AgentFootprintsComponent GetAgentFootprints( this Entity e ) => e.GetComponent<AgentFootprintsComponent>(NeverwayComponentTypes.AgentFootprints);

	public static AiFollowerComponent GetAiFollower( this Entity e ) => e.GetComponent<AiFollowerComponent>(NeverwayComponentTypes.AiFollower);

	public static AiMasterComponent GetAiMaster( this Entity e ) => e.GetComponent<AiMasterComponent>(NeverwayComponentTypes.AiMaster);

	/// <summary>
	/// AiRetreat has no Component suffix, yet the accessor still takes its name straight from the
	/// type. Its index, NeverwayComponentTypes.AiRetreat, matches that name as well. The generic
	/// argument must be AiRetreat exactly, since the method's return type is whatever T it passes.
	/// </summary>
	public static AiRetreat GetAiRetreat( this Entity e ) => e.GetComponent<AiRetreat>(NeverwayComponentTypes.AiRetreat);

	public static AllEnemiesDeathTrackerComponent GetAllEnemiesDeathTracker( this Entity e ) => e.GetComponent<AllEnemiesDeathTrackerComponent>(NeverwayComponentTypes.AllEnemiesDeathTracker);

	/// <summary>
	/// AllEnemiesDeathTracker and AllEnemiesRespawnerTracker differ only after the shared
	/// "AllEnemies" prefix. Sorting at "D" versus "R" keeps them in this order.
	/// </summary>
	public static AllEnemiesRespawnerTrackerComponent GetAllEnemiesRespawnerTracker( this Entity e ) => e.GetComponent<AllEnemiesRespawnerTrackerComponent>(NeverwayComponentTypes.AllEnemiesRespawnerTracker);

	public static AllowToProgressDialogueComponent GetAllowToProgressDialogue( this Entity e ) => e.GetComponent<AllowToProgressDialogueComponent>(NeverwayComponentTypes.AllowToProgressDialogue);

	public static AmbienceSoundInScreenComponent GetAmbienceSoundInScreen( this Entity e ) => e.GetComponent<AmbienceSoundInScreenComponent>(NeverwayComponentTypes.AmbienceSoundInScreen);

	public static AnimateOnHighlightComponent GetAnimateOnHighlight( this Entity e ) => e.GetComponent<AnimateOnHighlightComponent>(NeverwayComponentTypes.AnimateOnHighlight);

	public static AnimatePlayerOnInteractionComponent GetAnimatePlayerOnInteraction( this Entity e ) => e.GetComponent<AnimatePlayerOnInteractionComponent>(NeverwayComponentTypes.AnimatePlayerOnInteraction);

	/// <summary>
	/// AnimationOverloadOnInteraction also lacks the Component suffix. It sorts after
	/// AnimatePlayerOnInteractionComponent because "Animati" follows "Animate" at the seventh
	/// letter, where e comes before i.
	/// </summary>
	public static AnimationOverloadOnInteraction GetAnimationOverloadOnInteraction( this Entity e ) => e.GetComponent<AnimationOverloadOnInteraction>(NeverwayComponentTypes.AnimationOverloadOnInteraction);

	public static AppearAndPlayInAreaComponent GetAppearAndPlayInArea( this Entity e ) => e.GetComponent<AppearAndPlayInAreaComponent>(NeverwayComponentTypes.AppearAndPlayInArea);

	public static ArchedProjectileComponent GetArchedProjectile( this Entity e ) => e.GetComponent<ArchedProjectileComponent>(NeverwayComponentTypes.ArchedProjectile);

	public static ArrowComponent GetArrow( this Entity e ) => e.GetComponent<ArrowComponent>(NeverwayComponentTypes.Arrow);

	public static AttackedByComponent GetAttackedBy( this Entity e ) => e.GetComponent<AttackedByComponent>(NeverwayComponentTypes.AttackedBy);

	public static AttackSpeedComponent GetAttackSpeed( this Entity e ) => e.GetComponent<AttackSpeedComponent>(NeverwayComponentTypes.AttackSpeed);

	public static BarducManagerComponent GetBarducManager( this Entity e ) => e.GetComponent<BarducManagerComponent>(NeverwayComponentTypes.BarducManager);

	/// <summary>
	/// BattleArea, BattleAreaEnemy and BattleAreaRuntime each have their own index. A caller that
	/// needs both an area's settings and its runtime data makes two calls, GetBattleArea and
	/// GetBattleAreaRuntime, and each is a separate lookup.
	/// </summary>
	public static BattleAreaComponent GetBattleArea( this Entity e ) => e.GetComponent<BattleAreaComponent>(NeverwayComponentTypes.BattleArea);

	public static BattleAreaEnemyComponent GetBattleAreaEnemy( this Entity e ) => e.GetComponent<BattleAreaEnemyComponent>(NeverwayComponentTypes.BattleAreaEnemy);

	public static BattleAreaRuntimeComponent GetBattleAreaRuntime( this Entity e ) => e.GetComponent<BattleAreaRuntimeComponent>(NeverwayComponentTypes.BattleAreaRuntime);

	public static BeachVandalizingComponent GetBeachVandalizing( this Entity e ) => e.GetComponent<BeachVandalizingComponent>(NeverwayComponentTypes.BeachVandalizing);

	public static BlockAllInteractOnButtonPressComponent GetBlockAllInteractOnButtonPress( this Entity e ) => e.GetComponent<BlockAllInteractOnButtonPressComponent>(NeverwayComponentTypes.BlockAllInteractOnButtonPress);

	public static BlockCorpseComponent GetBlockCorpse( this Entity e ) => e.GetComponent<BlockCorpseComponent>(NeverwayComponentTypes.BlockCorpse);

	public static BlockDialogueAdvanceOrCancelComponent GetBlockDialogueAdvanceOrCancel( this Entity e ) => e.GetComponent<BlockDialogueAdvanceOrCancelComponent>(NeverwayComponentTypes.BlockDialogueAdvanceOrCancel);

	/// <summary>
	/// BlockInteractionWithDialogue is another type without the Component suffix. Its accessor and
	/// index still use the bare type name.
	/// </summary>
	public static BlockInteractionWithDialogue GetBlockInteractionWithDialogue( this Entity e ) => e.GetComponent<BlockInteractionWithDialogue>(NeverwayComponentTypes.BlockInteractionWithDialogue);

	public static BlockPlayerDeathComponent GetBlockPlayerDeath( this Entity e ) => e.GetComponent<BlockPlayerDeathComponent>(NeverwayComponentTypes.BlockPlayerDeath);

	public static BlockRainComponent GetBlockRain( this Entity e ) => e.GetComponent<BlockRainComponent>(NeverwayComponentTypes.BlockRain);

	public static BloodComponent GetBlood( this Entity e ) => e.GetComponent<BloodComponent>(NeverwayComponentTypes.Blood);

	/// <summary>
	/// BlueprintAreaProperties comes before Blueprint because the order follows type names, not
	/// method names. "BlueprintAreaPropertiesComponent" and "BlueprintComponent" differ at A versus
	/// C, and A is first. Sorting by method name alone would have put the shorter GetBlueprint
	/// ahead.
	/// </summary>
	public static BlueprintAreaPropertiesComponent GetBlueprintAreaProperties( this Entity e ) => e.GetComponent<BlueprintAreaPropertiesComponent>(NeverwayComponentTypes.BlueprintAreaProperties);

	public static BlueprintComponent GetBlueprint( this Entity e ) => e.GetComponent<BlueprintComponent>(NeverwayComponentTypes.Blueprint);

	public static BossComponent GetBoss( this Entity e ) => e.GetComponent<BossComponent>(NeverwayComponentTypes.Boss);

	public static BreakActivityIdComponent GetBreakActivityId( this Entity e ) => e.GetComponent<BreakActivityIdComponent>(NeverwayComponentTypes.BreakActivityId);

	public static BroadcastImminentExplosionComponent GetBroadcastImminentExplosion( this Entity e ) => e.GetComponent<BroadcastImminentExplosionComponent>(NeverwayComponentTypes.BroadcastImminentExplosion);

	/// <summary>
	/// BroadCastMessages keeps the capital C of its type, unlike BroadcastImminentExplosion just
	/// above. C# names are case-sensitive, so callers must match this spelling exactly. Under
	/// case-insensitive order, "broadcasti" still precedes "broadcastm".
	/// </summary>
	public static BroadCastMessagesComponent GetBroadCastMessages( this Entity e ) => e.GetComponent<BroadCastMessagesComponent>(NeverwayComponentTypes.BroadCastMessages);

	public static BrokenComponent GetBroken( this Entity e ) => e.GetComponent<BrokenComponent>(NeverwayComponentTypes.Broken);

	public static BuildingIdComponent GetBuildingId( this Entity e ) => e.GetComponent<BuildingIdComponent>(NeverwayComponentTypes.BuildingId);

	/// <summary>
	/// BuildingId and BuildingStatus are fetched independently. Changing one component on an entity
	/// does not change what the other accessor returns.
	/// </summary>
	public static BuildingStatusComponent GetBuildingStatus( this Entity e ) => e.GetComponent<BuildingStatusComponent>(NeverwayComponentTypes.BuildingStatus);

	public static BusyComponent GetBusy( this Entity e ) => e.GetComponent<BusyComponent>(NeverwayComponentTypes.Busy);

	public static CableRendererComponent GetCableRenderer( this Entity e ) => e.GetComponent<CableRendererComponent>(NeverwayComponentTypes.CableRenderer);

	public static CachedWorldInstanceComponent GetCachedWorldInstance( this Entity e ) => e.GetComponent<CachedWorldInstanceComponent>(NeverwayComponentTypes.CachedWorldInstance);

	public static CanBeAlertedComponent GetCanBeAlerted( this Entity e ) => e.GetComponent<CanBeAlertedComponent>(NeverwayComponentTypes.CanBeAlerted);

	public static CanBeCutComponent GetCanBeCut( this Entity e ) => e.GetComponent<CanBeCutComponent>(NeverwayComponentTypes.CanBeCut);

	public static CanBeDeactivatedComponent GetCanBeDeactivated( this Entity e ) => e.GetComponent<CanBeDeactivatedComponent>(NeverwayComponentTypes.CanBeDeactivated);

	public static CanBeHarvestedComponent GetCanBeHarvested( this Entity e ) => e.GetComponent<CanBeHarvestedComponent>(NeverwayComponentTypes.CanBeHarvested);

	/// <summary>
	/// CanBeKicked has a separate counterpart, DisableCanBeKicked, further down. Reading one never
	/// consults the other, so any rule combining them belongs to the caller.
	/// </summary>
	public static CanBeKickedComponent GetCanBeKicked( this Entity e ) => e.GetComponent<CanBeKickedComponent>(NeverwayComponentTypes.CanBeKicked);

	public static CanBeStunnedComponent GetCanBeStunned( this Entity e ) => e.GetComponent<CanBeStunnedComponent>(NeverwayComponentTypes.CanBeStunned);

	/// <summary>
	/// CartComponent follows the CanBe group because "Car" sorts after "Can" at r versus n.
	/// </summary>
	public static CartComponent GetCart( this Entity e ) => e.GetComponent<CartComponent>(NeverwayComponentTypes.Cart);

	public static CheckedOnDayComponent GetCheckedOnDay( this Entity e ) => e.GetComponent<CheckedOnDayComponent>(NeverwayComponentTypes.CheckedOnDay);

	public static ChestComponent GetChest( this Entity e ) => e.GetComponent<ChestComponent>(NeverwayComponentTypes.Chest);

	public static CinematicBorderComponent GetCinematicBorder( this Entity e ) => e.GetComponent<CinematicBorderComponent>(NeverwayComponentTypes.CinematicBorder);

	public static CinematicTrackerComponent GetCinematicTracker( this Entity e ) => e.GetComponent<CinematicTrackerComponent>(NeverwayComponentTypes.CinematicTracker);

	/// <summary>
	/// ClampHealthOnOne is only read here. Any clamping it implies happens wherever the component
	/// is consumed, not in this accessor.
	/// </summary>
	public static ClampHealthOnOneComponent GetClampHealthOnOne( this Entity e ) => e.GetComponent<ClampHealthOnOneComponent>(NeverwayComponentTypes.ClampHealthOnOne);

	public static ComboDisplayReceiverComponent GetComboDisplayReceiver( this Entity e ) => e.GetComponent<ComboDisplayReceiverComponent>(NeverwayComponentTypes.ComboDisplayReceiver);

	public static CorpseComponent GetCorpse( this Entity e ) => e.GetComponent<CorpseComponent>(NeverwayComponentTypes.Corpse);

	public static CorpseSpawnerForPossessorComponent GetCorpseSpawnerForPossessor( this Entity e ) => e.GetComponent<CorpseSpawnerForPossessorComponent>(NeverwayComponentTypes.CorpseSpawnerForPossessor);

	public static CosmeticSpriteComponent GetCosmeticSprite( this Entity e ) => e.GetComponent<CosmeticSpriteComponent>(NeverwayComponentTypes.CosmeticSprite);

	public static CraftingItemsComponent GetCraftingItems( this Entity e ) => e.GetComponent<CraftingItemsComponent>(NeverwayComponentTypes.CraftingItems);

	public static CreatedFromBuffComponent GetCreatedFromBuff( this Entity e ) => e.GetComponent<CreatedFromBuffComponent>(NeverwayComponentTypes.CreatedFromBuff);

	public static CropComponent GetCrop( this Entity e ) => e.GetComponent<CropComponent>(NeverwayComponentTypes.Crop);

	public static CurrentlyPressingTrackerComponent GetCurrentlyPressingTracker( this Entity e ) => e.GetComponent<CurrentlyPressingTrackerComponent>(NeverwayComponentTypes.CurrentlyPressingTracker);

	public static CustomFootstepsAreaComponent GetCustomFootstepsArea( this Entity e ) => e.GetComponent<CustomFootstepsAreaComponent>(NeverwayComponentTypes.CustomFootstepsArea);

	public static CustomInteractionOnFastTransitionComponent GetCustomInteractionOnFastTransition( this Entity e ) => e.GetComponent<CustomInteractionOnFastTransitionComponent>(NeverwayComponentTypes.CustomInteractionOnFastTransition);

	/// <summary>
	/// CustomInteractionOnFastTransition sorts before CustomInteractOnButtonPress because, after
	/// the shared "CustomInteract", i comes before O when case is ignored.
	/// </summary>
	public static CustomInteractOnButtonPressComponent GetCustomInteractOnButtonPress( this Entity e ) => e.GetComponent<CustomInteractOnButtonPressComponent>(NeverwayComponentTypes.CustomInteractOnButtonPress);

	public static DamageDealerComponent GetDamageDealer( this Entity e ) => e.GetComponent<DamageDealerComponent>(NeverwayComponentTypes.DamageDealer);

	public static DamageHitComponent GetDamageHit( this Entity e ) => e.GetComponent<DamageHitComponent>(NeverwayComponentTypes.DamageHit);

	public static DamageOnInteractionCompleteComponent GetDamageOnInteractionComplete( this Entity e ) => e.GetComponent<DamageOnInteractionCompleteComponent>(NeverwayComponentTypes.DamageOnInteractionComplete);

	/// <summary>
	/// DamageOverTime and DamageOverTimeRuntime below are separate components under separate
	/// indexes. A system needing both settings and running state must call both accessors.
	/// </summary>
	public static DamageOverTimeComponent GetDamageOverTime( this Entity e ) => e.GetComponent<DamageOverTimeComponent>(NeverwayComponentTypes.DamageOverTime);

	public static DamageOverTimeRuntimeComponent GetDamageOverTimeRuntime( this Entity e ) => e.GetComponent<DamageOverTimeRuntimeComponent>(NeverwayComponentTypes.DamageOverTimeRuntime);

	public static DamageReceiverComponent GetDamageReceiver( this Entity e ) => e.GetComponent<DamageReceiverComponent>(NeverwayComponentTypes.DamageReceiver);

	public static DashingComponent GetDashing( this Entity e ) => e.GetComponent<DashingComponent>(NeverwayComponentTypes.Dashing);

	public static DelayedDamageCheckComponent GetDelayedDamageCheck( this Entity e ) => e.GetComponent<DelayedDamageCheckComponent>(NeverwayComponentTypes.DelayedDamageCheck);

	public static DestroyAfterTalkToComponent GetDestroyAfterTalkTo( this Entity e ) => e.GetComponent<DestroyAfterTalkToComponent>(NeverwayComponentTypes.DestroyAfterTalkTo);

	public static DestroyOnAttackComponent GetDestroyOnAttack( this Entity e ) => e.GetComponent<DestroyOnAttackComponent>(NeverwayComponentTypes.DestroyOnAttack);

	public static DestroyOnIlluminateComponent GetDestroyOnIlluminate( this Entity e ) => e.GetComponent<DestroyOnIlluminateComponent>(NeverwayComponentTypes.DestroyOnIlluminate);

	public static DirtyComponent GetDirty( this Entity e ) => e.GetComponent<DirtyComponent>(NeverwayComponentTypes.Dirty);

	/// <summary>
	/// DisableCanBeKicked is a component in its own right with its own index. Returning it does not
	/// alter what GetCanBeKicked returns for the same entity.
	/// </summary>
	public static DisableCanBeKickedComponent GetDisableCanBeKicked( this Entity e ) => e.GetComponent<DisableCanBeKickedComponent>(NeverwayComponentTypes.DisableCanBeKicked);

	/// <summary>
	/// DisableDropShadow here and DropShadow further down are independent slots. Removing or adding
	/// one leaves the other accessor's result as it was.
	/// </summary>
	public static DisableDropShadowComponent GetDisableDropShadow( this Entity e ) => e.GetComponent<DisableDropShadowComponent>(NeverwayComponentTypes.DisableDropShadow);

	public static DisableInteractOnButtonPressComponent GetDisableInteractOnButtonPress( this Entity e ) => e.GetComponent<DisableInteractOnButtonPressComponent>(NeverwayComponentTypes.DisableInteractOnButtonPress);

	public static DisableShieldComponent GetDisableShield( this Entity e ) => e.GetComponent<DisableShieldComponent>(NeverwayComponentTypes.DisableShield);

	/// <summary>
	/// Disassemblable precedes DisassembleBlueprint because the two names first differ at a versus
	/// e. DissolveScreen then follows them because "Diss" sorts after "Disa".
	/// </summary>
	public static DisassemblableComponent GetDisassemblable( this Entity e ) => e.GetComponent<DisassemblableComponent>(NeverwayComponentTypes.Disassemblable);

	public static DisassembleBlueprintComponent GetDisassembleBlueprint( this Entity e ) => e.GetComponent<DisassembleBlueprintComponent>(NeverwayComponentTypes.DisassembleBlueprint);

	public static DissolveScreenComponent GetDissolveScreen( this Entity e ) => e.GetComponent<DissolveScreenComponent>(NeverwayComponentTypes.DissolveScreen);

	public static DistanceToDisplayHarvestBarComponent GetDistanceToDisplayHarvestBar( this Entity e ) => e.GetComponent<DistanceToDisplayHarvestBarComponent>(NeverwayComponentTypes.DistanceToDisplayHarvestBar);

	public static DistortedAreaComponent GetDistortedArea( this Entity e ) => e.GetComponent<DistortedAreaComponent>(NeverwayComponentTypes.DistortedArea);

	/// <summary>
	/// The DoNot group sorts before DontDestroyOnDeath because "DoNo" precedes "Dont" when case is
	/// ignored, at o versus t. DoorWith entries come later because "Doo" follows "Don".
	/// </summary>
	public static DoNotAllowToSkipDialogueComponent GetDoNotAllowToSkipDialogue( this Entity e ) => e.GetComponent<DoNotAllowToSkipDialogueComponent>(NeverwayComponentTypes.DoNotAllowToSkipDialogue);

	public static DoNotFadeComponent GetDoNotFade( this Entity e ) => e.GetComponent<DoNotFadeComponent>(NeverwayComponentTypes.DoNotFade);

	public static DoNotRespawnComponent GetDoNotRespawn( this Entity e ) => e.GetComponent<DoNotRespawnComponent>(NeverwayComponentTypes.DoNotRespawn);

	public static DoNotShowPauseUiComponent GetDoNotShowPauseUi( this Entity e ) => e.GetComponent<DoNotShowPauseUiComponent>(NeverwayComponentTypes.DoNotShowPauseUi);

	public static DontDestroyOnDeathComponent GetDontDestroyOnDeath( this Entity e ) => e.GetComponent<DontDestroyOnDeathComponent>(NeverwayComponentTypes.DontDestroyOnDeath);

	public static DoorWithCustomCloseAnimationComponent GetDoorWithCustomCloseAnimation( this Entity e ) => e.GetComponent<DoorWithCustomCloseAnimationComponent>(NeverwayComponentTypes.DoorWithCustomCloseAnimation);

	public static DoorWithKeyComponent GetDoorWithKey( this Entity e ) => e.GetComponent<DoorWithKeyComponent>(NeverwayComponentTypes.DoorWithKey);

	public static DramaticLampComponent GetDramaticLamp( this Entity e ) => e.GetComponent<DramaticLampComponent>(NeverwayComponentTypes.DramaticLamp);

	/// <summary>
	/// DropOnDeath and DropShadow share a prefix only by spelling. Each resolves through its own
	/// index in NeverwayComponentTypes.
	/// </summary>
	public static DropOnDeathComponent GetDropOnDeath( this Entity e ) => e.GetComponent<DropOnDeathComponent>(NeverwayComponentTypes.DropOnDeath);

	public static DropShadowComponent GetDropShadow( this Entity e ) => e.GetComponent<DropShadowComponent>(NeverwayComponentTypes.DropShadow);

	public static EmojiComponent GetEmoji( this Entity e ) => e.GetComponent<EmojiComponent>(NeverwayComponentTypes.Emoji);

	public static EnableChildOnEventComponent GetEnableChildOnEvent( this Entity e ) => e.GetComponent<EnableChildOnEventComponent>(NeverwayComponentTypes.EnableChildOnEvent);

	public static EnableChildOnTimeComponent GetEnableChildOnTime( this Entity e ) => e.GetComponent<EnableChildOnTimeComponent>(NeverwayComponentTypes.EnableChildOnTime);

	/// <summary>
	/// EnableChildOnTimeStatus is read through its own index, apart from EnableChildOnTime above.
	/// Its type name sorts after it because "Component" begins with c and "Status" with s.
	/// </summary>
	public static EnableChildOnTimeStatusComponent GetEnableChildOnTimeStatus( this Entity e ) => e.GetComponent<EnableChildOnTimeStatusComponent>(NeverwayComponentTypes.EnableChildOnTimeStatus);

	public static EnemyDeathInfoComponent GetEnemyDeathInfo( this Entity e ) => e.GetComponent<EnemyDeathInfoComponent>(NeverwayComponentTypes.EnemyDeathInfo);

	/// <summary>
	/// EnemyId and EnemyDeathInfo are separate components. An entity's id is not derived from its
	/// death info here or the other way round.
	/// </summary>
	public static EnemyIdComponent GetEnemyId( this Entity e ) => e.GetComponent<EnemyIdComponent>(NeverwayComponentTypes.EnemyId);

	public static EntranceIdComponent GetEntranceId( this Entity e ) => e.GetComponent<EntranceIdComponent>(NeverwayComponentTypes.EntranceId);

	public static ExperienceInfoComponent GetExperienceInfo( this Entity e ) => e.GetComponent<ExperienceInfoComponent>(NeverwayComponentTypes.ExperienceInfo);

	public static FaceSpeakerWhileTalkingComponent GetFaceSpeakerWhileTalking( this Entity e ) => e.GetComponent<FaceSpeakerWhileTalkingComponent>(NeverwayComponentTypes.FaceSpeakerWhileTalking);

	/// <summary>
	/// FactionComponent follows FaceSpeakerWhileTalkingComponent because "Face" and "Fact" differ
	/// at e versus t.
	/// </summary>
	public static FactionComponent GetFaction( this Entity e ) => e.GetComponent<FactionComponent>(NeverwayComponentTypes.Faction);

	public static FadeScreenAsGlitchComponent GetFadeScreenAsGlitch( this Entity e ) => e.GetComponent<FadeScreenAsGlitchComponent>(NeverwayComponentTypes.FadeScreenAsGlitch);

	public static FangUiBalloonComponent GetFangUiBalloon( this Entity e ) => e.GetComponent<FangUiBalloonComponent>(NeverwayComponentTypes.FangUiBalloon);

	public static FarmAreaComponent GetFarmArea( this Entity e ) => e.GetComponent<FarmAreaComponent>(NeverwayComponentTypes.FarmArea);

	/// <summary>
	/// FastTransitionArea and FastTransitionRecall are independent lookups. Reading the area
	/// component does not fetch the recall component for the same entity.
	/// </summary>
	public static FastTransitionAreaComponent GetFastTransitionArea( this Entity e ) => e.GetComponent<FastTransitionAreaComponent>(NeverwayComponentTypes.FastTransitionArea);

	public static FastTransitionRecallComponent GetFastTransitionRecall( this Entity e ) => e.GetComponent<FastTransitionRecallComponent>(NeverwayComponentTypes.FastTransitionRecall);

	public static FeedbackOnHitComponent GetFeedbackOnHit( this Entity e ) => e.GetComponent<FeedbackOnHitComponent>(NeverwayComponentTypes.FeedbackOnHit);

	/// <summary>
	/// FinishedWaitingForQuest sorts ahead of the FionaBed and FireArea entries because "Fin"
	/// precedes "Fio", which precedes "Fir".
	/// </summary>
	public static FinishedWaitingForQuestComponent GetFinishedWaitingForQuest( this Entity e ) => e.GetComponent<FinishedWaitingForQuestComponent>(NeverwayComponentTypes.FinishedWaitingForQuest);

	public static FionaBedComponent GetFionaBed( this Entity e ) => e.GetComponent<FionaBedComponent>(NeverwayComponentTypes.FionaBed);

	public static FireAreaComponent GetFireArea( this Entity e ) => e.GetComponent<FireAreaComponent>(NeverwayComponentTypes.FireArea);

	public static FishingPoolComponent GetFishingPool( this Entity e ) => e.GetComponent<FishingPoolComponent>(NeverwayComponentTypes.FishingPool);

	/// <summary>
	/// Flicker, FlickeringFlame and FlickerTimer sort in this order because, right after "Flicker",
	/// the type names continue with C, i and T. Ignoring case, c is before i, which is before t.
	/// </summary>
	public static FlickerComponent GetFlicker( this Entity e ) => e.GetComponent<FlickerComponent>(NeverwayComponentTypes.Flicker);

	public static FlickeringFlameComponent GetFlickeringFlame( this Entity e ) => e.GetComponent<FlickeringFlameComponent>(NeverwayComponentTypes.FlickeringFlame);

	public static FlickerTimerComponent GetFlickerTimer( this Entity e ) => e.GetComponent<FlickerTimerComponent>(NeverwayComponentTypes.FlickerTimer);

	public static FloatingBalloonComponent GetFloatingBalloon( this Entity e ) => e.GetComponent<FloatingBalloonComponent>(NeverwayComponentTypes.FloatingBalloon);

	public static FocusCameraOnAreaComponent GetFocusCameraOnArea( this Entity e ) => e.GetComponent<FocusCameraOnAreaComponent>(NeverwayComponentTypes.FocusCameraOnArea);

	/// <summary>
	/// Footprints here and AgentFootprints near the top are different components with different
	/// indexes. Asking an entity for one does not return the other.
	/// </summary>
	public static FootprintsComponent GetFootprints( this Entity e ) => e.GetComponent<FootprintsComponent>(NeverwayComponentTypes.Footprints);

	public static FootstepOverrideComponent GetFootstepOverride( this Entity e ) => e.GetComponent<FootstepOverrideComponent>(NeverwayComponentTypes.FootstepOverride);

	/// <summary>
	/// The Force accessors differ only in what follows "Force". They sort by that remainder, so
	/// AlwaysCombat, Clothes, CorpseOnKill, DialogueUiPosition and FootstepsEffects appear in that
	/// order.
	/// </summary>
	public static ForceAlwaysCombatComponent GetForceAlwaysCombat( this Entity e ) => e.GetComponent<ForceAlwaysCombatComponent>(NeverwayComponentTypes.ForceAlwaysCombat);

	public static ForceClothesComponent GetForceClothes( this Entity e ) => e.GetComponent<ForceClothesComponent>(NeverwayComponentTypes.ForceClothes);

	public static ForceCorpseOnKillComponent GetForceCorpseOnKill( this Entity e ) => e.GetComponent<ForceCorpseOnKillComponent>(NeverwayComponentTypes.ForceCorpseOnKill);

	public static ForceDialogueUiPositionComponent GetForceDialogueUiPosition( this Entity e ) => e.GetComponent<ForceDialogueUiPositionComponent>(NeverwayComponentTypes.ForceDialogueUiPosition);

	/// <summary>
	/// ForceFootstepsEffects is the last accessor in the sequence. A new component whose type name
	/// sorts after ForceFootstepsEffectsComponent belongs below it, written with the same
	/// GetComponent&lt;T&gt;(NeverwayComponentTypes.X) shape so the index matches the type.
	/// </summary>
	public static ForceFootstepsEffectsComponent GetForceFootstepsEffects( this Entity e ) => e.GetComponent<ForceFootstepsEffectsComponent>(NeverwayComponentTypes.ForceFootstepsEffects);
}
