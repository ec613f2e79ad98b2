#pragma warning disable IDE1006
#pragma warning disable CS0109
using Bang.Contexts;
using Microsoft.Xna.Framework;
using System.Collections.Concurrent;

#nullable enable
namespace Bang.Entities
{
    public static partial class NeverwayEntityExtensions
    {
        /// <summary>
        /// Each getter passes both the component type and its index from NeverwayComponentTypes, so
        /// the entity looks the component up by that index rather than by type. The type argument
        /// and the index must name the same component, or the read returns the wrong component or
        /// fails the cast.
        /// </summary>
        public static Road.Components.PlayAmbienceOnRedAlertVisibleComponent GetPlayAmbienceOnRedAlertVisible(this Entity e) => e.GetComponent<Road.Components.PlayAmbienceOnRedAlertVisibleComponent>(NeverwayComponentTypes.PlayAmbienceOnRedAlertVisible);

        /// <summary>
        /// The type sits in Road.Components.Damage, not Road.Components. The namespace only fixes
        /// the return type; the slot the entity reads is chosen by
        /// NeverwayComponentTypes.PlayAnimationOnDamage alone.
        /// </summary>
        public static Road.Components.Damage.PlayAnimationOnDamageComponent GetPlayAnimationOnDamage(this Entity e) => e.GetComponent<Road.Components.Damage.PlayAnimationOnDamageComponent>(NeverwayComponentTypes.PlayAnimationOnDamage);

        /// <summary>
        /// PlayAnimationOnParentOnDeath has an index of its own, apart from PlayAnimationOnDamage.
        /// This call only touches the component stored on e, and no parent entity is looked up
        /// here.
        /// </summary>
        public static Road.Components.Damage.PlayAnimationOnParentOnDeathComponent GetPlayAnimationOnParentOnDeath(this Entity e) => e.GetComponent<Road.Components.Damage.PlayAnimationOnParentOnDeathComponent>(NeverwayComponentTypes.PlayAnimationOnParentOnDeath);

        /// <summary>
        /// PlayerClone and Player are two separate slots. Reading one never reads the other, so an
        /// entity that carries only a PlayerCloneComponent does not supply a PlayerComponent
        /// through GetPlayer.
        /// </summary>
        public static Road.Components.PlayerCloneComponent GetPlayerClone(this Entity e) => e.GetComponent<Road.Components.PlayerCloneComponent>(NeverwayComponentTypes.PlayerClone);

        /// <summary>
        /// The method name, the NeverwayComponentTypes member and the type name without its
        /// Component suffix all use the same word, Player. A reader checking whether a getter
        /// points at the right slot compares those three, so keep them in step whenever one of them
        /// is renamed.
        /// </summary>
        public static Road.Components.PlayerComponent GetPlayer(this Entity e) => e.GetComponent<Road.Components.PlayerComponent>(NeverwayComponentTypes.Player);

        /// <summary>
        /// Internal rather than public, so only code in this assembly can read
        /// PlayerInsideComponent this way. Callers outside it have to go through
        /// Entity.GetComponent directly.
        /// </summary>
        internal static Road.Components.PlayerInsideComponent GetPlayerInside(this Entity e) => e.GetComponent<Road.Components.PlayerInsideComponent>(NeverwayComponentTypes.PlayerInside);

        /// <summary>
        /// PlayerModifierArea comes from Road.Components, while the similarly named
        /// PlayerSlowdownArea below comes from Road.Components.Agents. Each has its own index, and
        /// neither getter reads the other's component.
        /// </summary>
        public static Road.Components.PlayerModifierAreaComponent GetPlayerModifierArea(this Entity e) => e.GetComponent<Road.Components.PlayerModifierAreaComponent>(NeverwayComponentTypes.PlayerModifierArea);

        public static Road.Components.Agents.PlayerSlowdownAreaComponent GetPlayerSlowdownArea(this Entity e) => e.GetComponent<Road.Components.Agents.PlayerSlowdownAreaComponent>(NeverwayComponentTypes.PlayerSlowdownArea);

        /// <summary>
        /// PlayEventOnEmptyDialogue and PlayEventOnStartDialogue are separate slots, so an entity
        /// may carry either one, both or neither. A caller that needs both makes two calls.
        /// </summary>
        public static Road.Components.PlayEventOnEmptyDialogueComponent GetPlayEventOnEmptyDialogue(this Entity e) => e.GetComponent<Road.Components.PlayEventOnEmptyDialogueComponent>(NeverwayComponentTypes.PlayEventOnEmptyDialogue);

        public static Road.Components.PlayEventOnStartDialogueComponent GetPlayEventOnStartDialogue(this Entity e) => e.GetComponent<Road.Components.PlayEventOnStartDialogueComponent>(NeverwayComponentTypes.PlayEventOnStartDialogue);

        /// <summary>
        /// PocketQuickSkill, PocketSkill, Skill, SkillEquipped and SwordSkill each map to an index
        /// of their own. These five getters return five different component types from five
        /// different slots, and none of them falls back to another.
        /// </summary>
        public static Road.Components.PocketQuickSkillComponent GetPocketQuickSkill(this Entity e) => e.GetComponent<Road.Components.PocketQuickSkillComponent>(NeverwayComponentTypes.PocketQuickSkill);

        public static Road.Components.PocketSkillComponent GetPocketSkill(this Entity e) => e.GetComponent<Road.Components.PocketSkillComponent>(NeverwayComponentTypes.PocketSkill);

        public static Road.Components.PoisonAreaComponent GetPoisonArea(this Entity e) => e.GetComponent<Road.Components.PoisonAreaComponent>(NeverwayComponentTypes.PoisonArea);

