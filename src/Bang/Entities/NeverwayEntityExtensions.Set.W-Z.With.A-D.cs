/*
 * Attaches single components to Bang entities, each time by passing the component together with a
 * fixed index from NeverwayComponentTypes to AddOrReplaceComponent. The Set methods cover
 * WasInteracted through Zoom and return nothing. Several come in overloads: one with no arguments
 * that builds the component with new, some that forward constructor arguments, and one that takes
 * a component the caller has already built. The With methods cover Action through DoNotFade, take
 * only a ready-made component and return the same entity, so a caller can chain several of them
 * while assembling one entity. These methods keep no state of their own; whatever they produce
 * lives on the entity they are called on.
 */
using Road.Components.Harvest;
using Murder;
using Murder.Diagnostics;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Physics;
using Murder.Utilities;
using Murder.Core;
using Road.Components;
using Road.Core;
using Road.Systems;
using Road.Components.Agents;
using Road.Components.Graphics;
using Road.Components.Tutorials;
using Road.Components.Skills;
using Road.Components.Damage;
using Road.Components.Effects;
using Road.Components.Blueprints;
using Road.Components.Objects;
using Road.Components.Interactions;
using Road.Components.Ai;

namespace Bang.Entities;

public static partial class NeverwayEntityExtensions
{
    /// <summary>
    /// Only a ready-made component is accepted here, so the caller builds the
    /// WasInteractedComponent with the values it needs before calling.
    /// </summary>
    public static void SetWasInteracted(this Entity e, Road.Components.WasInteractedComponent component)
    {
        // The component and its matching NeverwayComponentTypes index go into
        // AddOrReplaceComponent together. Every method below repeats this one call with its own
        // pair, so adding a type means pairing it with the index of the same name.
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.WasInteracted);
    }
    
    /// <summary>
    /// Builds the component with new and no arguments, so the entity receives whatever that
    /// parameterless construction produces, and nothing the caller chooses.
    /// </summary>
    public static void SetWasKicked(this Entity e)
    {
        e.AddOrReplaceComponent(new Road.Components.WasKickedComponent(), NeverwayComponentTypes.WasKicked);
    }
    
    /// <summary>
    /// Use this overload instead of the one above when the WasKickedComponent needs specific field
    /// values; the instance passed in is the one handed on.
    /// </summary>
    public static void SetWasKicked(this Entity e, Road.Components.WasKickedComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.WasKicked);
    }
    
    /// <summary>
    /// Same pattern as SetWasKicked(): a WavyMovementComponent from new with no arguments, stored
    /// under the WavyMovement index.
    /// </summary>
    public static void SetWavyMovement(this Entity e)
    {
        e.AddOrReplaceComponent(new Road.Components.WavyMovementComponent(), NeverwayComponentTypes.WavyMovement);
    }
    
    public static void SetWavyMovement(this Entity e, Road.Components.WavyMovementComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.WavyMovement);
    }
    
    /// <summary>
    /// A caller that needs a particular weight value must use the overload that takes a
    /// WeightComponent, because this one passes no data in.
    /// </summary>
    public static void SetWeight(this Entity e)
    {
        e.AddOrReplaceComponent(new Road.Components.WeightComponent(), NeverwayComponentTypes.Weight);
    }
    
    public static void SetWeight(this Entity e, Road.Components.WeightComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.Weight);
    }
    
    /// <summary>
    /// Forwards placedTime unchanged into the WetComponent constructor, so the stored component
    /// carries exactly the DayTime given here. WetComponent lives in Road.Components.Harvest,
    /// unlike most types in this file.
    /// </summary>
    public static void SetWet(this Entity e, Road.Core.DayTime placedTime)
    {
        e.AddOrReplaceComponent(new Road.Components.Harvest.WetComponent(placedTime), NeverwayComponentTypes.Wet);
    }
    
    /// <summary>
    /// Builds the component without a DayTime; the shown code passes no time into it, unlike the
    /// overload just above.
    /// </summary>
    public static void SetWet(this Entity e)
    {
        e.AddOrReplaceComponent(new Road.Components.Harvest.WetComponent(), NeverwayComponentTypes.Wet);
    }
    
    /// <summary>
    /// The third way to set Wet: the caller supplies the whole WetComponent, including whatever
    /// time it already holds.
    /// </summary>
    public static void SetWet(this Entity e, Road.Components.Harvest.WetComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.Wet);
    }
    
    /// <summary>
    /// WetModifierComponent is a separate type from WetComponent and goes under its own WetModifier
    /// index, not under Wet's.
    /// </summary>
    public static void SetWetModifier(this Entity e)
    {
        e.AddOrReplaceComponent(new Road.Components.WetModifierComponent(), NeverwayComponentTypes.WetModifier);
    }
    
    public static void SetWetModifier(this Entity e, Road.Components.WetModifierComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.WetModifier);
    }
    
    /// <summary>
    /// Passes a WorkbenchIdComponent built with no arguments; any identifying value has to come
    /// through the overload below.
    /// </summary>
    public static void SetWorkbenchId(this Entity e)
    {
        e.AddOrReplaceComponent(new Road.Components.WorkbenchIdComponent(), NeverwayComponentTypes.WorkbenchId);
    }
    
    public static void SetWorkbenchId(this Entity e, Road.Components.WorkbenchIdComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.WorkbenchId);
    }
    
    /// <summary>
    /// No tracking data is passed in here; the tracker starts from its parameterless construction.
    /// </summary>
    public static void SetWorkbenchNotificationTracker(this Entity e)
    {
        e.AddOrReplaceComponent(new Road.Components.WorkbenchNotificationTrackerComponent(), NeverwayComponentTypes.WorkbenchNotificationTracker);
    }
    
    public static void SetWorkbenchNotificationTracker(this Entity e, Road.Components.WorkbenchNotificationTrackerComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.WorkbenchNotificationTracker);
    }
    
    /// <summary>
    /// A WorldCustomPaletteComponent built with new and no palette argument.
    /// </summary>
    public static void SetWorldCustomPalette(this Entity e)
    {
        e.AddOrReplaceComponent(new Road.Components.Effects.WorldCustomPaletteComponent(), NeverwayComponentTypes.WorldCustomPalette);
    }
    
    /// <summary>
    /// Hands the palette string unchanged to the WorldCustomPaletteComponent constructor. Nothing
    /// checks it here, so null or empty strings reach that constructor as given.
    /// </summary>
    public static void SetWorldCustomPalette(this Entity e, string palette)
    {
        e.AddOrReplaceComponent(new Road.Components.Effects.WorldCustomPaletteComponent(palette), NeverwayComponentTypes.WorldCustomPalette);
    }
    
    public static void SetWorldCustomPalette(this Entity e, Road.Components.Effects.WorldCustomPaletteComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.WorldCustomPalette);
    }
    
    /// <summary>
    /// Forwards all six values in the same order to ZoomComponent's constructor. For example,
    /// SetZoom(1f, 2f, 0f, 0.5f, false, true) builds new ZoomComponent(1f, 2f, 0f, 0.5f, false,
    /// true). The four leading parameters are all floats, so swapping two of them still compiles,
    /// and callers must keep the order fromZoom, targetZoom, startTime, endTime.
    /// </summary>
    public static void SetZoom(this Entity e, float fromZoom, float targetZoom, float startTime, float endTime, bool pingPong, bool ui)
    {
        e.AddOrReplaceComponent(new Road.Components.ZoomComponent(fromZoom, targetZoom, startTime, endTime, pingPong, ui), NeverwayComponentTypes.Zoom);
    }
    
    /// <summary>
    /// A ZoomComponent built with new and no arguments, so none of the six values from the overload
    /// above are set here.
    /// </summary>
    public static void SetZoom(this Entity e)
    {
        e.AddOrReplaceComponent(new Road.Components.ZoomComponent(), NeverwayComponentTypes.Zoom);
    }
    
    /// <summary>
    /// Lets a caller store a ZoomComponent it already built, for example one copied from another
    /// entity.
    /// </summary>
    public static void SetZoom(this Entity e, Road.Components.ZoomComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.Zoom);
    }
    
    /// <summary>
    /// Unlike the Set methods, each With method returns e. A call such as
    /// entity.WithAction(a).WithArrow(b) therefore adds Action and then Arrow to the same entity,
    /// in that order.
    /// </summary>
    public static Entity WithAction(this Entity e, Road.Components.Agents.ActionComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.Action);
        // Returning the parameter itself, rather than anything new, is what lets the next With
        // call in a chain work on the same entity.
        return e;
    }
    
    /// <summary>
    /// ActiveRoutineTracker and ActiveRoutineTrackerRoutineId below are distinct component types
    /// with distinct indexes, so setting one does not go through the other's slot.
    /// </summary>
    public static Entity WithActiveRoutineTracker(this Entity e, Road.Components.ActiveRoutineTrackerComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.ActiveRoutineTracker);
        return e;
    }
    
    public static Entity WithActiveRoutineTrackerRoutineId(this Entity e, Road.Components.ActiveRoutineTrackerRoutineIdComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.ActiveRoutineTrackerRoutineId);
        return e;
    }
    
    /// <summary>
    /// AdaptivePaletteArea and AdaptivePaletteMask are two Road.Components.Graphics types, and each
    /// is filed under its own index.
    /// </summary>
    public static Entity WithAdaptivePaletteArea(this Entity e, Road.Components.Graphics.AdaptivePaletteAreaComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.AdaptivePaletteArea);
        return e;
    }
    
    public static Entity WithAdaptivePaletteMask(this Entity e, Road.Components.Graphics.AdaptivePaletteMaskComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.AdaptivePaletteMask);
        return e;
    }
    
    /// <summary>
    /// The component type comes from Road.Components.Tutorials; the method name drops only the
    /// namespace and the Component suffix.
    /// </summary>
    public static Entity WithAdvancedComboTutorial(this Entity e, Road.Components.Tutorials.AdvancedComboTutorialComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.AdvancedComboTutorial);
        return e;
    }
    
    public static Entity WithAdvanceTimeUiShowing(this Entity e, Road.Components.AdvanceTimeUiShowingComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.AdvanceTimeUiShowing);
        return e;
    }
    
    public static Entity WithAffectBuildings(this Entity e, Road.Components.AffectBuildingsComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.AffectBuildings);
        return e;
    }
    
    /// <summary>
    /// AffectedBuildingsOnGrown is a different type from AffectBuildings just above, and it goes
    /// under its own index.
    /// </summary>
    public static Entity WithAffectedBuildingsOnGrown(this Entity e, Road.Components.AffectedBuildingsOnGrownComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.AffectedBuildingsOnGrown);
        return e;
    }
    
    public static Entity WithAfterMisplace(this Entity e, Road.Components.AfterMisplaceComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.AfterMisplace);
        return e;
    }
    
    /// <summary>
    /// AgentFootprintsComponent comes from Road.Components.Effects, but the call is the same as for
    /// types in Road.Components.
    /// </summary>
    public static Entity WithAgentFootprints(this Entity e, Road.Components.Effects.AgentFootprintsComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.AgentFootprints);
        return e;
    }
    
    /// <summary>
    /// AiFollower and AiMaster use separate indexes, so a caller setting both needs two calls,
    /// which chain.
    /// </summary>
    public static Entity WithAiFollower(this Entity e, Road.Components.AiFollowerComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.AiFollower);
        return e;
    }
    
    public static Entity WithAiMaster(this Entity e, Road.Components.AiMasterComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.AiMaster);
        return e;
    }
    
    /// <summary>
    /// The parameter type AiRetreat has no Component suffix, yet the method and the index still use
    /// the same base name, AiRetreat.
    /// </summary>
    public static Entity WithAiRetreat(this Entity e, Road.Components.AiRetreat component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.AiRetreat);
        return e;
    }
    
    /// <summary>
    /// AllEnemiesDeathTracker and AllEnemiesRespawnerTracker below are separate types, each with
    /// its own NeverwayComponentTypes member.
    /// </summary>
    public static Entity WithAllEnemiesDeathTracker(this Entity e, Road.Components.AllEnemiesDeathTrackerComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.AllEnemiesDeathTracker);
        return e;
    }
    
    public static Entity WithAllEnemiesRespawnerTracker(this Entity e, Road.Components.AllEnemiesRespawnerTrackerComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.AllEnemiesRespawnerTracker);
        return e;
    }
    
    public static Entity WithAllowToProgressDialogue(this Entity e, Road.Components.AllowToProgressDialogueComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.AllowToProgressDialogue);
        return e;
    }
    
    public static Entity WithAmbienceSoundInScreen(this Entity e, Road.Components.AmbienceSoundInScreenComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.AmbienceSoundInScreen);
        return e;
    }
    
    public static Entity WithAnimateOnHighlight(this Entity e, Road.Components.AnimateOnHighlightComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.AnimateOnHighlight);
        return e;
    }
    
    public static Entity WithAnimatePlayerOnInteraction(this Entity e, Road.Components.AnimatePlayerOnInteractionComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.AnimatePlayerOnInteraction);
        return e;
    }
    
    /// <summary>
    /// AnimationOverloadOnInteraction comes from Road.Components.Interactions and also has no
    /// Component suffix; the index name matches the type name exactly.
    /// </summary>
    public static Entity WithAnimationOverloadOnInteraction(this Entity e, Road.Components.Interactions.AnimationOverloadOnInteraction component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.AnimationOverloadOnInteraction);
        return e;
    }
    
    public static Entity WithAppearAndPlayInArea(this Entity e, Road.Components.AppearAndPlayInAreaComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.AppearAndPlayInArea);
        return e;
    }
    
    /// <summary>
    /// ArchedProjectileComponent lives in Road.Components.Skills; the With method for it works like
    /// every other one here.
    /// </summary>
    public static Entity WithArchedProjectile(this Entity e, Road.Components.Skills.ArchedProjectileComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.ArchedProjectile);
        return e;
    }
    
    public static Entity WithArrow(this Entity e, Road.Components.ArrowComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.Arrow);
        return e;
    }
    
    /// <summary>
    /// AttackedByComponent comes from Road.Components.Damage.
    /// </summary>
    public static Entity WithAttackedBy(this Entity e, Road.Components.Damage.AttackedByComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.AttackedBy);
        return e;
    }
    
    public static Entity WithAttackSpeed(this Entity e, Road.Components.AttackSpeedComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.AttackSpeed);
        return e;
    }
    
    public static Entity WithBarducManager(this Entity e, Road.Components.BarducManagerComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.BarducManager);
        return e;
    }
    
    /// <summary>
    /// BattleArea, BattleAreaEnemy and BattleAreaRuntime are three types with three indexes; an
    /// entity can be given any combination of them through chained calls.
    /// </summary>
    public static Entity WithBattleArea(this Entity e, Road.Components.BattleAreaComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.BattleArea);
        return e;
    }
    
    public static Entity WithBattleAreaEnemy(this Entity e, Road.Components.BattleAreaEnemyComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.BattleAreaEnemy);
        return e;
    }
    
    /// <summary>
    /// The Runtime type has its own slot, distinct from BattleArea's, so replacing it goes through
    /// a different index than the BattleArea component above.
    /// </summary>
    public static Entity WithBattleAreaRuntime(this Entity e, Road.Components.BattleAreaRuntimeComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.BattleAreaRuntime);
        return e;
    }
    
    public static Entity WithBeachVandalizing(this Entity e, Road.Components.BeachVandalizingComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.BeachVandalizing);
        return e;
    }
    
    public static Entity WithBlockAllInteractOnButtonPress(this Entity e, Road.Components.BlockAllInteractOnButtonPressComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.BlockAllInteractOnButtonPress);
        return e;
    }
    
    public static Entity WithBlockCorpse(this Entity e, Road.Components.BlockCorpseComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.BlockCorpse);
        return e;
    }
    
    /// <summary>
    /// BlockDialogueAdvanceOrCancelComponent is declared in Road.Systems, not Road.Components,
    /// which is why its qualified name differs from its neighbours'.
    /// </summary>
    public static Entity WithBlockDialogueAdvanceOrCancel(this Entity e, Road.Systems.BlockDialogueAdvanceOrCancelComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.BlockDialogueAdvanceOrCancel);
        return e;
    }
    
    /// <summary>
    /// BlockInteractionWithDialogue is another parameter type without the Component suffix; its
    /// index keeps the same name.
    /// </summary>
    public static Entity WithBlockInteractionWithDialogue(this Entity e, Road.Components.BlockInteractionWithDialogue component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.BlockInteractionWithDialogue);
        return e;
    }
    
    public static Entity WithBlockPlayerDeath(this Entity e, Road.Components.BlockPlayerDeathComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.BlockPlayerDeath);
        return e;
    }
    
    public static Entity WithBlockRain(this Entity e, Road.Components.BlockRainComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.BlockRain);
        return e;
    }
    
    public static Entity WithBlood(this Entity e, Road.Components.BloodComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.Blood);
        return e;
    }
    
    /// <summary>
    /// BlueprintAreaProperties and Blueprint just below are separate components under separate
    /// indexes.
    /// </summary>
    public static Entity WithBlueprintAreaProperties(this Entity e, Road.Components.Blueprints.BlueprintAreaPropertiesComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.BlueprintAreaProperties);
        return e;
    }
    
    public static Entity WithBlueprint(this Entity e, Road.Components.BlueprintComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.Blueprint);
        return e;
    }
    
    public static Entity WithBoss(this Entity e, Road.Components.BossComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.Boss);
        return e;
    }
    
    public static Entity WithBreakActivityId(this Entity e, Road.Components.BreakActivityIdComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.BreakActivityId);
        return e;
    }
    
    /// <summary>
    /// This type comes from Road.Components.Ai, a namespace distinct from the AiFollower and
    /// AiMaster types above, which live in Road.Components.
    /// </summary>
    public static Entity WithBroadcastImminentExplosion(this Entity e, Road.Components.Ai.BroadcastImminentExplosionComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.BroadcastImminentExplosion);
        return e;
    }
    
    /// <summary>
    /// The capital C in BroadCastMessages appears in the type, the method and the index alike, so
    /// all three must keep that spelling to stay matched.
    /// </summary>
    public static Entity WithBroadCastMessages(this Entity e, Road.Components.BroadCastMessagesComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.BroadCastMessages);
        return e;
    }
    
    public static Entity WithBroken(this Entity e, Road.Components.BrokenComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.Broken);
        return e;
    }
    
    /// <summary>
    /// BuildingIdComponent lives in Road.Components.Objects, while BuildingStatusComponent below
    /// lives in Road.Components.
    /// </summary>
    public static Entity WithBuildingId(this Entity e, Road.Components.Objects.BuildingIdComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.BuildingId);
        return e;
    }
    
    public static Entity WithBuildingStatus(this Entity e, Road.Components.BuildingStatusComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.BuildingStatus);
        return e;
    }
    
    public static Entity WithBusy(this Entity e, Road.Components.BusyComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.Busy);
        return e;
    }
    
    public static Entity WithCableRenderer(this Entity e, Road.Components.CableRendererComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.CableRenderer);
        return e;
    }
    
    /// <summary>
    /// CachedWorldInstanceComponent comes from Road.Components.Effects.
    /// </summary>
    public static Entity WithCachedWorldInstance(this Entity e, Road.Components.Effects.CachedWorldInstanceComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.CachedWorldInstance);
        return e;
    }
    
    public static Entity WithCanBeAlerted(this Entity e, Road.Components.CanBeAlertedComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.CanBeAlerted);
        return e;
    }
    
    /// <summary>
    /// CanBeCut comes from Road.Components.Damage and CanBeKicked from Road.Components.Effects; the
    /// other CanBe types here are in Road.Components.
    /// </summary>
    public static Entity WithCanBeCut(this Entity e, Road.Components.Damage.CanBeCutComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.CanBeCut);
        return e;
    }
    
    public static Entity WithCanBeDeactivated(this Entity e, Road.Components.CanBeDeactivatedComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.CanBeDeactivated);
        return e;
    }
    
    public static Entity WithCanBeHarvested(this Entity e, Road.Components.CanBeHarvestedComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.CanBeHarvested);
        return e;
    }
    
    /// <summary>
    /// CanBeKicked is a separate type from DisableCanBeKicked further down, and each has its own
    /// index.
    /// </summary>
    public static Entity WithCanBeKicked(this Entity e, Road.Components.Effects.CanBeKickedComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.CanBeKicked);
        return e;
    }
    
    public static Entity WithCanBeStunned(this Entity e, Road.Components.CanBeStunnedComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.CanBeStunned);
        return e;
    }
    
    public static Entity WithCart(this Entity e, Road.Components.CartComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.Cart);
        return e;
    }
    
    public static Entity WithCheckedOnDay(this Entity e, Road.Components.CheckedOnDayComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.CheckedOnDay);
        return e;
    }
    
    public static Entity WithChest(this Entity e, Road.Components.ChestComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.Chest);
        return e;
    }
    
    public static Entity WithCinematicBorder(this Entity e, Road.Components.CinematicBorderComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.CinematicBorder);
        return e;
    }
    
    public static Entity WithCinematicTracker(this Entity e, Road.Components.CinematicTrackerComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.CinematicTracker);
        return e;
    }
    
    /// <summary>
    /// The component is stored as given; this method adds nothing to it.
    /// </summary>
    public static Entity WithClampHealthOnOne(this Entity e, Road.Components.ClampHealthOnOneComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.ClampHealthOnOne);
        return e;
    }
    
    public static Entity WithComboDisplayReceiver(this Entity e, Road.Components.ComboDisplayReceiverComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.ComboDisplayReceiver);
        return e;
    }
    
    public static Entity WithCorpse(this Entity e, Road.Components.CorpseComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.Corpse);
        return e;
    }
    
    public static Entity WithCorpseSpawnerForPossessor(this Entity e, Road.Components.CorpseSpawnerForPossessorComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.CorpseSpawnerForPossessor);
        return e;
    }
    
    /// <summary>
    /// CosmeticSpriteComponent is a Murder.Components type, yet it is filed under the
    /// NeverwayComponentTypes index, not under an index from the Murder engine.
    /// </summary>
    public static Entity WithCosmeticSprite(this Entity e, Murder.Components.CosmeticSpriteComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.CosmeticSprite);
        return e;
    }
    
    public static Entity WithCraftingItems(this Entity e, Road.Components.CraftingItemsComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.CraftingItems);
        return e;
    }
    
    /// <summary>
    /// Stores the component exactly as passed; any record of its source has to be set on the
    /// component by the caller.
    /// </summary>
    public static Entity WithCreatedFromBuff(this Entity e, Road.Components.CreatedFromBuffComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.CreatedFromBuff);
        return e;
    }
    
    /// <summary>
    /// Crop and CropComponent come from Road.Components, not from Road.Components.Harvest, where
    /// WetComponent lives.
    /// </summary>
    public static Entity WithCrop(this Entity e, Road.Components.CropComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.Crop);
        return e;
    }
    
    public static Entity WithCurrentlyPressingTracker(this Entity e, Road.Components.CurrentlyPressingTrackerComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.CurrentlyPressingTracker);
        return e;
    }
    
    public static Entity WithCustomFootstepsArea(this Entity e, Road.Components.CustomFootstepsAreaComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.CustomFootstepsArea);
        return e;
    }
    
    /// <summary>
    /// CustomInteractionOnFastTransition and CustomInteractOnButtonPress differ in wording, so
    /// their methods and indexes must not be swapped.
    /// </summary>
    public static Entity WithCustomInteractionOnFastTransition(this Entity e, Road.Components.CustomInteractionOnFastTransitionComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.CustomInteractionOnFastTransition);
        return e;
    }
    
    public static Entity WithCustomInteractOnButtonPress(this Entity e, Road.Components.CustomInteractOnButtonPressComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.CustomInteractOnButtonPress);
        return e;
    }
    
    /// <summary>
    /// DamageDealer, DamageHit and DamageReceiver each have their own index, so one entity can
    /// carry several of them through chained calls.
    /// </summary>
    public static Entity WithDamageDealer(this Entity e, Road.Components.DamageDealerComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.DamageDealer);
        return e;
    }
    
    public static Entity WithDamageHit(this Entity e, Road.Components.DamageHitComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.DamageHit);
        return e;
    }
    
    public static Entity WithDamageOnInteractionComplete(this Entity e, Road.Components.DamageOnInteractionCompleteComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.DamageOnInteractionComplete);
        return e;
    }
    
    /// <summary>
    /// DamageOverTime and DamageOverTimeRuntime below are two components with two indexes; setting
    /// one does not replace the other.
    /// </summary>
    public static Entity WithDamageOverTime(this Entity e, Road.Components.DamageOverTimeComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.DamageOverTime);
        return e;
    }
    
    public static Entity WithDamageOverTimeRuntime(this Entity e, Road.Components.DamageOverTimeRuntimeComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.DamageOverTimeRuntime);
        return e;
    }
    
    public static Entity WithDamageReceiver(this Entity e, Road.Components.DamageReceiverComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.DamageReceiver);
        return e;
    }
    
    /// <summary>
    /// Stores the DashingComponent as passed.
    /// </summary>
    public static Entity WithDashing(this Entity e, Road.Components.DashingComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.Dashing);
        return e;
    }
    
    public static Entity WithDelayedDamageCheck(this Entity e, Road.Components.DelayedDamageCheckComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.DelayedDamageCheck);
        return e;
    }
    
    /// <summary>
    /// DestroyAfterTalkTo, DestroyOnAttack and DestroyOnIlluminate are three distinct types, each
    /// set through its own method and index.
    /// </summary>
    public static Entity WithDestroyAfterTalkTo(this Entity e, Road.Components.DestroyAfterTalkToComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.DestroyAfterTalkTo);
        return e;
    }
    
    public static Entity WithDestroyOnAttack(this Entity e, Road.Components.DestroyOnAttackComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.DestroyOnAttack);
        return e;
    }
    
    public static Entity WithDestroyOnIlluminate(this Entity e, Road.Components.DestroyOnIlluminateComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.DestroyOnIlluminate);
        return e;
    }
    
    public static Entity WithDirty(this Entity e, Road.Components.DirtyComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.Dirty);
        return e;
    }
    
    /// <summary>
    /// The parameter is qualified because DisableCanBeKickedComponent is declared in the Road
    /// namespace, which this file does not import.
    /// </summary>
    public static Entity WithDisableCanBeKicked(this Entity e, Road.DisableCanBeKickedComponent component)
    {
        // Same one-line pattern as the other With methods; only the namespace of the parameter
        // type differs.
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.DisableCanBeKicked);
        return e;
    }
    
    /// <summary>
    /// DisableDropShadow, DisableInteractOnButtonPress and DisableShield use separate indexes, so
    /// each can be added on its own.
    /// </summary>
    public static Entity WithDisableDropShadow(this Entity e, Road.Components.DisableDropShadowComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.DisableDropShadow);
        return e;
    }
    
    public static Entity WithDisableInteractOnButtonPress(this Entity e, Road.Components.DisableInteractOnButtonPressComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.DisableInteractOnButtonPress);
        return e;
    }
    
    public static Entity WithDisableShield(this Entity e, Road.Components.DisableShieldComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.DisableShield);
        return e;
    }
    
    /// <summary>
    /// Disassemblable and DisassembleBlueprint differ in name and index, so a caller picks the one
    /// whose type it holds.
    /// </summary>
    public static Entity WithDisassemblable(this Entity e, Road.Components.DisassemblableComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.Disassemblable);
        return e;
    }
    
    public static Entity WithDisassembleBlueprint(this Entity e, Road.Components.DisassembleBlueprintComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.DisassembleBlueprint);
        return e;
    }
    
    /// <summary>
    /// DissolveScreenComponent comes from Road.Components.Effects.
    /// </summary>
    public static Entity WithDissolveScreen(this Entity e, Road.Components.Effects.DissolveScreenComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.DissolveScreen);
        return e;
    }
    
    public static Entity WithDistanceToDisplayHarvestBar(this Entity e, Road.Components.DistanceToDisplayHarvestBarComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.DistanceToDisplayHarvestBar);
        return e;
    }
    
    public static Entity WithDistortedArea(this Entity e, Road.Components.DistortedAreaComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.DistortedArea);
        return e;
    }
    
    /// <summary>
    /// DoNotAllowToSkipDialogue and AllowToProgressDialogue are separate components with separate
    /// indexes; adding one does not replace the other.
    /// </summary>
    public static Entity WithDoNotAllowToSkipDialogue(this Entity e, Road.Components.DoNotAllowToSkipDialogueComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.DoNotAllowToSkipDialogue);
        return e;
    }
    
    /// <summary>
    /// The last With method in this file; it returns e like the others, so it can end a chain or be
    /// followed by more calls.
    /// </summary>
    public static Entity WithDoNotFade(this Entity e, Road.Components.DoNotFadeComponent component)
    {
        e.AddOrReplaceComponent(component, NeverwayComponentTypes.DoNotFade);
        return e;
    }
}
