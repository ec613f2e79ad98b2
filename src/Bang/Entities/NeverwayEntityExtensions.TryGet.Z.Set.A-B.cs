/*
 * Extension methods on Entity that either read one optional component or attach a component to an
 * entity, so callers need not handle component type indices themselves. TryGetZoom is the only
 * reader: it checks HasZoom, then calls GetZoom. Every other method is a setter. Each component
 * type has up to three setter overloads: one with no arguments that builds a default component,
 * one that forwards constructor arguments, and one that takes a component the caller has already
 * built. Every setter calls AddOrReplaceComponent with the matching index from
 * NeverwayComponentTypes. A setter therefore needs no earlier Has check, and repeated calls on the
 * same entity are expected.
 */
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Bang.Entities
{
    public static partial class NeverwayEntityExtensions
    {
        /// <summary>
        /// Returns the entity's zoom component, or null when it has none. Callers can then test and
        /// read the component in one expression, with no separate HasZoom check of their own.
        /// </summary>
        public static Road.Components.ZoomComponent? TryGetZoom(this Entity e)
        {
            // The presence check must come before the read. GetZoom is reached only after HasZoom
            // has confirmed the component, so an entity without zoom yields null and GetZoom is
            // never called on it.
            if (!e.HasZoom())
            {
                return null;
            }

            // When HasZoom is true, the component from GetZoom is returned as a nullable value. On
            // this path the result is never null.
            return e.GetZoom();
        }

        /// <summary>
        /// Attaches a default-constructed action component. Each setter below follows this shape:
        /// build the component, then pass it with its type index from NeverwayComponentTypes. When
        /// adding a component, the index must name the same type as the component, or the value is
        /// stored under the wrong slot.
        /// </summary>
        public static void SetAction(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.Agents.ActionComponent(), NeverwayComponentTypes.Action);
        }

        /// <summary>
        /// Stores a component the caller has already built. Its fields are kept as given, with no
        /// defaults filled in here.
        /// </summary>
        public static void SetAction(this Entity e, Road.Components.Agents.ActionComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.Action);
        }

        /// <summary>
        /// Overload with no arguments. It builds the tracker with its default constructor, so no
        /// NpcId is supplied from this call.
        /// </summary>
        public static void SetActiveRoutineTracker(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.ActiveRoutineTrackerComponent(), NeverwayComponentTypes.ActiveRoutineTracker);
        }

        /// <summary>
        /// Builds the tracker from one NpcId and stores it under the ActiveRoutineTracker index. It
        /// shares that index with the other two overloads, so whichever overload is called last
        /// sets the stored tracker.
        /// </summary>
        public static void SetActiveRoutineTracker(this Entity e, Road.Core.NpcId id)
        {
            e.AddOrReplaceComponent(new Road.Components.ActiveRoutineTrackerComponent(id), NeverwayComponentTypes.ActiveRoutineTracker);
        }

        /// <summary>
        /// Stores a prebuilt tracker. This overload keeps any fields the constructor overloads
        /// above cannot set.
        /// </summary>
        public static void SetActiveRoutineTracker(this Entity e, Road.Components.ActiveRoutineTrackerComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.ActiveRoutineTracker);
        }

        /// <summary>
        /// The routine-id component has four overloads: none, routine only, routine plus dispatch
        /// time, and prebuilt. All four store under the same ActiveRoutineTrackerRoutineId index.
        /// </summary>
        public static void SetActiveRoutineTrackerRoutineId(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.ActiveRoutineTrackerRoutineIdComponent(), NeverwayComponentTypes.ActiveRoutineTrackerRoutineId);
        }

        /// <summary>
        /// Supplies only the routine string. The dispatch time is left to whatever default the
        /// one-argument constructor applies.
        /// </summary>
        public static void SetActiveRoutineTrackerRoutineId(this Entity e, string routine)
        {
            e.AddOrReplaceComponent(new Road.Components.ActiveRoutineTrackerRoutineIdComponent(routine), NeverwayComponentTypes.ActiveRoutineTrackerRoutineId);
        }

        /// <summary>
        /// dispatchedAt is a nullable DayTime and is forwarded unchanged, so passing null is
        /// allowed and reaches the component as null.
        /// </summary>
        public static void SetActiveRoutineTrackerRoutineId(this Entity e, string routine, Road.Core.DayTime? dispatchedAt)
        {
            e.AddOrReplaceComponent(new Road.Components.ActiveRoutineTrackerRoutineIdComponent(routine, dispatchedAt), NeverwayComponentTypes.ActiveRoutineTrackerRoutineId);
        }

        public static void SetActiveRoutineTrackerRoutineId(this Entity e, Road.Components.ActiveRoutineTrackerRoutineIdComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.ActiveRoutineTrackerRoutineId);
        }

        /// <summary>
        /// The adaptive palette area and mask setters take no fields here. They are either
        /// default-constructed or supplied whole, under their separate indices.
        /// </summary>
        public static void SetAdaptivePaletteArea(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.Graphics.AdaptivePaletteAreaComponent(), NeverwayComponentTypes.AdaptivePaletteArea);
        }

        public static void SetAdaptivePaletteArea(this Entity e, Road.Components.Graphics.AdaptivePaletteAreaComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.AdaptivePaletteArea);
        }

        public static void SetAdaptivePaletteMask(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.Graphics.AdaptivePaletteMaskComponent(), NeverwayComponentTypes.AdaptivePaletteMask);
        }

        public static void SetAdaptivePaletteMask(this Entity e, Road.Components.Graphics.AdaptivePaletteMaskComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.AdaptivePaletteMask);
        }

        /// <summary>
        /// The tutorial component lives in the Road.Components.Tutorials namespace. Only a default
        /// or a prebuilt instance can be set through these overloads.
        /// </summary>
        public static void SetAdvancedComboTutorial(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.Tutorials.AdvancedComboTutorialComponent(), NeverwayComponentTypes.AdvancedComboTutorial);
        }

        public static void SetAdvancedComboTutorial(this Entity e, Road.Components.Tutorials.AdvancedComboTutorialComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.AdvancedComboTutorial);
        }

        public static void SetAdvanceTimeUiShowing(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.AdvanceTimeUiShowingComponent(), NeverwayComponentTypes.AdvanceTimeUiShowing);
        }

        /// <summary>
        /// count is forwarded as given. For example, calling SetAdvanceTimeUiShowing(3) stores a
        /// component built from 3. A later SetAdvanceTimeUiShowing(1) on the same entity then goes
        /// to the same index, so the 3 no longer applies.
        /// </summary>
        public static void SetAdvanceTimeUiShowing(this Entity e, int count)
        {
            e.AddOrReplaceComponent(new Road.Components.AdvanceTimeUiShowingComponent(count), NeverwayComponentTypes.AdvanceTimeUiShowing);
        }

        public static void SetAdvanceTimeUiShowing(this Entity e, Road.Components.AdvanceTimeUiShowingComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.AdvanceTimeUiShowing);
        }

        public static void SetAffectBuildings(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.AffectBuildingsComponent(), NeverwayComponentTypes.AffectBuildings);
        }

        /// <summary>
        /// Takes an AffectBuildingsMode value. The same enum type also feeds
        /// SetAffectedBuildingsOnGrown, but each is stored under its own index, so setting one
        /// leaves the other untouched.
        /// </summary>
        public static void SetAffectBuildings(this Entity e, Road.Components.AffectBuildingsMode mode)
        {
            e.AddOrReplaceComponent(new Road.Components.AffectBuildingsComponent(mode), NeverwayComponentTypes.AffectBuildings);
        }

        public static void SetAffectBuildings(this Entity e, Road.Components.AffectBuildingsComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.AffectBuildings);
        }

        public static void SetAffectedBuildingsOnGrown(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.AffectedBuildingsOnGrownComponent(), NeverwayComponentTypes.AffectedBuildingsOnGrown);
        }

        /// <summary>
        /// Uses the AffectBuildingsMode enum, not a type of its own, and stores under the
        /// AffectedBuildingsOnGrown index.
        /// </summary>
        public static void SetAffectedBuildingsOnGrown(this Entity e, Road.Components.AffectBuildingsMode mode)
        {
            e.AddOrReplaceComponent(new Road.Components.AffectedBuildingsOnGrownComponent(mode), NeverwayComponentTypes.AffectedBuildingsOnGrown);
        }

        public static void SetAffectedBuildingsOnGrown(this Entity e, Road.Components.AffectedBuildingsOnGrownComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.AffectedBuildingsOnGrown);
        }

        public static void SetAfterMisplace(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.AfterMisplaceComponent(), NeverwayComponentTypes.AfterMisplace);
        }

        /// <summary>
        /// The tag string goes straight to the constructor, including null or an empty string. No
        /// check is made here.
        /// </summary>
        public static void SetAfterMisplace(this Entity e, string tag)
        {
            e.AddOrReplaceComponent(new Road.Components.AfterMisplaceComponent(tag), NeverwayComponentTypes.AfterMisplace);
        }

        public static void SetAfterMisplace(this Entity e, Road.Components.AfterMisplaceComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.AfterMisplace);
        }

        /// <summary>
        /// The footprints component comes from the Road.Components.Effects namespace and has no
        /// field-taking overload in this file.
        /// </summary>
        public static void SetAgentFootprints(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.Effects.AgentFootprintsComponent(), NeverwayComponentTypes.AgentFootprints);
        }

        public static void SetAgentFootprints(this Entity e, Road.Components.Effects.AgentFootprintsComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.AgentFootprints);
        }

        /// <summary>
        /// Here the overload that takes an int id is declared before the one with no arguments.
        /// Overload resolution depends only on the argument list, so declaration order does not
        /// change which overload a call binds to.
        /// </summary>
        public static void SetAiFollower(this Entity e, int id)
        {
            e.AddOrReplaceComponent(new Road.Components.AiFollowerComponent(id), NeverwayComponentTypes.AiFollower);
        }

        public static void SetAiFollower(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.AiFollowerComponent(), NeverwayComponentTypes.AiFollower);
        }

        public static void SetAiFollower(this Entity e, Road.Components.AiFollowerComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.AiFollower);
        }

        /// <summary>
        /// Takes an int id, matching the follower setter above. Both components are keyed by plain
        /// ints rather than an id type.
        /// </summary>
        public static void SetAiMaster(this Entity e, int id)
        {
            e.AddOrReplaceComponent(new Road.Components.AiMasterComponent(id), NeverwayComponentTypes.AiMaster);
        }

        public static void SetAiMaster(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.AiMasterComponent(), NeverwayComponentTypes.AiMaster);
        }

        public static void SetAiMaster(this Entity e, Road.Components.AiMasterComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.AiMaster);
        }

        /// <summary>
        /// The component type is named AiRetreat, with no Component suffix. It is used under that
        /// name, and duration is forwarded as a float.
        /// </summary>
        public static void SetAiRetreat(this Entity e, float duration)
        {
            e.AddOrReplaceComponent(new Road.Components.AiRetreat(duration), NeverwayComponentTypes.AiRetreat);
        }

        public static void SetAiRetreat(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.AiRetreat(), NeverwayComponentTypes.AiRetreat);
        }

        public static void SetAiRetreat(this Entity e, Road.Components.AiRetreat component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.AiRetreat);
        }

        /// <summary>
        /// Overload with no arguments for the death tracker. It stores a default-constructed
        /// tracker under the AllEnemiesDeathTracker index.
        /// </summary>
        public static void SetAllEnemiesDeathTracker(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.AllEnemiesDeathTrackerComponent(), NeverwayComponentTypes.AllEnemiesDeathTracker);
        }

        /// <summary>
        /// enemiesDied is an ImmutableDictionary keyed by int, and day is an int. Since the
        /// dictionary is immutable, the caller cannot change the stored contents through the
        /// reference passed in. Recording another death means building a new dictionary and calling
        /// a setter again.
        /// </summary>
        public static void SetAllEnemiesDeathTracker(this Entity e, System.Collections.Immutable.ImmutableDictionary<int, Road.Components.EnemyDeathInfoComponent> enemiesDied, int day)
        {
            e.AddOrReplaceComponent(new Road.Components.AllEnemiesDeathTrackerComponent(enemiesDied, day), NeverwayComponentTypes.AllEnemiesDeathTracker);
        }

        public static void SetAllEnemiesDeathTracker(this Entity e, Road.Components.AllEnemiesDeathTrackerComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.AllEnemiesDeathTracker);
        }

        public static void SetAllEnemiesRespawnerTracker(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.AllEnemiesRespawnerTrackerComponent(), NeverwayComponentTypes.AllEnemiesRespawnerTracker);
        }

        /// <summary>
        /// Takes an ImmutableDictionary keyed by int that holds respawnable enemy identifiers. As
        /// with the death tracker, updates are made by storing a new component rather than editing
        /// the dictionary.
        /// </summary>
        public static void SetAllEnemiesRespawnerTracker(this Entity e, System.Collections.Immutable.ImmutableDictionary<int, Road.Components.RespawnableEnemyIdentifier> enemies)
        {
            e.AddOrReplaceComponent(new Road.Components.AllEnemiesRespawnerTrackerComponent(enemies), NeverwayComponentTypes.AllEnemiesRespawnerTracker);
        }

        public static void SetAllEnemiesRespawnerTracker(this Entity e, Road.Components.AllEnemiesRespawnerTrackerComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.AllEnemiesRespawnerTracker);
        }

        /// <summary>
        /// Dialogue-progress, ambience, highlight and player-interaction animation components below
        /// are set only by default construction or as a prebuilt value.
        /// </summary>
        public static void SetAllowToProgressDialogue(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.AllowToProgressDialogueComponent(), NeverwayComponentTypes.AllowToProgressDialogue);
        }

        public static void SetAllowToProgressDialogue(this Entity e, Road.Components.AllowToProgressDialogueComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.AllowToProgressDialogue);
        }

        public static void SetAmbienceSoundInScreen(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.AmbienceSoundInScreenComponent(), NeverwayComponentTypes.AmbienceSoundInScreen);
        }

        public static void SetAmbienceSoundInScreen(this Entity e, Road.Components.AmbienceSoundInScreenComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.AmbienceSoundInScreen);
        }

        public static void SetAnimateOnHighlight(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.AnimateOnHighlightComponent(), NeverwayComponentTypes.AnimateOnHighlight);
        }

        public static void SetAnimateOnHighlight(this Entity e, Road.Components.AnimateOnHighlightComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.AnimateOnHighlight);
        }

        public static void SetAnimatePlayerOnInteraction(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.AnimatePlayerOnInteractionComponent(), NeverwayComponentTypes.AnimatePlayerOnInteraction);
        }

        public static void SetAnimatePlayerOnInteraction(this Entity e, Road.Components.AnimatePlayerOnInteractionComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.AnimatePlayerOnInteraction);
        }

        /// <summary>
        /// The component type AnimationOverloadOnInteraction has no Component suffix and comes from
        /// Road.Components.Interactions. It is stored under the matching index.
        /// </summary>
        public static void SetAnimationOverloadOnInteraction(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.Interactions.AnimationOverloadOnInteraction(), NeverwayComponentTypes.AnimationOverloadOnInteraction);
        }

        public static void SetAnimationOverloadOnInteraction(this Entity e, Road.Components.Interactions.AnimationOverloadOnInteraction component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.AnimationOverloadOnInteraction);
        }

        public static void SetAppearAndPlayInArea(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.AppearAndPlayInAreaComponent(), NeverwayComponentTypes.AppearAndPlayInArea);
        }

        public static void SetAppearAndPlayInArea(this Entity e, Road.Components.AppearAndPlayInAreaComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.AppearAndPlayInArea);
        }

        /// <summary>
        /// Passes the start and target positions as System.Numerics Vector2 values, plus the peak
        /// height and the duration, to the projectile constructor in that order. Swapping maxHeight
        /// and duration would still compile, because both are floats.
        /// </summary>
        public static void SetArchedProjectile(this Entity e, System.Numerics.Vector2 startPosition, System.Numerics.Vector2 target, float maxHeight, float duration)
        {
            e.AddOrReplaceComponent(new Road.Components.Skills.ArchedProjectileComponent(startPosition, target, maxHeight, duration), NeverwayComponentTypes.ArchedProjectile);
        }

        public static void SetArchedProjectile(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.Skills.ArchedProjectileComponent(), NeverwayComponentTypes.ArchedProjectile);
        }

        public static void SetArchedProjectile(this Entity e, Road.Components.Skills.ArchedProjectileComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.ArchedProjectile);
        }

        public static void SetArrow(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.ArrowComponent(), NeverwayComponentTypes.Arrow);
        }

        public static void SetArrow(this Entity e, Road.Components.ArrowComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.Arrow);
        }

        /// <summary>
        /// when is a float and attacker an int, both forwarded in that order. For example,
        /// SetAttackedBy(2.5f, 7) followed by SetAttackedBy(4f, 9) leaves the component built from
        /// 4f and 9 under the AttackedBy index.
        /// </summary>
        public static void SetAttackedBy(this Entity e, float when, int attacker)
        {
            e.AddOrReplaceComponent(new Road.Components.Damage.AttackedByComponent(when, attacker), NeverwayComponentTypes.AttackedBy);
        }

        public static void SetAttackedBy(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.Damage.AttackedByComponent(), NeverwayComponentTypes.AttackedBy);
        }

        public static void SetAttackedBy(this Entity e, Road.Components.Damage.AttackedByComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.AttackedBy);
        }

        /// <summary>
        /// The attack speed component can only be set with its defaults or as a whole prebuilt
        /// value.
        /// </summary>
        public static void SetAttackSpeed(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.AttackSpeedComponent(), NeverwayComponentTypes.AttackSpeed);
        }

        public static void SetAttackSpeed(this Entity e, Road.Components.AttackSpeedComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.AttackSpeed);
        }

        public static void SetBarducManager(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.BarducManagerComponent(), NeverwayComponentTypes.BarducManager);
        }

        /// <summary>
        /// Builds the manager from a BarducState taken from the Road.Barduc namespace. The state is
        /// passed to the constructor unchanged.
        /// </summary>
        public static void SetBarducManager(this Entity e, Road.Barduc.BarducState state)
        {
            e.AddOrReplaceComponent(new Road.Components.BarducManagerComponent(state), NeverwayComponentTypes.BarducManager);
        }

        public static void SetBarducManager(this Entity e, Road.Components.BarducManagerComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.BarducManager);
        }

        public static void SetBattleArea(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.BattleAreaComponent(), NeverwayComponentTypes.BattleArea);
        }

        public static void SetBattleArea(this Entity e, Road.Components.BattleAreaComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.BattleArea);
        }

        /// <summary>
        /// battleArea is an int linking the enemy to an area, forwarded as given. Nothing here
        /// checks that an entity with that number exists.
        /// </summary>
        public static void SetBattleAreaEnemy(this Entity e, int battleArea)
        {
            e.AddOrReplaceComponent(new Road.Components.BattleAreaEnemyComponent(battleArea), NeverwayComponentTypes.BattleAreaEnemy);
        }

        public static void SetBattleAreaEnemy(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.BattleAreaEnemyComponent(), NeverwayComponentTypes.BattleAreaEnemy);
        }

        public static void SetBattleAreaEnemy(this Entity e, Road.Components.BattleAreaEnemyComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.BattleAreaEnemy);
        }

        /// <summary>
        /// counter is forwarded as given, so zero and negative values reach the constructor
        /// unchanged.
        /// </summary>
        public static void SetBattleAreaRuntime(this Entity e, int counter)
        {
            e.AddOrReplaceComponent(new Road.Components.BattleAreaRuntimeComponent(counter), NeverwayComponentTypes.BattleAreaRuntime);
        }

        public static void SetBattleAreaRuntime(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.BattleAreaRuntimeComponent(), NeverwayComponentTypes.BattleAreaRuntime);
        }

        public static void SetBattleAreaRuntime(this Entity e, Road.Components.BattleAreaRuntimeComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.BattleAreaRuntime);
        }

        public static void SetBeachVandalizing(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.BeachVandalizingComponent(), NeverwayComponentTypes.BeachVandalizing);
        }

        public static void SetBeachVandalizing(this Entity e, Road.Components.BeachVandalizingComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.BeachVandalizing);
        }

        public static void SetBlockAllInteractOnButtonPress(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.BlockAllInteractOnButtonPressComponent(), NeverwayComponentTypes.BlockAllInteractOnButtonPress);
        }

        /// <summary>
        /// Takes a HashSet of ints, exceptFor, and hands it to the component constructor. HashSet
        /// is mutable, so the caller should treat the set as belonging to the component once it is
        /// passed in.
        /// </summary>
        public static void SetBlockAllInteractOnButtonPress(this Entity e, System.Collections.Generic.HashSet<int> exceptFor)
        {
            e.AddOrReplaceComponent(new Road.Components.BlockAllInteractOnButtonPressComponent(exceptFor), NeverwayComponentTypes.BlockAllInteractOnButtonPress);
        }

        public static void SetBlockAllInteractOnButtonPress(this Entity e, Road.Components.BlockAllInteractOnButtonPressComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.BlockAllInteractOnButtonPress);
        }

        public static void SetBlockCorpse(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.BlockCorpseComponent(), NeverwayComponentTypes.BlockCorpse);
        }

        public static void SetBlockCorpse(this Entity e, Road.Components.BlockCorpseComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.BlockCorpse);
        }

        /// <summary>
        /// This component type is declared in the Road.Systems namespace rather than
        /// Road.Components. It is still stored under its own NeverwayComponentTypes index.
        /// </summary>
        public static void SetBlockDialogueAdvanceOrCancel(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Systems.BlockDialogueAdvanceOrCancelComponent(), NeverwayComponentTypes.BlockDialogueAdvanceOrCancel);
        }

        public static void SetBlockDialogueAdvanceOrCancel(this Entity e, Road.Systems.BlockDialogueAdvanceOrCancelComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.BlockDialogueAdvanceOrCancel);
        }

        /// <summary>
        /// Combines a SituationComponent from the Murder.Components namespace with the speaker's
        /// int entity id. Both are forwarded in that order to the constructor.
        /// </summary>
        public static void SetBlockInteractionWithDialogue(this Entity e, Murder.Components.SituationComponent situation, int speakerEntityId)
        {
            e.AddOrReplaceComponent(new Road.Components.BlockInteractionWithDialogue(situation, speakerEntityId), NeverwayComponentTypes.BlockInteractionWithDialogue);
        }

        public static void SetBlockInteractionWithDialogue(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.BlockInteractionWithDialogue(), NeverwayComponentTypes.BlockInteractionWithDialogue);
        }

        public static void SetBlockInteractionWithDialogue(this Entity e, Road.Components.BlockInteractionWithDialogue component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.BlockInteractionWithDialogue);
        }

        public static void SetBlockPlayerDeath(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.BlockPlayerDeathComponent(), NeverwayComponentTypes.BlockPlayerDeath);
        }

        public static void SetBlockPlayerDeath(this Entity e, Road.Components.BlockPlayerDeathComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.BlockPlayerDeath);
        }

        public static void SetBlockRain(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.BlockRainComponent(), NeverwayComponentTypes.BlockRain);
        }

        public static void SetBlockRain(this Entity e, Road.Components.BlockRainComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.BlockRain);
        }

        /// <summary>
        /// Blood and blueprint-area properties follow the default-or-prebuilt pattern, with no
        /// field-taking overload.
        /// </summary>
        public static void SetBlood(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.BloodComponent(), NeverwayComponentTypes.Blood);
        }

        public static void SetBlood(this Entity e, Road.Components.BloodComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.Blood);
        }

        public static void SetBlueprintAreaProperties(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.Blueprints.BlueprintAreaPropertiesComponent(), NeverwayComponentTypes.BlueprintAreaProperties);
        }

        public static void SetBlueprintAreaProperties(this Entity e, Road.Components.Blueprints.BlueprintAreaPropertiesComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.BlueprintAreaProperties);
        }

        /// <summary>
        /// Takes two AssetRef values: wipAsset refers to a PrefabAsset, and recipe to a
        /// CraftingRecipeAsset. Their generic types differ, so passing the two in swapped order
        /// fails to compile.
        /// </summary>
        public static void SetBlueprint(this Entity e, Murder.Utilities.AssetRef<Murder.Assets.PrefabAsset> wipAsset, Murder.Utilities.AssetRef<Road.Assets.Inventory.CraftingRecipeAsset> recipe)
        {
            e.AddOrReplaceComponent(new Road.Components.BlueprintComponent(wipAsset, recipe), NeverwayComponentTypes.Blueprint);
        }

        public static void SetBlueprint(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.BlueprintComponent(), NeverwayComponentTypes.Blueprint);
        }

        public static void SetBlueprint(this Entity e, Road.Components.BlueprintComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.Blueprint);
        }

        public static void SetBoss(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.BossComponent(), NeverwayComponentTypes.Boss);
        }

        /// <summary>
        /// The name is a LocalizedString from Murder.Assets, forwarded to the boss constructor.
        /// </summary>
        public static void SetBoss(this Entity e, Murder.Assets.LocalizedString name)
        {
            e.AddOrReplaceComponent(new Road.Components.BossComponent(name), NeverwayComponentTypes.Boss);
        }

        public static void SetBoss(this Entity e, Road.Components.BossComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.Boss);
        }

        public static void SetBreakActivityId(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.BreakActivityIdComponent(), NeverwayComponentTypes.BreakActivityId);
        }

        /// <summary>
        /// Takes a BreakActivityLocationId from Road.Assets and builds the component from that
        /// single id.
        /// </summary>
        public static void SetBreakActivityId(this Entity e, Road.Assets.BreakActivityLocationId id)
        {
            e.AddOrReplaceComponent(new Road.Components.BreakActivityIdComponent(id), NeverwayComponentTypes.BreakActivityId);
        }

        public static void SetBreakActivityId(this Entity e, Road.Components.BreakActivityIdComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.BreakActivityId);
        }

        public static void SetBroadcastImminentExplosion(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.Ai.BroadcastImminentExplosionComponent(), NeverwayComponentTypes.BroadcastImminentExplosion);
        }

        public static void SetBroadcastImminentExplosion(this Entity e, Road.Components.Ai.BroadcastImminentExplosionComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.BroadcastImminentExplosion);
        }

        /// <summary>
        /// The broadcast component has four overloads: one with no arguments, two that each take
        /// one argument, and one prebuilt. All of them store under the BroadCastMessages index, so
        /// the last call decides the stored value.
        /// </summary>
        public static void SetBroadCastMessages(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.BroadCastMessagesComponent(), NeverwayComponentTypes.BroadCastMessages);
        }

        /// <summary>
        /// Overload that takes a BroadcastTo value. A call binds here only when the argument's
        /// static type is BroadcastTo.
        /// </summary>
        public static void SetBroadCastMessages(this Entity e, Road.Components.BroadcastTo broadcastTo)
        {
            e.AddOrReplaceComponent(new Road.Components.BroadCastMessagesComponent(broadcastTo), NeverwayComponentTypes.BroadCastMessages);
        }

        /// <summary>
        /// An int argument binds to this overload because it matches the parameter exactly.
        /// SetBroadCastMessages(5) therefore builds the component from target 5, not from a
        /// BroadcastTo value.
        /// </summary>
        public static void SetBroadCastMessages(this Entity e, int target)
        {
            e.AddOrReplaceComponent(new Road.Components.BroadCastMessagesComponent(target), NeverwayComponentTypes.BroadCastMessages);
        }

        public static void SetBroadCastMessages(this Entity e, Road.Components.BroadCastMessagesComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.BroadCastMessages);
        }

        /// <summary>
        /// Broken takes no data in these overloads. Setting it again on an entity that already has
        /// it goes through the same AddOrReplaceComponent call with the Broken index.
        /// </summary>
        public static void SetBroken(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.BrokenComponent(), NeverwayComponentTypes.Broken);
        }

        public static void SetBroken(this Entity e, Road.Components.BrokenComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.Broken);
        }

        /// <summary>
        /// Builds a default BuildingIdComponent from the Road.Components.Objects namespace and
        /// stores it under the BuildingId index.
        /// </summary>
        public static void SetBuildingId(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.Objects.BuildingIdComponent(), NeverwayComponentTypes.BuildingId);
        }
    }
}