        /// <summary>
        /// The type comes from Road.Components.Effects, the same namespace as SlowTransition and
        /// WorldCustomPalette further down. Sharing a namespace has no effect on which index is
        /// picked.
        /// </summary>
        public static Road.Components.Effects.PopOutParticlesComponent GetPopOutParticles(this Entity e) => e.GetComponent<Road.Components.Effects.PopOutParticlesComponent>(NeverwayComponentTypes.PopOutParticles);

        /// <summary>
        /// PotentialInteraction sits under Road.Components.Interactions, while
        /// RemoveInteractionOnSituationEmpty and TriggerOnHarvestComplete come from
        /// Road.Interactions. These are two distinct namespaces, even though both are about
        /// interactions.
        /// </summary>
        public static Road.Components.Interactions.PotentialInteractionComponent GetPotentialInteraction(this Entity e) => e.GetComponent<Road.Components.Interactions.PotentialInteractionComponent>(NeverwayComponentTypes.PotentialInteraction);

        /// <summary>
        /// PrePartyDecoration is its own slot. HasPartyDecoration tests a different index, so a
        /// true result from that check says nothing about whether this getter has a
        /// PrePartyDecorationComponent to return.
        /// </summary>
        public static Road.Components.PrePartyDecorationComponent GetPrePartyDecoration(this Entity e) => e.GetComponent<Road.Components.PrePartyDecorationComponent>(NeverwayComponentTypes.PrePartyDecoration);

        /// <summary>
        /// PreviousNpcPosition is the only type among these getters that comes from
        /// Road.Components.Util. Like every other getter, its slot is still taken from
        /// NeverwayComponentTypes.
        /// </summary>
        public static Road.Components.Util.PreviousNpcPositionComponent GetPreviousNpcPosition(this Entity e) => e.GetComponent<Road.Components.Util.PreviousNpcPositionComponent>(NeverwayComponentTypes.PreviousNpcPosition);

        /// <summary>
        /// ProcessingItem and ProcessingItemSounds are distinct slots, so reading the sounds
        /// component does not also bring back the item component.
        /// </summary>
        public static Road.Components.ProcessingItemComponent GetProcessingItem(this Entity e) => e.GetComponent<Road.Components.ProcessingItemComponent>(NeverwayComponentTypes.ProcessingItem);

        public static Road.Components.ProcessingItemSoundsComponent GetProcessingItemSounds(this Entity e) => e.GetComponent<Road.Components.ProcessingItemSoundsComponent>(NeverwayComponentTypes.ProcessingItemSounds);

        public static Road.Components.ProjectileComponent GetProjectile(this Entity e) => e.GetComponent<Road.Components.ProjectileComponent>(NeverwayComponentTypes.Projectile);

        /// <summary>
        /// PropagateNpcId has an index separate from NpcId, GenericNpcId and NpcPetId, whose
        /// presence checks appear among the Has methods. None of those checks tells whether this
        /// getter's component is present.
        /// </summary>
        public static Road.Components.PropagateNpcIdComponent GetPropagateNpcId(this Entity e) => e.GetComponent<Road.Components.PropagateNpcIdComponent>(NeverwayComponentTypes.PropagateNpcId);

        public static Road.Components.PurchasableComponent GetPurchasable(this Entity e) => e.GetComponent<Road.Components.PurchasableComponent>(NeverwayComponentTypes.Purchasable);

        /// <summary>
        /// QueuePauseMenuOnResume is independent of the ForcePauseMenu, PauseMenuInfo and
        /// DoNotShowPauseUi checks. Any logic that combines pause-menu components has to query each
        /// one.
        /// </summary>
        public static Road.Components.QueuePauseMenuOnResumeComponent GetQueuePauseMenuOnResume(this Entity e) => e.GetComponent<Road.Components.QueuePauseMenuOnResumeComponent>(NeverwayComponentTypes.QueuePauseMenuOnResume);

        public static Road.Components.RandomRotationComponent GetRandomRotation(this Entity e) => e.GetComponent<Road.Components.RandomRotationComponent>(NeverwayComponentTypes.RandomRotation);

        /// <summary>
        /// ReactedAt, ReactWithDialogue and ReactWithEvent use three separate indices.
        /// ReactWithDialogue is typed from Road.Components.Dialogues, while the other two come from
        /// Road.Components.
        /// </summary>
        public static Road.Components.ReactedAtComponent GetReactedAt(this Entity e) => e.GetComponent<Road.Components.ReactedAtComponent>(NeverwayComponentTypes.ReactedAt);

        public static Road.Components.Dialogues.ReactWithDialogueComponent GetReactWithDialogue(this Entity e) => e.GetComponent<Road.Components.Dialogues.ReactWithDialogueComponent>(NeverwayComponentTypes.ReactWithDialogue);

        public static Road.Components.ReactWithEventComponent GetReactWithEvent(this Entity e) => e.GetComponent<Road.Components.ReactWithEventComponent>(NeverwayComponentTypes.ReactWithEvent);

        /// <summary>
        /// This type lives in Road.Interactions, not Road.Components, but its index still comes
        /// from the same NeverwayComponentTypes table as every other getter here.
        /// </summary>
        public static Road.Interactions.RemoveInteractionOnSituationEmptyComponent GetRemoveInteractionOnSituationEmpty(this Entity e) => e.GetComponent<Road.Interactions.RemoveInteractionOnSituationEmptyComponent>(NeverwayComponentTypes.RemoveInteractionOnSituationEmpty);

