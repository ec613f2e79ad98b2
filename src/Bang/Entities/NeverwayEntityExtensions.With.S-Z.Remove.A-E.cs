using Bang.Entities;
using Road.Components.Harvest;
using Road.Components.Characters;
using Road.Components.Effects;
using Road.Components.Enemies;
using Road.Components.Ai;
using Road.Components.Ui;
using Road.Components.Dialogues;
using Road.Components.Damage;

namespace Bang.Entities
{
    public static partial class NeverwayEntityExtensions
    {
        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.Effects.SlowTransitionComponent"/> to this entity.
        /// </summary>
        public static Entity WithSlowTransition(this Entity e, Road.Components.Effects.SlowTransitionComponent component)
        {
            // The component type index is passed explicitly instead of being looked up from the
            // component's type, so each helper must pair its component with the matching
            // NeverwayComponentTypes entry. A mismatched pair would store the data under another
            // component's slot.
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.SlowTransition);
            // Returning the same entity lets callers chain several With calls on one entity in a
            // single expression.
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.SpawnBurstComponent"/> to this entity.
        /// </summary>
        public static Entity WithSpawnBurst(this Entity e, Road.Components.SpawnBurstComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.SpawnBurst);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.SpawnerComponent"/> to this entity.
        /// </summary>
        public static Entity WithSpawner(this Entity e, Road.Components.SpawnerComponent component)
        {
            // Calling this again on an entity that already has a spawner replaces the stored value
            // rather than adding a second one, because each type index holds at most one
            // component.
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.Spawner);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.SpawnerOnDayTimeComponent"/> to this entity.
        /// </summary>
        public static Entity WithSpawnerOnDayTime(this Entity e, Road.Components.SpawnerOnDayTimeComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.SpawnerOnDayTime);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.SpeechBubbleKindComponent"/> to this entity.
        /// </summary>
        public static Entity WithSpeechBubbleKind(this Entity e, Road.Components.SpeechBubbleKindComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.SpeechBubbleKind);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.Characters.SpeechBubbleTrackerComponent"/> to this entity.
        /// </summary>
        public static Entity WithSpeechBubbleTracker(this Entity e, Road.Components.Characters.SpeechBubbleTrackerComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.SpeechBubbleTracker);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.SpookyComponent"/> to this entity.
        /// </summary>
        public static Entity WithSpooky(this Entity e, Road.Components.SpookyComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.Spooky);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.Graphics.SpriteDropShadowComponent"/> to this entity.
        /// </summary>
        public static Entity WithSpriteDropShadow(this Entity e, Road.Components.Graphics.SpriteDropShadowComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.SpriteDropShadow);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.StaminaOnCooldownComponent"/> to this entity.
        /// </summary>
        public static Entity WithStaminaOnCooldown(this Entity e, Road.Components.StaminaOnCooldownComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.StaminaOnCooldown);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.StopDayTimeComponent"/> to this entity.
        /// </summary>
        public static Entity WithStopDayTime(this Entity e, Road.Components.StopDayTimeComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.StopDayTime);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.StopPauseOrInteractionsComponent"/> to this entity.
        /// </summary>
        public static Entity WithStopPauseOrInteractions(this Entity e, Road.Components.StopPauseOrInteractionsComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.StopPauseOrInteractions);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.StopSelectedSkillsComponent"/> to this entity.
        /// </summary>
        public static Entity WithStopSelectedSkills(this Entity e, Road.Components.StopSelectedSkillsComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.StopSelectedSkills);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.StopSkillsComponent"/> to this entity.
        /// </summary>
        public static Entity WithStopSkills(this Entity e, Road.Components.StopSkillsComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.StopSkills);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.StunComponent"/> to this entity.
        /// </summary>
        public static Entity WithStun(this Entity e, Road.Components.StunComponent component)
        {
            // Re-applying a stun goes through the same add-or-replace path, so the newest
            // StunComponent value overwrites the previous one.
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.Stun);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.Ai.StunResistanceComponent"/> to this entity.
        /// </summary>
        public static Entity WithStunResistance(this Entity e, Road.Components.Ai.StunResistanceComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.StunResistance);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.Dialogues.SwordComponent"/> to this entity.
        /// </summary>
        public static Entity WithSword(this Entity e, Road.Components.Dialogues.SwordComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.Sword);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.Dialogues.SwordDialogueTriggerComponent"/> to this entity.
        /// </summary>
        public static Entity WithSwordDialogueTrigger(this Entity e, Road.Components.Dialogues.SwordDialogueTriggerComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.SwordDialogueTrigger);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.SwordSkillComponent"/> to this entity.
        /// </summary>
        public static Entity WithSwordSkill(this Entity e, Road.Components.SwordSkillComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.SwordSkill);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.TakingDamageComponent"/> to this entity.
        /// </summary>
        public static Entity WithTakingDamage(this Entity e, Road.Components.TakingDamageComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.TakingDamage);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.TeleportComponent"/> to this entity.
        /// </summary>
        public static Entity WithTeleport(this Entity e, Road.Components.TeleportComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.Teleport);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.TeleporterIdComponent"/> to this entity.
        /// </summary>
        public static Entity WithTeleporterId(this Entity e, Road.Components.TeleporterIdComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.TeleporterId);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.TemporaryInvulnerabilityComponent"/> to this entity.
        /// </summary>
        public static Entity WithTemporaryInvulnerability(this Entity e, Road.Components.TemporaryInvulnerabilityComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.TemporaryInvulnerability);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.ThreatComponent"/> to this entity.
        /// </summary>
        public static Entity WithThreat(this Entity e, Road.Components.ThreatComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.Threat);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.TimeSlotChangeTrackerComponent"/> to this entity.
        /// </summary>
        public static Entity WithTimeSlotChangeTracker(this Entity e, Road.Components.TimeSlotChangeTrackerComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.TimeSlotChangeTracker);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.ToggleDoorComponent"/> to this entity.
        /// </summary>
        public static Entity WithToggleDoor(this Entity e, Road.Components.ToggleDoorComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.ToggleDoor);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.TotalHarvestAccumulatedComponent"/> to this entity.
        /// </summary>
        public static Entity WithTotalHarvestAccumulated(this Entity e, Road.Components.TotalHarvestAccumulatedComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.TotalHarvestAccumulated);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.TrackItemsNearbyComponent"/> to this entity.
        /// </summary>
        public static Entity WithTrackItemsNearby(this Entity e, Road.Components.TrackItemsNearbyComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.TrackItemsNearby);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.TrackItemsNearbyEditorComponent"/> to this entity.
        /// </summary>
        public static Entity WithTrackItemsNearbyEditor(this Entity e, Road.Components.TrackItemsNearbyEditorComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.TrackItemsNearbyEditor);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.TrainingComponent"/> to this entity.
        /// </summary>
        public static Entity WithTraining(this Entity e, Road.Components.TrainingComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.Training);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.TrainingCorruptedComponent"/> to this entity.
        /// </summary>
        public static Entity WithTrainingCorrupted(this Entity e, Road.Components.TrainingCorruptedComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.TrainingCorrupted);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.TransitionAreaComponent"/> to this entity.
        /// </summary>
        public static Entity WithTransitionArea(this Entity e, Road.Components.TransitionAreaComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.TransitionArea);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.TransitionLastAreaComponent"/> to this entity.
        /// </summary>
        public static Entity WithTransitionLastArea(this Entity e, Road.Components.TransitionLastAreaComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.TransitionLastArea);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Murder.Components.TransitionTextureComponent"/> to this entity.
        /// </summary>
        public static Entity WithTransitionTexture(this Entity e, Murder.Components.TransitionTextureComponent component)
        {
            // This component lives in the Murder namespace but is still keyed by a
            // NeverwayComponentTypes index, so its slot comes from this project's type table and
            // not from the engine's.
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.TransitionTexture);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.TrashComponent"/> to this entity.
        /// </summary>
        public static Entity WithTrash(this Entity e, Road.Components.TrashComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.Trash);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.TriggerAfterDaysComponent"/> to this entity.
        /// </summary>
        public static Entity WithTriggerAfterDays(this Entity e, Road.Components.TriggerAfterDaysComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.TriggerAfterDays);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Interactions.TriggerOnHarvestCompleteComponent"/> to this entity.
        /// </summary>
        public static Entity WithTriggerOnHarvestComplete(this Entity e, Road.Interactions.TriggerOnHarvestCompleteComponent component)
        {
            // This component comes from the Road.Interactions namespace, yet it is keyed through
            // the same NeverwayComponentTypes table as the Road.Components types.
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.TriggerOnHarvestComplete);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.TutorialWatcherComponent"/> to this entity.
        /// </summary>
        public static Entity WithTutorialWatcher(this Entity e, Road.Components.TutorialWatcherComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.TutorialWatcher);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.TvComponent"/> to this entity.
        /// </summary>
        public static Entity WithTv(this Entity e, Road.Components.TvComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.Tv);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.Harvest.UiOffsetComponent"/> to this entity.
        /// </summary>
        public static Entity WithUiOffset(this Entity e, Road.Components.Harvest.UiOffsetComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.UiOffset);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.Enemies.UnderAttackHistoryComponent"/> to this entity.
        /// </summary>
        public static Entity WithUnderAttackHistory(this Entity e, Road.Components.Enemies.UnderAttackHistoryComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.UnderAttackHistory);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.Ui.UnfoldBuffComponent"/> to this entity.
        /// </summary>
        public static Entity WithUnfoldBuff(this Entity e, Road.Components.Ui.UnfoldBuffComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.UnfoldBuff);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.Damage.VirusComponent"/> to this entity.
        /// </summary>
        public static Entity WithVirus(this Entity e, Road.Components.Damage.VirusComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.Virus);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.WaitForSecondsBeforeComponent"/> to this entity.
        /// </summary>
        public static Entity WithWaitForSecondsBefore(this Entity e, Road.Components.WaitForSecondsBeforeComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.WaitForSecondsBefore);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.Characters.WaitingForQuestComponent"/> to this entity.
        /// </summary>
        public static Entity WithWaitingForQuest(this Entity e, Road.Components.Characters.WaitingForQuestComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.WaitingForQuest);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.WalkToInteractComponent"/> to this entity.
        /// </summary>
        public static Entity WithWalkToInteract(this Entity e, Road.Components.WalkToInteractComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.WalkToInteract);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.WasInInteractionRangeComponent"/> to this entity.
        /// </summary>
        public static Entity WithWasInInteractionRange(this Entity e, Road.Components.WasInInteractionRangeComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.WasInInteractionRange);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.WasInteractedComponent"/> to this entity.
        /// </summary>
        public static Entity WithWasInteracted(this Entity e, Road.Components.WasInteractedComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.WasInteracted);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.WasKickedComponent"/> to this entity.
        /// </summary>
        public static Entity WithWasKicked(this Entity e, Road.Components.WasKickedComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.WasKicked);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.WavyMovementComponent"/> to this entity.
        /// </summary>
        public static Entity WithWavyMovement(this Entity e, Road.Components.WavyMovementComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.WavyMovement);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.WeightComponent"/> to this entity.
        /// </summary>
        public static Entity WithWeight(this Entity e, Road.Components.WeightComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.Weight);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.Harvest.WetComponent"/> to this entity.
        /// </summary>
        public static Entity WithWet(this Entity e, Road.Components.Harvest.WetComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.Wet);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.WetModifierComponent"/> to this entity.
        /// </summary>
        public static Entity WithWetModifier(this Entity e, Road.Components.WetModifierComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.WetModifier);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.WorkbenchIdComponent"/> to this entity.
        /// </summary>
        public static Entity WithWorkbenchId(this Entity e, Road.Components.WorkbenchIdComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.WorkbenchId);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.WorkbenchNotificationTrackerComponent"/> to this entity.
        /// </summary>
        public static Entity WithWorkbenchNotificationTracker(this Entity e, Road.Components.WorkbenchNotificationTrackerComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.WorkbenchNotificationTracker);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.Effects.WorldCustomPaletteComponent"/> to this entity.
        /// </summary>
        public static Entity WithWorldCustomPalette(this Entity e, Road.Components.Effects.WorldCustomPaletteComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.WorldCustomPalette);
            return e;
        }

