/*
 * Gives the Entity type one-line extension queries for a run of components. Each Has method, for
 * names from P to Z, asks the entity whether it carries the component whose id is stored under the
 * same name in NeverwayComponentTypes. Each TryGet method, for names from A to B, wraps a presence
 * check and a fetch, so the caller gets either the component or null. The TryGet methods rely on
 * the matching Has and Get extensions of this same static partial class and call them in that
 * order, check first and fetch second. No state is kept here, so every call reads the entity as it
 * stands at that moment.
 */
using Road.Components;
using Road.Components.Agents;
using Road.Components.Damage;
using Road.Components.Effects;
using Road.Components.Graphics;
using Road.Components.Interactions;
using Road.Components.Skills;
using Road.Components.Tutorials;
using Road.Systems;

namespace Bang.Entities;

public static partial class NeverwayEntityExtensions
{
    /// <summary>
    /// Reports presence only. The method reads none of the component's data, so an entity whose
    /// PendingItemEffect holds default values still returns true.
    /// </summary>
    public static bool HasPendingItemEffect(this Entity e)
    {
        // Every Has method here has this shape: one HasComponent call keyed by the
        // NeverwayComponentTypes entry named after the component. Adding a new check therefore
        // needs the matching entry in NeverwayComponentTypes, or this line will not compile.
        return e.HasComponent(NeverwayComponentTypes.PendingItemEffect);
    }