        public static Road.Components.RenderCollidersAtTilesComponent GetRenderCollidersAtTiles(this Entity e) => e.GetComponent<Road.Components.RenderCollidersAtTilesComponent>(NeverwayComponentTypes.RenderCollidersAtTiles);

        /// <summary>
        /// RenderUi is unrelated to the HideHud index tested among the Has checks. Getting this
        /// component does not mean HideHud is absent, and the reverse is also true.
        /// </summary>
        public static Road.Components.RenderUiComponent GetRenderUi(this Entity e) => e.GetComponent<Road.Components.RenderUiComponent>(NeverwayComponentTypes.RenderUi);

        /// <summary>
        /// ResistDamage is read from Road.Components.Damage. TakingDamage, DamageReceiver and
        /// DamageHit are other slots, so having one of them does not imply this one.
        /// </summary>
        public static Road.Components.Damage.ResistDamageComponent GetResistDamage(this Entity e) => e.GetComponent<Road.Components.Damage.ResistDamageComponent>(NeverwayComponentTypes.ResistDamage);

        public static Road.Components.ResourcesComponent GetResources(this Entity e) => e.GetComponent<Road.Components.ResourcesComponent>(NeverwayComponentTypes.Resources);

        public static Road.Components.RobotSpiderComponent GetRobotSpider(this Entity e) => e.GetComponent<Road.Components.RobotSpiderComponent>(NeverwayComponentTypes.RobotSpider);

        public static Road.Components.RomanceChoiceComponent GetRomanceChoice(this Entity e) => e.GetComponent<Road.Components.RomanceChoiceComponent>(NeverwayComponentTypes.RomanceChoice);

        /// <summary>
        /// Rotatable and RandomRotation are separate components with separate indices. Reading one
        /// has no effect on the other.
        /// </summary>
        public static Road.Components.RotatableComponent GetRotatable(this Entity e) => e.GetComponent<Road.Components.RotatableComponent>(NeverwayComponentTypes.Rotatable);

        /// <summary>
        /// RoutineManager, RoutinePlayingId and the two ActiveRoutineTracker components tested
        /// further down make four separate indices. An entity may carry any combination of them.
        /// </summary>
        public static Road.Components.RoutineManagerComponent GetRoutineManager(this Entity e) => e.GetComponent<Road.Components.RoutineManagerComponent>(NeverwayComponentTypes.RoutineManager);

        public static Road.Components.RoutinePlayingIdComponent GetRoutinePlayingId(this Entity e) => e.GetComponent<Road.Components.RoutinePlayingIdComponent>(NeverwayComponentTypes.RoutinePlayingId);

        /// <summary>
        /// RuntimeDisableInteraction is its own slot, distinct from OverrideInteraction and from
        /// the several Disable and Block interaction checks. This getter reads only its own
        /// component.
        /// </summary>
        public static Road.Components.RuntimeDisableInteractionComponent GetRuntimeDisableInteraction(this Entity e) => e.GetComponent<Road.Components.RuntimeDisableInteractionComponent>(NeverwayComponentTypes.RuntimeDisableInteraction);

        /// <summary>
        /// ScenarioKind is separate from the GameScenario and GameScenarioTracker components that
        /// the Has checks test. All three are looked up by different indices.
        /// </summary>
        public static Road.Components.ScenarioKindComponent GetScenarioKind(this Entity e) => e.GetComponent<Road.Components.ScenarioKindComponent>(NeverwayComponentTypes.ScenarioKind);

        /// <summary>
        /// ScrollingOnly, ScrollingSprite, ScrollingSpriteDistance and ScrollSpeed all come from
        /// Road.Components.Graphics, and each has its own index. Namespace grouping does not link
        /// their slots.
        /// </summary>
        public static Road.Components.Graphics.ScrollingOnlyComponent GetScrollingOnly(this Entity e) => e.GetComponent<Road.Components.Graphics.ScrollingOnlyComponent>(NeverwayComponentTypes.ScrollingOnly);

        public static Road.Components.Graphics.ScrollingSpriteComponent GetScrollingSprite(this Entity e) => e.GetComponent<Road.Components.Graphics.ScrollingSpriteComponent>(NeverwayComponentTypes.ScrollingSprite);

        /// <summary>
        /// The type has no "Component" suffix, so this getter's name is the full type name. Every
        /// other getter drops the suffix.
        /// </summary>
        public static Road.Components.Graphics.ScrollingSpriteDistance GetScrollingSpriteDistance(this Entity e) => e.GetComponent<Road.Components.Graphics.ScrollingSpriteDistance>(NeverwayComponentTypes.ScrollingSpriteDistance);

        public static Road.Components.Graphics.ScrollSpeedComponent GetScrollSpeed(this Entity e) => e.GetComponent<Road.Components.Graphics.ScrollSpeedComponent>(NeverwayComponentTypes.ScrollSpeed);

        public static Road.Components.SeasonsComponent GetSeasons(this Entity e) => e.GetComponent<Road.Components.SeasonsComponent>(NeverwayComponentTypes.Seasons);

        public static Road.Components.ServerOffComponent GetServerOff(this Entity e) => e.GetComponent<Road.Components.ServerOffComponent>(NeverwayComponentTypes.ServerOff);

        /// <summary>
        /// Shield is read independently of the DisableShield and FrontalShield checks. Code that
        /// weighs all three has to make one call per component.
        /// </summary>
        public static Road.Components.ShieldComponent GetShield(this Entity e) => e.GetComponent<Road.Components.ShieldComponent>(NeverwayComponentTypes.Shield);