        /// <summary>
        /// Adds a or changes the <see cref="Road.Components.ZoomComponent"/> to this entity.
        /// </summary>
        public static Entity WithZoom(this Entity e, Road.Components.ZoomComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.Zoom);
            return e;
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Harvest.ActionComponent"/> on the entity.
        /// </summary>
        public static bool RemoveAction(this Entity e)
        {
            // The bool from RemoveComponent is returned unchanged. Callers can use it to tell
            // whether the entity actually held an ActionComponent, and treat false as nothing
            // removed.
            return e.RemoveComponent(NeverwayComponentTypes.Action);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Characters.ActiveRoutineTrackerComponent"/> on the entity.
        /// </summary>
        public static bool RemoveActiveRoutineTracker(this Entity e)
        {
            // Removal is looked up by type index only, so no component instance is needed to call
            // this.
            return e.RemoveComponent(NeverwayComponentTypes.ActiveRoutineTracker);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Characters.ActiveRoutineTrackerRoutineIdComponent"/> on the entity.
        /// </summary>
        public static bool RemoveActiveRoutineTrackerRoutineId(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.ActiveRoutineTrackerRoutineId);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Effects.AdaptivePaletteAreaComponent"/> on the entity.
        /// </summary>
        public static bool RemoveAdaptivePaletteArea(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.AdaptivePaletteArea);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Effects.AdaptivePaletteMaskComponent"/> on the entity.
        /// </summary>
        public static bool RemoveAdaptivePaletteMask(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.AdaptivePaletteMask);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Dialogues.AdvancedComboTutorialComponent"/> on the entity.
        /// </summary>
        public static bool RemoveAdvancedComboTutorial(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.AdvancedComboTutorial);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.AdvanceTimeUiShowingComponent"/> on the entity.
        /// </summary>
        public static bool RemoveAdvanceTimeUiShowing(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.AdvanceTimeUiShowing);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Bombs.AffectBuildingsComponent"/> on the entity.
        /// </summary>
        public static bool RemoveAffectBuildings(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.AffectBuildings);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Bombs.AffectedBuildingsOnGrownComponent"/> on the entity.
        /// </summary>
        public static bool RemoveAffectedBuildingsOnGrown(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.AffectedBuildingsOnGrown);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.AfterMisplaceComponent"/> on the entity.
        /// </summary>
        public static bool RemoveAfterMisplace(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.AfterMisplace);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Graphics.AgentFootprintsComponent"/> on the entity.
        /// </summary>
        public static bool RemoveAgentFootprints(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.AgentFootprints);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Ai.AiFollowerComponent"/> on the entity.
        /// </summary>
        public static bool RemoveAiFollower(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.AiFollower);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Ai.AiMasterComponent"/> on the entity.
        /// </summary>
        public static bool RemoveAiMaster(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.AiMaster);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Ai.AiRetreatComponent"/> on the entity.
        /// </summary>
        public static bool RemoveAiRetreat(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.AiRetreat);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Enemies.AllEnemiesDeathTrackerComponent"/> on the entity.
        /// </summary>
        public static bool RemoveAllEnemiesDeathTracker(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.AllEnemiesDeathTracker);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Enemies.AllEnemiesRespawnerTrackerComponent"/> on the entity.
        /// </summary>
        public static bool RemoveAllEnemiesRespawnerTracker(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.AllEnemiesRespawnerTracker);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.AllowToProgressDialogueComponent"/> on the entity.
        /// </summary>
        public static bool RemoveAllowToProgressDialogue(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.AllowToProgressDialogue);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Audio.AmbienceSoundInScreenComponent"/> on the entity.
        /// </summary>
        public static bool RemoveAmbienceSoundInScreen(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.AmbienceSoundInScreen);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Interactions.AnimateOnHighlightComponent"/> on the entity.
        /// </summary>
        public static bool RemoveAnimateOnHighlight(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.AnimateOnHighlight);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Interactions.AnimatePlayerOnInteractionComponent"/> on the entity.
        /// </summary>
        public static bool RemoveAnimatePlayerOnInteraction(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.AnimatePlayerOnInteraction);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Interactions.AnimationOverloadOnInteractionComponent"/> on the entity.
        /// </summary>
        public static bool RemoveAnimationOverloadOnInteraction(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.AnimationOverloadOnInteraction);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.AppearAndPlayInAreaComponent"/> on the entity.
        /// </summary>
        public static bool RemoveAppearAndPlayInArea(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.AppearAndPlayInArea);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Projectiles.ArchedProjectileComponent"/> on the entity.
        /// </summary>
        public static bool RemoveArchedProjectile(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.ArchedProjectile);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Traps.ArrowComponent"/> on the entity.
        /// </summary>
        public static bool RemoveArrow(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.Arrow);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.AttackedByComponent"/> on the entity.
        /// </summary>
        public static bool RemoveAttackedBy(this Entity e)
        {
            // A caller that removes and then re-adds AttackedBy within one update should check
            // this result, since false means the entity never had it.
            return e.RemoveComponent(NeverwayComponentTypes.AttackedBy);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.AttackSpeedComponent"/> on the entity.
        /// </summary>
        public static bool RemoveAttackSpeed(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.AttackSpeed);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.BarducManagerComponent"/> on the entity.
        /// </summary>
        public static bool RemoveBarducManager(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.BarducManager);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Battles.BattleAreaComponent"/> on the entity.
        /// </summary>
        public static bool RemoveBattleArea(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.BattleArea);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Battles.BattleAreaEnemyComponent"/> on the entity.
        /// </summary>
        public static bool RemoveBattleAreaEnemy(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.BattleAreaEnemy);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Battles.BattleAreaRuntimeComponent"/> on the entity.
        /// </summary>
        public static bool RemoveBattleAreaRuntime(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.BattleAreaRuntime);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.BeachVandalizingComponent"/> on the entity.
        /// </summary>
        public static bool RemoveBeachVandalizing(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.BeachVandalizing);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.BlockAllInteractOnButtonPressComponent"/> on the entity.
        /// </summary>
        public static bool RemoveBlockAllInteractOnButtonPress(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.BlockAllInteractOnButtonPress);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.BlockCorpseComponent"/> on the entity.
        /// </summary>
        public static bool RemoveBlockCorpse(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.BlockCorpse);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.BlockDialogueAdvanceOrCancelComponent"/> on the entity.
        /// </summary>
        public static bool RemoveBlockDialogueAdvanceOrCancel(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.BlockDialogueAdvanceOrCancel);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.BlockInteractionWithDialogueComponent"/> on the entity.
        /// </summary>
        public static bool RemoveBlockInteractionWithDialogue(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.BlockInteractionWithDialogue);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Battles.BlockPlayerDeathComponent"/> on the entity.
        /// </summary>
        public static bool RemoveBlockPlayerDeath(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.BlockPlayerDeath);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Vfx.BlockRainComponent"/> on the entity.
        /// </summary>
        public static bool RemoveBlockRain(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.BlockRain);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Graphics.BloodComponent"/> on the entity.
        /// </summary>
        public static bool RemoveBlood(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.Blood);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Buildings.BlueprintAreaPropertiesComponent"/> on the entity.
        /// </summary>
        public static bool RemoveBlueprintAreaProperties(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.BlueprintAreaProperties);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Buildings.BlueprintComponent"/> on the entity.
        /// </summary>
        public static bool RemoveBlueprint(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.Blueprint);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.BossComponent"/> on the entity.
        /// </summary>
        public static bool RemoveBoss(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.Boss);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Interactions.BreakActivityIdComponent"/> on the entity.
        /// </summary>
        public static bool RemoveBreakActivityId(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.BreakActivityId);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.BroadcastImminentExplosionComponent"/> on the entity.
        /// </summary>
        public static bool RemoveBroadcastImminentExplosion(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.BroadcastImminentExplosion);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.BroadCastMessagesComponent"/> on the entity.
        /// </summary>
        public static bool RemoveBroadCastMessages(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.BroadCastMessages);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Buildings.BrokenComponent"/> on the entity.
        /// </summary>
        public static bool RemoveBroken(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.Broken);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Buildings.BuildingIdComponent"/> on the entity.
        /// </summary>
        public static bool RemoveBuildingId(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.BuildingId);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Buildings.BuildingStatusComponent"/> on the entity.
        /// </summary>
        public static bool RemoveBuildingStatus(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.BuildingStatus);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Characters.BusyComponent"/> on the entity.
        /// </summary>
        public static bool RemoveBusy(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.Busy);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.CableRendererComponent"/> on the entity.
        /// </summary>
        public static bool RemoveCableRenderer(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.CableRenderer);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.CachedWorldInstanceComponent"/> on the entity.
        /// </summary>
        public static bool RemoveCachedWorldInstance(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.CachedWorldInstance);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.CanBeAlertedComponent"/> on the entity.
        /// </summary>
        public static bool RemoveCanBeAlerted(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.CanBeAlerted);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.CanBeCutComponent"/> on the entity.
        /// </summary>
        public static bool RemoveCanBeCut(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.CanBeCut);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.CanBeDeactivatedComponent"/> on the entity.
        /// </summary>
        public static bool RemoveCanBeDeactivated(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.CanBeDeactivated);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.CanBeHarvestedComponent"/> on the entity.
        /// </summary>
        public static bool RemoveCanBeHarvested(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.CanBeHarvested);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.CanBeKickedComponent"/> on the entity.
        /// </summary>
        public static bool RemoveCanBeKicked(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.CanBeKicked);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.CanBeStunnedComponent"/> on the entity.
        /// </summary>
        public static bool RemoveCanBeStunned(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.CanBeStunned);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Boulders.BoulderGameplay.CartComponent"/> on the entity.
        /// </summary>
        public static bool RemoveCart(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.Cart);
        }

        /// <summary>
        /// Remove the <see cref="Road.Events.CheckedOnDayComponent"/> on the entity.
        /// </summary>
        public static bool RemoveCheckedOnDay(this Entity e)
        {
            // CheckedOnDayComponent comes from the Road.Events namespace but is removed through
            // the same NeverwayComponentTypes index scheme as the rest.
            return e.RemoveComponent(NeverwayComponentTypes.CheckedOnDay);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Interactions.ChestComponent"/> on the entity.
        /// </summary>
        public static bool RemoveChest(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.Chest);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Effects.CinematicBorderComponent"/> on the entity.
        /// </summary>
        public static bool RemoveCinematicBorder(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.CinematicBorder);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.CinematicTrackerComponent"/> on the entity.
        /// </summary>
        public static bool RemoveCinematicTracker(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.CinematicTracker);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.ClampHealthOnOneComponent"/> on the entity.
        /// </summary>
        public static bool RemoveClampHealthOnOne(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.ClampHealthOnOne);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Ui.ComboDisplayReceiverComponent"/> on the entity.
        /// </summary>
        public static bool RemoveComboDisplayReceiver(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.ComboDisplayReceiver);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Enemies.CorpseComponent"/> on the entity.
        /// </summary>
        public static bool RemoveCorpse(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.Corpse);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Enemies.CorpseSpawnerForPossessorComponent"/> on the entity.
        /// </summary>
        public static bool RemoveCorpseSpawnerForPossessor(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.CorpseSpawnerForPossessor);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.CosmeticSpriteComponent"/> on the entity.
        /// </summary>
        public static bool RemoveCosmeticSprite(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.CosmeticSprite);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Crafting.CraftingItemsComponent"/> on the entity.
        /// </summary>
        public static bool RemoveCraftingItems(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.CraftingItems);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Buildings.CreatedFromBuffComponent"/> on the entity.
        /// </summary>
        public static bool RemoveCreatedFromBuff(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.CreatedFromBuff);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Crops.CropComponent"/> on the entity.
        /// </summary>
        public static bool RemoveCrop(this Entity e)
        {
            // Removing CropComponent affects only this slot; other crop-related data such as Wet
            // is held under separate type indices and stays on the entity.
            return e.RemoveComponent(NeverwayComponentTypes.Crop);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.CurrentlyPressingTrackerComponent"/> on the entity.
        /// </summary>
        public static bool RemoveCurrentlyPressingTracker(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.CurrentlyPressingTracker);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Graphics.CustomFootstepsAreaComponent"/> on the entity.
        /// </summary>
        public static bool RemoveCustomFootstepsArea(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.CustomFootstepsArea);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.CustomInteractionOnFastTransitionComponent"/> on the entity.
        /// </summary>
        public static bool RemoveCustomInteractionOnFastTransition(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.CustomInteractionOnFastTransition);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.CustomInteractOnButtonPressComponent"/> on the entity.
        /// </summary>
        public static bool RemoveCustomInteractOnButtonPress(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.CustomInteractOnButtonPress);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.DamageDealerComponent"/> on the entity.
        /// </summary>
        public static bool RemoveDamageDealer(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.DamageDealer);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Damage.DamageHitComponent"/> on the entity.
        /// </summary>
        public static bool RemoveDamageHit(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.DamageHit);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.DamageOnInteractionCompleteComponent"/> on the entity.
        /// </summary>
        public static bool RemoveDamageOnInteractionComplete(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.DamageOnInteractionComplete);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Damage.DamageOverTimeComponent"/> on the entity.
        /// </summary>
        public static bool RemoveDamageOverTime(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.DamageOverTime);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Damage.DamageOverTimeRuntimeComponent"/> on the entity.
        /// </summary>
        public static bool RemoveDamageOverTimeRuntime(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.DamageOverTimeRuntime);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.DamageReceiverComponent"/> on the entity.
        /// </summary>
        public static bool RemoveDamageReceiver(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.DamageReceiver);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Traps.DashingComponent"/> on the entity.
        /// </summary>
        public static bool RemoveDashing(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.Dashing);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Traps.DelayedDamageCheckComponent"/> on the entity.
        /// </summary>
        public static bool RemoveDelayedDamageCheck(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.DelayedDamageCheck);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.DestroyAfterTalkToComponent"/> on the entity.
        /// </summary>
        public static bool RemoveDestroyAfterTalkTo(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.DestroyAfterTalkTo);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Horror.DestroyOnAttackComponent"/> on the entity.
        /// </summary>
        public static bool RemoveDestroyOnAttack(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.DestroyOnAttack);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Ui.DestroyOnIlluminateComponent"/> on the entity.
        /// </summary>
        public static bool RemoveDestroyOnIlluminate(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.DestroyOnIlluminate);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Buildings.DirtyComponent"/> on the entity.
        /// </summary>
        public static bool RemoveDirty(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.Dirty);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.DisableCanBeKickedComponent"/> on the entity.
        /// </summary>
        public static bool RemoveDisableCanBeKicked(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.DisableCanBeKicked);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Graphics.DisableDropShadowComponent"/> on the entity.
        /// </summary>
        public static bool RemoveDisableDropShadow(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.DisableDropShadow);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.DisableInteractOnButtonPressComponent"/> on the entity.
        /// </summary>
        public static bool RemoveDisableInteractOnButtonPress(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.DisableInteractOnButtonPress);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.DisableShieldComponent"/> on the entity.
        /// </summary>
        public static bool RemoveDisableShield(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.DisableShield);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Buildings.DisassemblableComponent"/> on the entity.
        /// </summary>
        public static bool RemoveDisassemblable(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.Disassemblable);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Buildings.DisassembleBlueprintComponent"/> on the entity.
        /// </summary>
        public static bool RemoveDisassembleBlueprint(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.DisassembleBlueprint);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Graphics.DissolveScreenComponent"/> on the entity.
        /// </summary>
        public static bool RemoveDissolveScreen(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.DissolveScreen);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Harvest.DistanceToDisplayHarvestBarComponent"/> on the entity.
        /// </summary>
        public static bool RemoveDistanceToDisplayHarvestBar(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.DistanceToDisplayHarvestBar);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Traps.AreaDistortion.DistortedAreaComponent"/> on the entity.
        /// </summary>
        public static bool RemoveDistortedArea(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.DistortedArea);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.DoNotAllowToSkipDialogueComponent"/> on the entity.
        /// </summary>
        public static bool RemoveDoNotAllowToSkipDialogue(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.DoNotAllowToSkipDialogue);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.DoNotFadeComponent"/> on the entity.
        /// </summary>
        public static bool RemoveDoNotFade(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.DoNotFade);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.DoNotRespawnComponent"/> on the entity.
        /// </summary>
        public static bool RemoveDoNotRespawn(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.DoNotRespawn);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.DoNotShowPauseUiComponent"/> on the entity.
        /// </summary>
        public static bool RemoveDoNotShowPauseUi(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.DoNotShowPauseUi);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.DontDestroyOnDeathComponent"/> on the entity.
        /// </summary>
        public static bool RemoveDontDestroyOnDeath(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.DontDestroyOnDeath);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.DoorWithCustomCloseAnimationComponent"/> on the entity.
        /// </summary>
        public static bool RemoveDoorWithCustomCloseAnimation(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.DoorWithCustomCloseAnimation);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Interactions.DoorWithKeyComponent"/> on the entity.
        /// </summary>
        public static bool RemoveDoorWithKey(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.DoorWithKey);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Wildlife.DramaticLampComponent"/> on the entity.
        /// </summary>
        public static bool RemoveDramaticLamp(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.DramaticLamp);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.DropOnDeathComponent"/> on the entity.
        /// </summary>
        public static bool RemoveDropOnDeath(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.DropOnDeath);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Buildings.DropShadowComponent"/> on the entity.
        /// </summary>
        public static bool RemoveDropShadow(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.DropShadow);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.EmojiComponent"/> on the entity.
        /// </summary>
        public static bool RemoveEmoji(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.Emoji);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.EnableChildOnEventComponent"/> on the entity.
        /// </summary>
        public static bool RemoveEnableChildOnEvent(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.EnableChildOnEvent);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.EnableChildOnTimeComponent"/> on the entity.
        /// </summary>
        public static bool RemoveEnableChildOnTime(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.EnableChildOnTime);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.EnableChildOnTimeStatusComponent"/> on the entity.
        /// </summary>
        public static bool RemoveEnableChildOnTimeStatus(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.EnableChildOnTimeStatus);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Enemies.EnemyDeathInfoComponent"/> on the entity.
        /// </summary>
        public static bool RemoveEnemyDeathInfo(this Entity e)
        {
            return e.RemoveComponent(NeverwayComponentTypes.EnemyDeathInfo);
        }

        /// <summary>
        /// Remove the <see cref="Road.Components.Enemies.EnemyIdComponent"/> on the entity.
        /// </summary>
        public static bool RemoveEnemyId(this Entity e)
        {
            // Like every Remove helper here, a second call on the same entity finds nothing under
            // this index and returns the result of RemoveComponent for an absent component.
            return e.RemoveComponent(NeverwayComponentTypes.EnemyId);
        }
    }
}