    public static bool HasPersistentDamageArea(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.PersistentDamageArea);
    }

    /// <summary>
    /// PersistPositionOnLoad is checked under its own id. The answer says nothing about whether any
    /// other persistence-related component is present.
    /// </summary>
    public static bool HasPersistPositionOnLoad(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.PersistPositionOnLoad);
    }

    public static bool HasPetId(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.PetId);
    }

    /// <summary>
    /// PinballActor, PinballFlipper, PinballPlayer and PinballRotation each have their own id and
    /// their own check. An entity may carry any mix of them, and no one check implies another.
    /// </summary>
    public static bool HasPinballActor(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.PinballActor);
    }

    public static bool HasPinballFlipper(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.PinballFlipper);
    }

    public static bool HasPinballPlayer(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.PinballPlayer);
    }

    public static bool HasPinballRotation(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.PinballRotation);
    }

    public static bool HasPlantTileCandidate(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.PlantTileCandidate);
    }

    public static bool HasPlayAmbienceOnRedAlertVisible(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.PlayAmbienceOnRedAlertVisible);
    }

    /// <summary>
    /// PlayAnimationOnDamage and PlayAnimationOnParentOnDeath are separate ids, so a true result
    /// from one of these two methods tells nothing about the other.
    /// </summary>
    public static bool HasPlayAnimationOnDamage(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.PlayAnimationOnDamage);
    }

    public static bool HasPlayAnimationOnParentOnDeath(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.PlayAnimationOnParentOnDeath);
    }

    /// <summary>
    /// PlayerClone and Player are looked up under different ids. An entity carrying only
    /// PlayerClone gets false from HasPlayer, so code that must treat both alike has to call both
    /// methods.
    /// </summary>
    public static bool HasPlayerClone(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.PlayerClone);
    }

    public static bool HasPlayer(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.Player);
    }

    /// <summary>
    /// Unlike its neighbours, this method is internal, so only code in the same assembly can call
    /// it. Widening its use means changing the modifier, not just adding a caller elsewhere.
    /// </summary>
    internal static bool HasPlayerInside(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.PlayerInside);
    }

    /// <summary>
    /// PlayerModifierArea and PlayerSlowdownArea below are distinct ids. Code that needs to react
    /// to either kind of area has to test both.
    /// </summary>
    public static bool HasPlayerModifierArea(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.PlayerModifierArea);
    }

    public static bool HasPlayerSlowdownArea(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.PlayerSlowdownArea);
    }

    /// <summary>
    /// PlayEventOnEmptyDialogue and PlayEventOnStartDialogue are checked independently, so an
    /// entity can report true for both, one or neither.
    /// </summary>
    public static bool HasPlayEventOnEmptyDialogue(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.PlayEventOnEmptyDialogue);
    }

    public static bool HasPlayEventOnStartDialogue(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.PlayEventOnStartDialogue);
    }

    /// <summary>
    /// PocketQuickSkill and PocketSkill are separate components here. A true result for one gives
    /// no answer about the other.
    /// </summary>
    public static bool HasPocketQuickSkill(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.PocketQuickSkill);
    }

    public static bool HasPocketSkill(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.PocketSkill);
    }

    public static bool HasPoisonArea(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.PoisonArea);
    }

    public static bool HasPopOutParticles(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.PopOutParticles);
    }

    public static bool HasPotentialInteraction(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.PotentialInteraction);
    }

    public static bool HasPrePartyDecoration(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.PrePartyDecoration);
    }

    /// <summary>
    /// Like every method in this class, this method only asks whether a PreviousNpcPosition is
    /// attached. It does not compare positions or read any stored value.
    /// </summary>
    public static bool HasPreviousNpcPosition(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.PreviousNpcPosition);
    }

    /// <summary>
    /// ProcessingItem and ProcessingItemSounds are looked up by different ids. Removing one from an
    /// entity leaves the answer for the other unchanged.
    /// </summary>
    public static bool HasProcessingItem(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.ProcessingItem);
    }

    public static bool HasProcessingItemSounds(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.ProcessingItemSounds);
    }

    public static bool HasProjectile(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.Projectile);
    }

    public static bool HasPropagateNpcId(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.PropagateNpcId);
    }

    public static bool HasPurchasable(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.Purchasable);
    }

    public static bool HasQueuePauseMenuOnResume(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.QueuePauseMenuOnResume);
    }

    public static bool HasRandomRotation(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.RandomRotation);
    }

    /// <summary>
    /// ReactedAt, ReactWithDialogue and ReactWithEvent each map to their own id. Checking one says
    /// nothing about the other two.
    /// </summary>
    public static bool HasReactedAt(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.ReactedAt);
    }

    public static bool HasReactWithDialogue(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.ReactWithDialogue);
    }

    public static bool HasReactWithEvent(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.ReactWithEvent);
    }

    public static bool HasRemoveInteractionOnSituationEmpty(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.RemoveInteractionOnSituationEmpty);
    }

    public static bool HasRenderCollidersAtTiles(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.RenderCollidersAtTiles);
    }

    public static bool HasRenderUi(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.RenderUi);
    }

    public static bool HasResistDamage(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.ResistDamage);
    }

    /// <summary>
    /// The result depends only on whether a Resources component is attached. An attached component
    /// with empty or zero contents still makes this return true.
    /// </summary>
    public static bool HasResources(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.Resources);
    }

    public static bool HasRobotSpider(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.RobotSpider);
    }

    public static bool HasRomanceChoice(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.RomanceChoice);
    }

    public static bool HasRotatable(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.Rotatable);
    }

    /// <summary>
    /// RoutineManager and RoutinePlayingId are separate ids. An entity may hold a manager with no
    /// playing id, or the reverse.
    /// </summary>
    public static bool HasRoutineManager(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.RoutineManager);
    }

    public static bool HasRoutinePlayingId(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.RoutinePlayingId);
    }

    public static bool HasRuntimeDisableInteraction(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.RuntimeDisableInteraction);
    }

    public static bool HasScenarioKind(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.ScenarioKind);
    }

    /// <summary>
    /// ScrollingOnly, ScrollingSprite, ScrollingSpriteDistance and ScrollSpeed are four distinct
    /// ids, and any combination can be present. Code needing several of them must check each one.
    /// </summary>
    public static bool HasScrollingOnly(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.ScrollingOnly);
    }

    public static bool HasScrollingSprite(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.ScrollingSprite);
    }

    public static bool HasScrollingSpriteDistance(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.ScrollingSpriteDistance);
    }

    public static bool HasScrollSpeed(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.ScrollSpeed);
    }

    public static bool HasSeasons(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.Seasons);
    }

    public static bool HasServerOff(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.ServerOff);
    }

    public static bool HasShield(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.Shield);
    }

    /// <summary>
    /// ShovelEquipped and ShovelHolder are independent checks, so holding one component does not
    /// make the other method return true.
    /// </summary>
    public static bool HasShovelEquipped(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.ShovelEquipped);
    }

    public static bool HasShovelHolder(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.ShovelHolder);
    }

    public static bool HasShowEndOfDaySummary(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.ShowEndOfDaySummary);
    }

    public static bool HasShowTodo(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.ShowTodo);
    }

    public static bool HasSilhouette(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.Silhouette);
    }

    public static bool HasSitDown(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.SitDown);
    }

    /// <summary>
    /// Skill and SkillEquipped are separate ids. Code that needs both must call both methods.
    /// </summary>
    public static bool HasSkill(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.Skill);
    }

    public static bool HasSkillEquipped(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.SkillEquipped);
    }

    public static bool HasSkipAllTalk(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.SkipAllTalk);
    }

    /// <summary>
    /// The four Skip methods that start here each test their own id. No single component answers
    /// for all of them.
    /// </summary>
    public static bool HasSkipDrawingCinematicBorder(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.SkipDrawingCinematicBorder);
    }

    public static bool HasSkipOverridingDialogue(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.SkipOverridingDialogue);
    }

    public static bool HasSkipSleeping(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.SkipSleeping);
    }

    public static bool HasSlowTransition(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.SlowTransition);
    }

    /// <summary>
    /// SpawnBurst, Spawner and SpawnerOnDayTime are separate components. HasSpawner is false for an
    /// entity that carries only SpawnerOnDayTime.
    /// </summary>
    public static bool HasSpawnBurst(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.SpawnBurst);
    }

    public static bool HasSpawner(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.Spawner);
    }

    public static bool HasSpawnerOnDayTime(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.SpawnerOnDayTime);
    }

    public static bool HasSpeechBubbleKind(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.SpeechBubbleKind);
    }

    public static bool HasSpeechBubbleTracker(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.SpeechBubbleTracker);
    }

    public static bool HasSpooky(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.Spooky);
    }

    public static bool HasSpriteDropShadow(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.SpriteDropShadow);
    }

    public static bool HasStaminaOnCooldown(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.StaminaOnCooldown);
    }

    public static bool HasStopDayTime(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.StopDayTime);
    }

    public static bool HasStopPauseOrInteractions(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.StopPauseOrInteractions);
    }

    /// <summary>
    /// StopSelectedSkills and StopSkills below are checked under different ids, so neither implies
    /// the other. Code blocking skills in either case must test both.
    /// </summary>
    public static bool HasStopSelectedSkills(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.StopSelectedSkills);
    }

    public static bool HasStopSkills(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.StopSkills);
    }

    /// <summary>
    /// Stun and StunResistance are independent. An entity can carry resistance without being
    /// stunned, and each method reports only its own component.
    /// </summary>
    public static bool HasStun(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.Stun);
    }

    public static bool HasStunResistance(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.StunResistance);
    }

    /// <summary>
    /// Sword, SwordDialogueTrigger and SwordSkill are three distinct ids, checked one per method.
    /// </summary>
    public static bool HasSword(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.Sword);
    }

    public static bool HasSwordDialogueTrigger(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.SwordDialogueTrigger);
    }

    public static bool HasSwordSkill(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.SwordSkill);
    }

    public static bool HasTakingDamage(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.TakingDamage);
    }

    public static bool HasTeleport(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.Teleport);
    }

    public static bool HasTeleporterId(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.TeleporterId);
    }

    public static bool HasTemporaryInvulnerability(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.TemporaryInvulnerability);
    }

    public static bool HasThreat(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.Threat);
    }

    public static bool HasTimeSlotChangeTracker(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.TimeSlotChangeTracker);
    }

    public static bool HasToggleDoor(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.ToggleDoor);
    }

    /// <summary>
    /// The answer only reports that a TotalHarvestAccumulated component is attached. An attached
    /// component whose total is zero still gives true.
    /// </summary>
    public static bool HasTotalHarvestAccumulated(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.TotalHarvestAccumulated);
    }

    public static bool HasTrackItemsNearby(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.TrackItemsNearby);
    }

    /// <summary>
    /// TrackItemsNearbyEditor has its own id, apart from TrackItemsNearby. An entity with only the
    /// editor component returns false from HasTrackItemsNearby.
    /// </summary>
    public static bool HasTrackItemsNearbyEditor(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.TrackItemsNearbyEditor);
    }

    public static bool HasTraining(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.Training);
    }

    /// <summary>
    /// TrainingCorrupted and Training are separate ids. A corrupted entity reports true here
    /// whether or not it also carries Training.
    /// </summary>
    public static bool HasTrainingCorrupted(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.TrainingCorrupted);
    }

    /// <summary>
    /// TransitionArea, TransitionLastArea and TransitionTexture are each checked alone. Code that
    /// needs several of them has to call several of these methods.
    /// </summary>
    public static bool HasTransitionArea(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.TransitionArea);
    }

    public static bool HasTransitionLastArea(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.TransitionLastArea);
    }

    public static bool HasTransitionTexture(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.TransitionTexture);
    }

    public static bool HasTrash(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.Trash);
    }

    public static bool HasTriggerAfterDays(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.TriggerAfterDays);
    }

    public static bool HasTriggerOnHarvestComplete(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.TriggerOnHarvestComplete);
    }

    public static bool HasTutorialWatcher(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.TutorialWatcher);
    }

    public static bool HasTv(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.Tv);
    }

    public static bool HasUiOffset(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.UiOffset);
    }

    public static bool HasUnderAttackHistory(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.UnderAttackHistory);
    }

    public static bool HasUnfoldBuff(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.UnfoldBuff);
    }

    public static bool HasVirus(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.Virus);
    }

    public static bool HasWaitForSecondsBefore(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.WaitForSecondsBefore);
    }

    public static bool HasWaitingForQuest(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.WaitingForQuest);
    }

    public static bool HasWalkToInteract(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.WalkToInteract);
    }

    /// <summary>
    /// WasInInteractionRange, WasInteracted and WasKicked are separate components. Each method
    /// answers only for its own.
    /// </summary>
    public static bool HasWasInInteractionRange(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.WasInInteractionRange);
    }

    public static bool HasWasInteracted(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.WasInteracted);
    }

    public static bool HasWasKicked(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.WasKicked);
    }

    public static bool HasWavyMovement(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.WavyMovement);
    }

    public static bool HasWeight(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.Weight);
    }

    /// <summary>
    /// Wet and WetModifier are distinct ids. An entity can carry a modifier while HasWet is false.
    /// </summary>
    public static bool HasWet(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.Wet);
    }

    public static bool HasWetModifier(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.WetModifier);
    }

    public static bool HasWorkbenchId(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.WorkbenchId);
    }

    public static bool HasWorkbenchNotificationTracker(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.WorkbenchNotificationTracker);
    }

    public static bool HasWorldCustomPalette(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.WorldCustomPalette);
    }

    /// <summary>
    /// Last of the Has methods in this class. The TryGet methods below reuse the same presence
    /// idea, through their own Has calls.
    /// </summary>
    public static bool HasZoom(this Entity e)
    {
        return e.HasComponent(NeverwayComponentTypes.Zoom);
    }

    /// <summary>
    /// Returns null when the entity lacks the component, or the component itself when it has one. A
    /// caller can test and bind in one step with `if (e.TryGetAction() is { } action)`, and the
    /// same works for every TryGet method here.
    /// </summary>
    public static ActionComponent? TryGetAction(this Entity e)
    {
        // The presence check runs first, so GetAction is only asked for a component the entity
        // carries. That is the whole difference between the Try form and calling Get directly.
        if (!e.HasAction())
        {
            return null;
        }
        // This path queries the entity twice, once in HasAction and once here. A caller that has
        // already confirmed presence can call GetAction directly and save the first lookup.
        return e.GetAction();
    }

    public static ActiveRoutineTrackerComponent? TryGetActiveRoutineTracker(this Entity e)
    {
        if (!e.HasActiveRoutineTracker())
        {
            return null;
        }
        return e.GetActiveRoutineTracker();
    }

    /// <summary>
    /// This component is not the same as ActiveRoutineTracker above. Each TryGet checks and fetches
    /// only its own component, so one returning null says nothing about the other.
    /// </summary>
    public static ActiveRoutineTrackerRoutineIdComponent? TryGetActiveRoutineTrackerRoutineId(this Entity e)
    {
        if (!e.HasActiveRoutineTrackerRoutineId())
        {
            return null;
        }
        return e.GetActiveRoutineTrackerRoutineId();
    }

    public static AdaptivePaletteAreaComponent? TryGetAdaptivePaletteArea(this Entity e)
    {
        if (!e.HasAdaptivePaletteArea())
        {
            return null;
        }
        return e.GetAdaptivePaletteArea();
    }

    /// <summary>
    /// AdaptivePaletteArea and AdaptivePaletteMask go through separate checks. Getting a component
    /// back from one does not guarantee the other is non-null.
    /// </summary>
    public static AdaptivePaletteMaskComponent? TryGetAdaptivePaletteMask(this Entity e)
    {
        if (!e.HasAdaptivePaletteMask())
        {
            return null;
        }
        return e.GetAdaptivePaletteMask();
    }

    public static AdvancedComboTutorialComponent? TryGetAdvancedComboTutorial(this Entity e)
    {
        if (!e.HasAdvancedComboTutorial())
        {
            return null;
        }
        return e.GetAdvancedComboTutorial();
    }

    public static AdvanceTimeUiShowingComponent? TryGetAdvanceTimeUiShowing(this Entity e)
    {
        if (!e.HasAdvanceTimeUiShowing())
        {
            return null;
        }
        return e.GetAdvanceTimeUiShowing();
    }

    public static AffectBuildingsComponent? TryGetAffectBuildings(this Entity e)
    {
        if (!e.HasAffectBuildings())
        {
            return null;
        }
        return e.GetAffectBuildings();
    }

    /// <summary>
    /// TryGetAffectBuildings and this method use different Has and Get pairs, even though the names
    /// share a stem. Each may return null on its own.
    /// </summary>
    public static AffectedBuildingsOnGrownComponent? TryGetAffectedBuildingsOnGrown(this Entity e)
    {
        if (!e.HasAffectedBuildingsOnGrown())
        {
            return null;
        }
        return e.GetAffectedBuildingsOnGrown();
    }

    public static AfterMisplaceComponent? TryGetAfterMisplace(this Entity e)
    {
        if (!e.HasAfterMisplace())
        {
            return null;
        }
        return e.GetAfterMisplace();
    }

    public static AgentFootprintsComponent? TryGetAgentFootprints(this Entity e)
    {
        if (!e.HasAgentFootprints())
        {
            return null;
        }
        return e.GetAgentFootprints();
    }

    /// <summary>
    /// AiFollower and AiMaster are fetched independently. Callers that pair them must handle null
    /// from either one.
    /// </summary>
    public static AiFollowerComponent? TryGetAiFollower(this Entity e)
    {
        if (!e.HasAiFollower())
        {
            return null;
        }
        return e.GetAiFollower();
    }

    public static AiMasterComponent? TryGetAiMaster(this Entity e)
    {
        if (!e.HasAiMaster())
        {
            return null;
        }
        return e.GetAiMaster();
    }

    /// <summary>
    /// The return type is AiRetreat, not a name ending in Component like its neighbours. The method
    /// still follows the same check then fetch path and returns null when HasAiRetreat is false.
    /// </summary>
    public static AiRetreat? TryGetAiRetreat(this Entity e)
    {
        if (!e.HasAiRetreat())
        {
            return null;
        }
        return e.GetAiRetreat();
    }

    /// <summary>
    /// AllEnemiesDeathTracker and AllEnemiesRespawnerTracker are distinct components. A null from
    /// one does not mean the other is missing.
    /// </summary>
    public static AllEnemiesDeathTrackerComponent? TryGetAllEnemiesDeathTracker(this Entity e)
    {
        if (!e.HasAllEnemiesDeathTracker())
        {
            return null;
        }
        return e.GetAllEnemiesDeathTracker();
    }

    public static AllEnemiesRespawnerTrackerComponent? TryGetAllEnemiesRespawnerTracker(this Entity e)
    {
        if (!e.HasAllEnemiesRespawnerTracker())
        {
            return null;
        }
        return e.GetAllEnemiesRespawnerTracker();
    }

    public static AllowToProgressDialogueComponent? TryGetAllowToProgressDialogue(this Entity e)
    {
        if (!e.HasAllowToProgressDialogue())
        {
            return null;
        }
        return e.GetAllowToProgressDialogue();
    }

    public static AmbienceSoundInScreenComponent? TryGetAmbienceSoundInScreen(this Entity e)
    {
        if (!e.HasAmbienceSoundInScreen())
        {
            return null;
        }
        return e.GetAmbienceSoundInScreen();
    }

    public static AnimateOnHighlightComponent? TryGetAnimateOnHighlight(this Entity e)
    {
        if (!e.HasAnimateOnHighlight())
        {
            return null;
        }
        return e.GetAnimateOnHighlight();
    }

    public static AnimatePlayerOnInteractionComponent? TryGetAnimatePlayerOnInteraction(this Entity e)
    {
        if (!e.HasAnimatePlayerOnInteraction())
        {
            return null;
        }
        return e.GetAnimatePlayerOnInteraction();
    }

    /// <summary>
    /// The return type is AnimationOverloadOnInteraction, without the Component suffix. The path is
    /// the same: null when HasAnimationOverloadOnInteraction is false, otherwise the value from
    /// GetAnimationOverloadOnInteraction.
    /// </summary>
    public static AnimationOverloadOnInteraction? TryGetAnimationOverloadOnInteraction(this Entity e)
    {
        if (!e.HasAnimationOverloadOnInteraction())
        {
            return null;
        }
        return e.GetAnimationOverloadOnInteraction();
    }

    public static AppearAndPlayInAreaComponent? TryGetAppearAndPlayInArea(this Entity e)
    {
        if (!e.HasAppearAndPlayInArea())
        {
            return null;
        }
        return e.GetAppearAndPlayInArea();
    }

    /// <summary>
    /// ArchedProjectile has its own check here. An entity that HasProjectile reports true for can
    /// still get null from this method if it lacks ArchedProjectileComponent.
    /// </summary>
    public static ArchedProjectileComponent? TryGetArchedProjectile(this Entity e)
    {
        if (!e.HasArchedProjectile())
        {
            return null;
        }
        return e.GetArchedProjectile();
    }

    public static ArrowComponent? TryGetArrow(this Entity e)
    {
        if (!e.HasArrow())
        {
            return null;
        }
        return e.GetArrow();
    }

    public static AttackedByComponent? TryGetAttackedBy(this Entity e)
    {
        if (!e.HasAttackedBy())
        {
            return null;
        }
        return e.GetAttackedBy();
    }

    public static AttackSpeedComponent? TryGetAttackSpeed(this Entity e)
    {
        if (!e.HasAttackSpeed())
        {
            return null;
        }
        return e.GetAttackSpeed();
    }

    /// <summary>
    /// Returns null unless HasBarducManager is true. Only then is GetBarducManager called.
    /// </summary>
    public static BarducManagerComponent? TryGetBarducManager(this Entity e)
    {
        if (!e.HasBarducManager())
        {
            return null;
        }
        return e.GetBarducManager();
    }

    /// <summary>
    /// BattleArea, BattleAreaEnemy and BattleAreaRuntime are three separate components, each with
    /// its own TryGet. Code that needs the area together with its runtime data must check both
    /// results for null.
    /// </summary>
    public static BattleAreaComponent? TryGetBattleArea(this Entity e)
    {
        if (!e.HasBattleArea())
        {
            return null;
        }
        return e.GetBattleArea();
    }

    public static BattleAreaEnemyComponent? TryGetBattleAreaEnemy(this Entity e)
    {
        if (!e.HasBattleAreaEnemy())
        {
            return null;
        }
        return e.GetBattleAreaEnemy();
    }

    public static BattleAreaRuntimeComponent? TryGetBattleAreaRuntime(this Entity e)
    {
        if (!e.HasBattleAreaRuntime())
        {
            return null;
        }
        return e.GetBattleAreaRuntime();
    }

    public static BeachVandalizingComponent? TryGetBeachVandalizing(this Entity e)
    {
        if (!e.HasBeachVandalizing())
        {
            return null;
        }
        return e.GetBeachVandalizing();
    }

    public static BlockAllInteractOnButtonPressComponent? TryGetBlockAllInteractOnButtonPress(this Entity e)
    {
        if (!e.HasBlockAllInteractOnButtonPress())
        {
            return null;
        }
        return e.GetBlockAllInteractOnButtonPress();
    }

    /// <summary>
    /// The method follows the same null-or-component rule as the rest. Here null means the entity
    /// has no BlockCorpseComponent.
    /// </summary>
    public static BlockCorpseComponent? TryGetBlockCorpse(this Entity e)
    {
        if (!e.HasBlockCorpse())
        {
            return null;
        }
        return e.GetBlockCorpse();
    }

    public static BlockDialogueAdvanceOrCancelComponent? TryGetBlockDialogueAdvanceOrCancel(this Entity e)
    {
        if (!e.HasBlockDialogueAdvanceOrCancel())
        {
            return null;
        }
        return e.GetBlockDialogueAdvanceOrCancel();
    }

    /// <summary>
    /// The return type is BlockInteractionWithDialogue, with no Component suffix. The method still
    /// returns null whenever HasBlockInteractionWithDialogue is false.
    /// </summary>
    public static BlockInteractionWithDialogue? TryGetBlockInteractionWithDialogue(this Entity e)
    {
        if (!e.HasBlockInteractionWithDialogue())
        {
            return null;
        }
        return e.GetBlockInteractionWithDialogue();
    }

    public static BlockPlayerDeathComponent? TryGetBlockPlayerDeath(this Entity e)
    {
        if (!e.HasBlockPlayerDeath())
        {
            return null;
        }
        return e.GetBlockPlayerDeath();
    }

    public static BlockRainComponent? TryGetBlockRain(this Entity e)
    {
        if (!e.HasBlockRain())
        {
            return null;
        }
        return e.GetBlockRain();
    }

    /// <summary>
    /// Last TryGet in this class, with the same two steps as the others: presence check first,
    /// fetch only when it passes.
    /// </summary>
    public static BloodComponent? TryGetBlood(this Entity e)
    {
        if (!e.HasBlood())
        {
            return null;
        }
        return e.GetBlood();
    }
}