        /// <summary>
        /// ShovelEquipped and ShovelHolder are two slots, and InteractOnShovel, tested elsewhere in
        /// this class, is a third. Each one is looked up by its own index.
        /// </summary>
        public static Road.Components.ShovelEquippedComponent GetShovelEquipped(this Entity e) => e.GetComponent<Road.Components.ShovelEquippedComponent>(NeverwayComponentTypes.ShovelEquipped);

        public static Road.Components.ShovelHolderComponent GetShovelHolder(this Entity e) => e.GetComponent<Road.Components.ShovelHolderComponent>(NeverwayComponentTypes.ShovelHolder);

        public static Road.Components.ShowEndOfDaySummaryComponent GetShowEndOfDaySummary(this Entity e) => e.GetComponent<Road.Components.ShowEndOfDaySummaryComponent>(NeverwayComponentTypes.ShowEndOfDaySummary);

        /// <summary>
        /// ShowTodo comes from Road.Components.Ui, the namespace UnfoldBuff also uses. UiOffset,
        /// despite its name, is taken from Road.Components.Harvest instead.
        /// </summary>
        public static Road.Components.Ui.ShowTodoComponent GetShowTodo(this Entity e) => e.GetComponent<Road.Components.Ui.ShowTodoComponent>(NeverwayComponentTypes.ShowTodo);

        public static Road.Components.SilhouetteComponent GetSilhouette(this Entity e) => e.GetComponent<Road.Components.SilhouetteComponent>(NeverwayComponentTypes.Silhouette);

        /// <summary>
        /// SitDown, IsSitting and IsBeingSitByPlayer are three different components. This getter
        /// reads only SitDown.
        /// </summary>
        public static Road.Components.SitDownComponent GetSitDown(this Entity e) => e.GetComponent<Road.Components.SitDownComponent>(NeverwayComponentTypes.SitDown);

        public static Road.Components.SkillComponent GetSkill(this Entity e) => e.GetComponent<Road.Components.SkillComponent>(NeverwayComponentTypes.Skill);

        public static Road.Components.SkillEquippedComponent GetSkillEquipped(this Entity e) => e.GetComponent<Road.Components.SkillEquippedComponent>(NeverwayComponentTypes.SkillEquipped);

        /// <summary>
        /// SkipAllTalk, SkipDrawingCinematicBorder, SkipOverridingDialogue and SkipSleeping form
        /// four separate slots. SkipDrawingCinematicBorder does not share an index with the
        /// CinematicBorder check either.
        /// </summary>
        public static Road.Components.SkipAllTalkComponent GetSkipAllTalk(this Entity e) => e.GetComponent<Road.Components.SkipAllTalkComponent>(NeverwayComponentTypes.SkipAllTalk);

        public static Road.Components.SkipDrawingCinematicBorderComponent GetSkipDrawingCinematicBorder(this Entity e) => e.GetComponent<Road.Components.SkipDrawingCinematicBorderComponent>(NeverwayComponentTypes.SkipDrawingCinematicBorder);

        public static Road.Components.SkipOverridingDialogueComponent GetSkipOverridingDialogue(this Entity e) => e.GetComponent<Road.Components.SkipOverridingDialogueComponent>(NeverwayComponentTypes.SkipOverridingDialogue);

        public static Road.Components.SkipSleepingComponent GetSkipSleeping(this Entity e) => e.GetComponent<Road.Components.SkipSleepingComponent>(NeverwayComponentTypes.SkipSleeping);

        /// <summary>
        /// SlowTransition, from Road.Components.Effects, is not tied to FastTransitionArea,
        /// FastTransitionRecall or CustomInteractionOnFastTransition. Each of those has its own Has
        /// check.
        /// </summary>
        public static Road.Components.Effects.SlowTransitionComponent GetSlowTransition(this Entity e) => e.GetComponent<Road.Components.Effects.SlowTransitionComponent>(NeverwayComponentTypes.SlowTransition);

        /// <summary>
        /// SpawnBurst, Spawner and SpawnerOnDayTime are three indices. Reading Spawner does not
        /// bring the day-time variant with it.
        /// </summary>
        public static Road.Components.SpawnBurstComponent GetSpawnBurst(this Entity e) => e.GetComponent<Road.Components.SpawnBurstComponent>(NeverwayComponentTypes.SpawnBurst);

        public static Road.Components.SpawnerComponent GetSpawner(this Entity e) => e.GetComponent<Road.Components.SpawnerComponent>(NeverwayComponentTypes.Spawner);

        public static Road.Components.SpawnerOnDayTimeComponent GetSpawnerOnDayTime(this Entity e) => e.GetComponent<Road.Components.SpawnerOnDayTimeComponent>(NeverwayComponentTypes.SpawnerOnDayTime);

        /// <summary>
        /// SpeechBubbleKind comes from Road.Components, while SpeechBubbleTracker below comes from
        /// Road.Components.Characters. They are two slots.
        /// </summary>
        public static Road.Components.SpeechBubbleKindComponent GetSpeechBubbleKind(this Entity e) => e.GetComponent<Road.Components.SpeechBubbleKindComponent>(NeverwayComponentTypes.SpeechBubbleKind);

        public static Road.Components.Characters.SpeechBubbleTrackerComponent GetSpeechBubbleTracker(this Entity e) => e.GetComponent<Road.Components.Characters.SpeechBubbleTrackerComponent>(NeverwayComponentTypes.SpeechBubbleTracker);

        public static Road.Components.SpookyComponent GetSpooky(this Entity e) => e.GetComponent<Road.Components.SpookyComponent>(NeverwayComponentTypes.Spooky);

        /// <summary>
        /// SpriteDropShadow, from Road.Components.Graphics, is a different component from
        /// DropShadow, DisableDropShadow and OverrideDropShadow, which the Has checks test.
        /// </summary>
        public static Road.Components.Graphics.SpriteDropShadowComponent GetSpriteDropShadow(this Entity e) => e.GetComponent<Road.Components.Graphics.SpriteDropShadowComponent>(NeverwayComponentTypes.SpriteDropShadow);

        public static Road.Components.StaminaOnCooldownComponent GetStaminaOnCooldown(this Entity e) => e.GetComponent<Road.Components.StaminaOnCooldownComponent>(NeverwayComponentTypes.StaminaOnCooldown);

        /// <summary>
        /// StopDayTime and PauseDayTime are separate components. This getter reads StopDayTime
        /// only.
        /// </summary>
        public static Road.Components.StopDayTimeComponent GetStopDayTime(this Entity e) => e.GetComponent<Road.Components.StopDayTimeComponent>(NeverwayComponentTypes.StopDayTime);

        public static Road.Components.StopPauseOrInteractionsComponent GetStopPauseOrInteractions(this Entity e) => e.GetComponent<Road.Components.StopPauseOrInteractionsComponent>(NeverwayComponentTypes.StopPauseOrInteractions);

        /// <summary>
        /// StopSelectedSkills, StopSkills and StopPauseOrInteractions each use their own index. An
        /// entity with StopSkills does not automatically carry StopSelectedSkills.
        /// </summary>
        public static Road.Components.StopSelectedSkillsComponent GetStopSelectedSkills(this Entity e) => e.GetComponent<Road.Components.StopSelectedSkillsComponent>(NeverwayComponentTypes.StopSelectedSkills);

        public static Road.Components.StopSkillsComponent GetStopSkills(this Entity e) => e.GetComponent<Road.Components.StopSkillsComponent>(NeverwayComponentTypes.StopSkills);

        /// <summary>
        /// Stun, StunResistance (from Road.Components.Ai) and the CanBeStunned check cover three
        /// slots. A caller needs a separate call for each one it cares about.
        /// </summary>
        public static Road.Components.StunComponent GetStun(this Entity e) => e.GetComponent<Road.Components.StunComponent>(NeverwayComponentTypes.Stun);

        public static Road.Components.Ai.StunResistanceComponent GetStunResistance(this Entity e) => e.GetComponent<Road.Components.Ai.StunResistanceComponent>(NeverwayComponentTypes.StunResistance);

        /// <summary>
        /// Sword is typed from Road.Components.Dialogues, as is SwordDialogueTrigger, while
        /// SwordSkill comes from Road.Components. All three have distinct indices.
        /// </summary>
        public static Road.Components.Dialogues.SwordComponent GetSword(this Entity e) => e.GetComponent<Road.Components.Dialogues.SwordComponent>(NeverwayComponentTypes.Sword);

        public static Road.Components.Dialogues.SwordDialogueTriggerComponent GetSwordDialogueTrigger(this Entity e) => e.GetComponent<Road.Components.Dialogues.SwordDialogueTriggerComponent>(NeverwayComponentTypes.SwordDialogueTrigger);

        public static Road.Components.SwordSkillComponent GetSwordSkill(this Entity e) => e.GetComponent<Road.Components.SwordSkillComponent>(NeverwayComponentTypes.SwordSkill);

        /// <summary>
        /// TakingDamage is not the same slot as DamageHit, DamageDealer or DamageReceiver. This
        /// getter reads TakingDamage alone.
        /// </summary>
        public static Road.Components.TakingDamageComponent GetTakingDamage(this Entity e) => e.GetComponent<Road.Components.TakingDamageComponent>(NeverwayComponentTypes.TakingDamage);

        /// <summary>
        /// Teleport and TeleporterId are two components with two indices.
        /// </summary>
        public static Road.Components.TeleportComponent GetTeleport(this Entity e) => e.GetComponent<Road.Components.TeleportComponent>(NeverwayComponentTypes.Teleport);

        public static Road.Components.TeleporterIdComponent GetTeleporterId(this Entity e) => e.GetComponent<Road.Components.TeleporterIdComponent>(NeverwayComponentTypes.TeleporterId);

        public static Road.Components.TemporaryInvulnerabilityComponent GetTemporaryInvulnerability(this Entity e) => e.GetComponent<Road.Components.TemporaryInvulnerabilityComponent>(NeverwayComponentTypes.TemporaryInvulnerability);

        public static Road.Components.ThreatComponent GetThreat(this Entity e) => e.GetComponent<Road.Components.ThreatComponent>(NeverwayComponentTypes.Threat);

        public static Road.Components.TimeSlotChangeTrackerComponent GetTimeSlotChangeTracker(this Entity e) => e.GetComponent<Road.Components.TimeSlotChangeTrackerComponent>(NeverwayComponentTypes.TimeSlotChangeTracker);

        public static Road.Components.ToggleDoorComponent GetToggleDoor(this Entity e) => e.GetComponent<Road.Components.ToggleDoorComponent>(NeverwayComponentTypes.ToggleDoor);

        /// <summary>
        /// TotalHarvestAccumulated is separate from the Harvested, HarvestState, CanBeHarvested and
        /// DistanceToDisplayHarvestBar checks.
        /// </summary>
        public static Road.Components.TotalHarvestAccumulatedComponent GetTotalHarvestAccumulated(this Entity e) => e.GetComponent<Road.Components.TotalHarvestAccumulatedComponent>(NeverwayComponentTypes.TotalHarvestAccumulated);

        /// <summary>
        /// TrackItemsNearby and TrackItemsNearbyEditor are distinct slots, so the editor variant is
        /// never returned through this getter.
        /// </summary>
        public static Road.Components.TrackItemsNearbyComponent GetTrackItemsNearby(this Entity e) => e.GetComponent<Road.Components.TrackItemsNearbyComponent>(NeverwayComponentTypes.TrackItemsNearby);

        public static Road.Components.TrackItemsNearbyEditorComponent GetTrackItemsNearbyEditor(this Entity e) => e.GetComponent<Road.Components.TrackItemsNearbyEditorComponent>(NeverwayComponentTypes.TrackItemsNearbyEditor);

        /// <summary>
        /// Training and TrainingCorrupted are separate components. Reading one does not read the
        /// other.
        /// </summary>
        public static Road.Components.TrainingComponent GetTraining(this Entity e) => e.GetComponent<Road.Components.TrainingComponent>(NeverwayComponentTypes.Training);

        public static Road.Components.TrainingCorruptedComponent GetTrainingCorrupted(this Entity e) => e.GetComponent<Road.Components.TrainingCorruptedComponent>(NeverwayComponentTypes.TrainingCorrupted);

        /// <summary>
        /// TransitionArea, TransitionLastArea and TransitionTexture use three indices, and the
        /// TransitionTexture type comes from Murder.Components.
        /// </summary>
        public static Road.Components.TransitionAreaComponent GetTransitionArea(this Entity e) => e.GetComponent<Road.Components.TransitionAreaComponent>(NeverwayComponentTypes.TransitionArea);

        public static Road.Components.TransitionLastAreaComponent GetTransitionLastArea(this Entity e) => e.GetComponent<Road.Components.TransitionLastAreaComponent>(NeverwayComponentTypes.TransitionLastArea);

        /// <summary>
        /// The type comes from Murder.Components, yet its index is taken from
        /// NeverwayComponentTypes. Reading it through this helper depends on the index in this
        /// game's table, not on any table in Murder.
        /// </summary>
        public static Murder.Components.TransitionTextureComponent GetTransitionTexture(this Entity e) => e.GetComponent<Murder.Components.TransitionTextureComponent>(NeverwayComponentTypes.TransitionTexture);

        public static Road.Components.TrashComponent GetTrash(this Entity e) => e.GetComponent<Road.Components.TrashComponent>(NeverwayComponentTypes.Trash);

        public static Road.Components.TriggerAfterDaysComponent GetTriggerAfterDays(this Entity e) => e.GetComponent<Road.Components.TriggerAfterDaysComponent>(NeverwayComponentTypes.TriggerAfterDays);

        /// <summary>
        /// Like the getter for RemoveInteractionOnSituationEmpty, this reads a type from
        /// Road.Interactions using an index from NeverwayComponentTypes.
        /// </summary>
        public static Road.Interactions.TriggerOnHarvestCompleteComponent GetTriggerOnHarvestComplete(this Entity e) => e.GetComponent<Road.Interactions.TriggerOnHarvestCompleteComponent>(NeverwayComponentTypes.TriggerOnHarvestComplete);

        public static Road.Components.TutorialWatcherComponent GetTutorialWatcher(this Entity e) => e.GetComponent<Road.Components.TutorialWatcherComponent>(NeverwayComponentTypes.TutorialWatcher);

        public static Road.Components.TvComponent GetTv(this Entity e) => e.GetComponent<Road.Components.TvComponent>(NeverwayComponentTypes.Tv);

        public static Road.Components.Harvest.UiOffsetComponent GetUiOffset(this Entity e) => e.GetComponent<Road.Components.Harvest.UiOffsetComponent>(NeverwayComponentTypes.UiOffset);

        /// <summary>
        /// UnderAttackHistory is read from Road.Components.Enemies. It is unrelated to the
        /// AttackedBy check, which tests a different index.
        /// </summary>
        public static Road.Components.Enemies.UnderAttackHistoryComponent GetUnderAttackHistory(this Entity e) => e.GetComponent<Road.Components.Enemies.UnderAttackHistoryComponent>(NeverwayComponentTypes.UnderAttackHistory);

        public static Road.Components.Ui.UnfoldBuffComponent GetUnfoldBuff(this Entity e) => e.GetComponent<Road.Components.Ui.UnfoldBuffComponent>(NeverwayComponentTypes.UnfoldBuff);

        public static Road.Components.Damage.VirusComponent GetVirus(this Entity e) => e.GetComponent<Road.Components.Damage.VirusComponent>(NeverwayComponentTypes.Virus);

        public static Road.Components.WaitForSecondsBeforeComponent GetWaitForSecondsBefore(this Entity e) => e.GetComponent<Road.Components.WaitForSecondsBeforeComponent>(NeverwayComponentTypes.WaitForSecondsBefore);

        public static Road.Components.Characters.WaitingForQuestComponent GetWaitingForQuest(this Entity e) => e.GetComponent<Road.Components.Characters.WaitingForQuestComponent>(NeverwayComponentTypes.WaitingForQuest);

        public static Road.Components.WalkToInteractComponent GetWalkToInteract(this Entity e) => e.GetComponent<Road.Components.WalkToInteractComponent>(NeverwayComponentTypes.WalkToInteract);

        /// <summary>
        /// WasInInteractionRange and the IsInInteractionRange check use different indices, so the
        /// two can disagree on the same entity.
        /// </summary>
        public static Road.Components.WasInInteractionRangeComponent GetWasInInteractionRange(this Entity e) => e.GetComponent<Road.Components.WasInInteractionRangeComponent>(NeverwayComponentTypes.WasInInteractionRange);

        /// <summary>
        /// WasInteracted is separate from InteractedAt, InteractionTriggered and
        /// InteractionConsumed, each of which has its own Has check.
        /// </summary>
        public static Road.Components.WasInteractedComponent GetWasInteracted(this Entity e) => e.GetComponent<Road.Components.WasInteractedComponent>(NeverwayComponentTypes.WasInteracted);

        /// <summary>
        /// WasKicked is a separate slot from CanBeKicked and DisableCanBeKicked.
        /// </summary>
        public static Road.Components.WasKickedComponent GetWasKicked(this Entity e) => e.GetComponent<Road.Components.WasKickedComponent>(NeverwayComponentTypes.WasKicked);

        public static Road.Components.WavyMovementComponent GetWavyMovement(this Entity e) => e.GetComponent<Road.Components.WavyMovementComponent>(NeverwayComponentTypes.WavyMovement);

        public static Road.Components.WeightComponent GetWeight(this Entity e) => e.GetComponent<Road.Components.WeightComponent>(NeverwayComponentTypes.Weight);

        /// <summary>
        /// Wet comes from Road.Components.Harvest, while WetModifier below comes from
        /// Road.Components. They are two components with two indices.
        /// </summary>
        public static Road.Components.Harvest.WetComponent GetWet(this Entity e) => e.GetComponent<Road.Components.Harvest.WetComponent>(NeverwayComponentTypes.Wet);

        public static Road.Components.WetModifierComponent GetWetModifier(this Entity e) => e.GetComponent<Road.Components.WetModifierComponent>(NeverwayComponentTypes.WetModifier);

        /// <summary>
        /// WorkbenchId and WorkbenchNotificationTracker are separate components, so this getter
        /// returns the id component only.
        /// </summary>
        public static Road.Components.WorkbenchIdComponent GetWorkbenchId(this Entity e) => e.GetComponent<Road.Components.WorkbenchIdComponent>(NeverwayComponentTypes.WorkbenchId);

        public static Road.Components.WorkbenchNotificationTrackerComponent GetWorkbenchNotificationTracker(this Entity e) => e.GetComponent<Road.Components.WorkbenchNotificationTrackerComponent>(NeverwayComponentTypes.WorkbenchNotificationTracker);

        /// <summary>
        /// WorldCustomPalette is separate from the PaletteMask, AdaptivePaletteMask and
        /// AdaptivePaletteArea checks.
        /// </summary>
        public static Road.Components.Effects.WorldCustomPaletteComponent GetWorldCustomPalette(this Entity e) => e.GetComponent<Road.Components.Effects.WorldCustomPaletteComponent>(NeverwayComponentTypes.WorldCustomPalette);

        /// <summary>
        /// Zoom is the last getter in this alphabetical run. The Has checks that follow start again
        /// from A.
        /// </summary>
        public static Road.Components.ZoomComponent GetZoom(this Entity e) => e.GetComponent<Road.Components.ZoomComponent>(NeverwayComponentTypes.Zoom);

        /// <summary>
        /// The Has checks only test presence by index and never read the component's value, so they
        /// work for marker components that carry no data. Each index must match the one its getter
        /// uses, or the check and the read disagree about whether the component is there.
        /// </summary>
        public static bool HasAction(this Entity e) => e.HasComponent(NeverwayComponentTypes.Action);

        /// <summary>
        /// No type argument is passed, so the result is only a bool. A caller that also needs the
        /// component's data has to make a second call, to a getter.
        /// </summary>
        public static bool HasActiveRoutineTracker(this Entity e) => e.HasComponent(NeverwayComponentTypes.ActiveRoutineTracker);

        /// <summary>
        /// Tests a separate index from HasActiveRoutineTracker. An entity can carry either one of
        /// these components without the other.
        /// </summary>
        public static bool HasActiveRoutineTrackerRoutineId(this Entity e) => e.HasComponent(NeverwayComponentTypes.ActiveRoutineTrackerRoutineId);

        /// <summary>
        /// AdaptivePaletteArea and AdaptivePaletteMask are separate indices, and PaletteMask,
        /// tested elsewhere in this class, is a third.
        /// </summary>
        public static bool HasAdaptivePaletteArea(this Entity e) => e.HasComponent(NeverwayComponentTypes.AdaptivePaletteArea);

        public static bool HasAdaptivePaletteMask(this Entity e) => e.HasComponent(NeverwayComponentTypes.AdaptivePaletteMask);

        public static bool HasAdvancedComboTutorial(this Entity e) => e.HasComponent(NeverwayComponentTypes.AdvancedComboTutorial);

        public static bool HasAdvanceTimeUiShowing(this Entity e) => e.HasComponent(NeverwayComponentTypes.AdvanceTimeUiShowing);

        /// <summary>
        /// AffectBuildings and AffectedBuildingsOnGrown are distinct components.
        /// </summary>
        public static bool HasAffectBuildings(this Entity e) => e.HasComponent(NeverwayComponentTypes.AffectBuildings);

        public static bool HasAffectedBuildingsOnGrown(this Entity e) => e.HasComponent(NeverwayComponentTypes.AffectedBuildingsOnGrown);

        public static bool HasAfterMisplace(this Entity e) => e.HasComponent(NeverwayComponentTypes.AfterMisplace);

        /// <summary>
        /// AgentFootprints is a different component from Footprints, and each is checked on its
        /// own.
        /// </summary>
        public static bool HasAgentFootprints(this Entity e) => e.HasComponent(NeverwayComponentTypes.AgentFootprints);

        /// <summary>
        /// AiFollower, AiMaster and AiRetreat each map to their own index.
        /// </summary>
        public static bool HasAiFollower(this Entity e) => e.HasComponent(NeverwayComponentTypes.AiFollower);

        public static bool HasAiMaster(this Entity e) => e.HasComponent(NeverwayComponentTypes.AiMaster);

        public static bool HasAiRetreat(this Entity e) => e.HasComponent(NeverwayComponentTypes.AiRetreat);

        /// <summary>
        /// AllEnemiesDeathTracker, AllEnemiesRespawnerTracker and EnemyDeathInfo are three separate
        /// slots.
        /// </summary>
        public static bool HasAllEnemiesDeathTracker(this Entity e) => e.HasComponent(NeverwayComponentTypes.AllEnemiesDeathTracker);

        public static bool HasAllEnemiesRespawnerTracker(this Entity e) => e.HasComponent(NeverwayComponentTypes.AllEnemiesRespawnerTracker);

        /// <summary>
        /// AllowToProgressDialogue, DoNotAllowToSkipDialogue and BlockDialogueAdvanceOrCancel are
        /// tested independently. These checks do not settle which component wins when more than one
        /// is present.
        /// </summary>
        public static bool HasAllowToProgressDialogue(this Entity e) => e.HasComponent(NeverwayComponentTypes.AllowToProgressDialogue);

        /// <summary>
        /// AmbienceSoundInScreen, IsPlayingAmbience and PlayAmbienceOnRedAlertVisible are three
        /// different components.
        /// </summary>
        public static bool HasAmbienceSoundInScreen(this Entity e) => e.HasComponent(NeverwayComponentTypes.AmbienceSoundInScreen);

        /// <summary>
        /// AnimateOnHighlight, AnimatePlayerOnInteraction and AnimationOverloadOnInteraction each
        /// have their own check.
        /// </summary>
        public static bool HasAnimateOnHighlight(this Entity e) => e.HasComponent(NeverwayComponentTypes.AnimateOnHighlight);

        public static bool HasAnimatePlayerOnInteraction(this Entity e) => e.HasComponent(NeverwayComponentTypes.AnimatePlayerOnInteraction);

        public static bool HasAnimationOverloadOnInteraction(this Entity e) => e.HasComponent(NeverwayComponentTypes.AnimationOverloadOnInteraction);

        public static bool HasAppearAndPlayInArea(this Entity e) => e.HasComponent(NeverwayComponentTypes.AppearAndPlayInArea);

        /// <summary>
        /// ArchedProjectile is not the Projectile component that GetProjectile reads. Each is
        /// looked up by its own index.
        /// </summary>
        public static bool HasArchedProjectile(this Entity e) => e.HasComponent(NeverwayComponentTypes.ArchedProjectile);

        public static bool HasArrow(this Entity e) => e.HasComponent(NeverwayComponentTypes.Arrow);

        /// <summary>
        /// AttackedBy and AttackSpeed are unrelated slots.
        /// </summary>
        public static bool HasAttackedBy(this Entity e) => e.HasComponent(NeverwayComponentTypes.AttackedBy);

        public static bool HasAttackSpeed(this Entity e) => e.HasComponent(NeverwayComponentTypes.AttackSpeed);

        public static bool HasBarducManager(this Entity e) => e.HasComponent(NeverwayComponentTypes.BarducManager);

        public static bool HasBattleArea(this Entity e) => e.HasComponent(NeverwayComponentTypes.BattleArea);

        /// <summary>
        /// BattleArea, BattleAreaEnemy and BattleAreaRuntime each have their own index. Having one
        /// of them says nothing about whether the entity has the others.
        /// </summary>
        public static bool HasBattleAreaEnemy(this Entity e) => e.HasComponent(NeverwayComponentTypes.BattleAreaEnemy);

        public static bool HasBattleAreaRuntime(this Entity e) => e.HasComponent(NeverwayComponentTypes.BattleAreaRuntime);

        public static bool HasBeachVandalizing(this Entity e) => e.HasComponent(NeverwayComponentTypes.BeachVandalizing);

        /// <summary>
        /// Each Block check tests a single index. For example, an entity with
        /// BlockAllInteractOnButtonPress still answers separately for InteractOnButtonPress.
        /// </summary>
        public static bool HasBlockAllInteractOnButtonPress(this Entity e) => e.HasComponent(NeverwayComponentTypes.BlockAllInteractOnButtonPress);

        public static bool HasBlockCorpse(this Entity e) => e.HasComponent(NeverwayComponentTypes.BlockCorpse);

        public static bool HasBlockDialogueAdvanceOrCancel(this Entity e) => e.HasComponent(NeverwayComponentTypes.BlockDialogueAdvanceOrCancel);

        public static bool HasBlockInteractionWithDialogue(this Entity e) => e.HasComponent(NeverwayComponentTypes.BlockInteractionWithDialogue);

        public static bool HasBlockPlayerDeath(this Entity e) => e.HasComponent(NeverwayComponentTypes.BlockPlayerDeath);

        /// <summary>
        /// BlockRain and NoRainAllowed are two different components, so an entity can carry either
        /// one without the other.
        /// </summary>
        public static bool HasBlockRain(this Entity e) => e.HasComponent(NeverwayComponentTypes.BlockRain);

        public static bool HasBlood(this Entity e) => e.HasComponent(NeverwayComponentTypes.Blood);

        public static bool HasBlueprintAreaProperties(this Entity e) => e.HasComponent(NeverwayComponentTypes.BlueprintAreaProperties);

        /// <summary>
        /// Tests only the Blueprint index. The check above for BlueprintAreaProperties uses a
        /// different index, so the two are independent.
        /// </summary>
        public static bool HasBlueprint(this Entity e) => e.HasComponent(NeverwayComponentTypes.Blueprint);

        public static bool HasBoss(this Entity e) => e.HasComponent(NeverwayComponentTypes.Boss);
    }
}
