using Bang;
using Bang.Components;
using Murder;
using System;
using System.Runtime.CompilerServices;
using System.Collections.Immutable;
using Microsoft.Xna.Framework.Graphics;
using Bang.Interactions;

namespace Bang.Entities;

public static partial class NeverwayEntityExtensions
{
    #region Components


        /// <summary> Sets the SkipOverridingDialogueComponent component on the entity. </summary>
        public static void SetSkipOverridingDialogue(this Entity e, Road.Components.SkipOverridingDialogueComponent component)
        {
            // The second argument picks the component's slot on the entity, so it must be the
            // index generated for this same component type. Pairing a component with another
            // type's index would store it where systems looking for the other type read it. Every
            // setter in this region keeps that one-to-one pairing.
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.SkipOverridingDialogue);
        }
        /// <summary> Sets the SkipSleepingComponent component on the entity. </summary>
        public static void SetSkipSleeping(this Entity e)
        {
            // Replaces rather than adds, so calling this on an entity that already has the
            // component leaves one instance with default values. Any earlier state on that
            // component is lost.
            e.AddOrReplaceComponent(new Road.Components.SkipSleepingComponent(), NeverwayComponentTypes.SkipSleeping);
        }
        /// <summary> Sets the SkipSleepingComponent component on the entity. </summary>
        public static void SetSkipSleeping(this Entity e, Road.Components.SkipSleepingComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.SkipSleeping);
        }
        /// <summary> Sets the SlowTransitionComponent component on the entity. </summary>
        public static void SetSlowTransition(this Entity e, float duration, RenderTarget2D texture)
        {
            // Both values go straight to the constructor in the order given, and nothing is
            // checked here. The caller decides what a zero or negative duration means, and whether
            // the texture may be null.
            e.AddOrReplaceComponent(new Road.Components.Effects.SlowTransitionComponent(duration, texture), NeverwayComponentTypes.SlowTransition);
        }
        /// <summary> Sets the SlowTransitionComponent component on the entity. </summary>
        public static void SetSlowTransition(this Entity e)
        {
            // Builds the component with its parameterless constructor. The result carries no
            // duration or texture unless that constructor supplies them.
            e.AddOrReplaceComponent(new Road.Components.Effects.SlowTransitionComponent(), NeverwayComponentTypes.SlowTransition);
        }
        /// <summary> Sets the SlowTransitionComponent component on the entity. </summary>
        public static void SetSlowTransition(this Entity e, Road.Components.Effects.SlowTransitionComponent component)
        {
            // The ready-made component is stored as passed. Building it with values and then
            // calling this has the same effect as the value overload above.
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.SlowTransition);
        }
        /// <summary> Sets the SpawnBurstComponent component on the entity. </summary>
        public static void SetSpawnBurst(this Entity e)
        {
            // An existing burst component on the entity is overwritten by a freshly constructed
            // one, not merged with it.
            e.AddOrReplaceComponent(new Road.Components.SpawnBurstComponent(), NeverwayComponentTypes.SpawnBurst);
        }
        /// <summary> Sets the SpawnBurstComponent component on the entity. </summary>
        public static void SetSpawnBurst(this Entity e, Road.Components.SpawnBurstComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.SpawnBurst);
        }
        /// <summary> Sets the SpawnerComponent component on the entity. </summary>
        public static void SetSpawner(this Entity e)
        {
            // Calling this again replaces the spawner state with a new default instance. Anything
            // the old instance held is discarded.
            e.AddOrReplaceComponent(new Road.Components.SpawnerComponent(), NeverwayComponentTypes.Spawner);
        }
        /// <summary> Sets the SpawnerComponent component on the entity. </summary>
        public static void SetSpawner(this Entity e, Road.Components.SpawnerComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.Spawner);
        }
        /// <summary> Sets the SpawnerOnDayTimeComponent component on the entity. </summary>
        public static void SetSpawnerOnDayTime(this Entity e)
        {
            // Same replace-on-repeat rule as the plain spawner. The two components sit in separate
            // slots, so an entity can hold both at once.
            e.AddOrReplaceComponent(new Road.Components.SpawnerOnDayTimeComponent(), NeverwayComponentTypes.SpawnerOnDayTime);
        }
        /// <summary> Sets the SpawnerOnDayTimeComponent component on the entity. </summary>
        public static void SetSpawnerOnDayTime(this Entity e, Road.Components.SpawnerOnDayTimeComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.SpawnerOnDayTime);
        }
        /// <summary> Sets the SpeechBubbleKindComponent component on the entity. </summary>
        public static void SetSpeechBubbleKind(this Entity e, Road.Components.BubbleKind kind)
        {
            // The kind is the only value passed. Setting it again swaps the whole component rather
            // than editing the field in place.
            e.AddOrReplaceComponent(new Road.Components.SpeechBubbleKindComponent(kind), NeverwayComponentTypes.SpeechBubbleKind);
        }
        /// <summary> Sets the SpeechBubbleKindComponent component on the entity. </summary>
        public static void SetSpeechBubbleKind(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.SpeechBubbleKindComponent(), NeverwayComponentTypes.SpeechBubbleKind);
        }
        /// <summary> Sets the SpeechBubbleKindComponent component on the entity. </summary>
        public static void SetSpeechBubbleKind(this Entity e, Road.Components.SpeechBubbleKindComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.SpeechBubbleKind);
        }
        /// <summary> Sets the SpeechBubbleTrackerComponent component on the entity. </summary>
        public static void SetSpeechBubbleTracker(this Entity e)
        {
            // A fresh tracker replaces any tracker already present, so calling this mid-dialogue
            // discards the tracker's current contents.
            e.AddOrReplaceComponent(new Road.Components.Characters.SpeechBubbleTrackerComponent(), NeverwayComponentTypes.SpeechBubbleTracker);
        }
        /// <summary> Sets the SpeechBubbleTrackerComponent component on the entity. </summary>
        public static void SetSpeechBubbleTracker(this Entity e, Road.Components.Characters.SpeechBubbleTrackerComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.SpeechBubbleTracker);
        }
        /// <summary> Sets the SpookyComponent component on the entity. </summary>
        public static void SetSpooky(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.SpookyComponent(), NeverwayComponentTypes.Spooky);
        }
        /// <summary> Sets the SpookyComponent component on the entity. </summary>
        public static void SetSpooky(this Entity e, Road.Components.SpookyComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.Spooky);
        }
        /// <summary> Sets the SpriteDropShadowComponent component on the entity. </summary>
        public static void SetSpriteDropShadow(this Entity e, System.Guid spriteAsset)
        {
            // The sprite is referenced by asset Guid, not by a loaded sprite. The Guid is passed
            // through without a lookup here, so an unknown Guid is not caught at this point.
            e.AddOrReplaceComponent(new Road.Components.Graphics.SpriteDropShadowComponent(spriteAsset), NeverwayComponentTypes.SpriteDropShadow);
        }
        /// <summary> Sets the SpriteDropShadowComponent component on the entity. </summary>
        public static void SetSpriteDropShadow(this Entity e)
        {
            // The parameterless constructor leaves the asset Guid to the component's own default.
            e.AddOrReplaceComponent(new Road.Components.Graphics.SpriteDropShadowComponent(), NeverwayComponentTypes.SpriteDropShadow);
        }
        /// <summary> Sets the SpriteDropShadowComponent component on the entity. </summary>
        public static void SetSpriteDropShadow(this Entity e, Road.Components.Graphics.SpriteDropShadowComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.SpriteDropShadow);
        }
        /// <summary> Sets the StaminaOnCooldownComponent component on the entity. </summary>
        public static void SetStaminaOnCooldown(this Entity e, float start, float duration)
        {
            // Start and duration are forwarded unchanged. Reapplying with new values restarts the
            // cooldown from the new start, because the old component is replaced, not extended.
            e.AddOrReplaceComponent(new Road.Components.StaminaOnCooldownComponent(start, duration), NeverwayComponentTypes.StaminaOnCooldown);
        }
        /// <summary> Sets the StaminaOnCooldownComponent component on the entity. </summary>
        public static void SetStaminaOnCooldown(this Entity e)
        {
            // Only the component's defaults are set here, with no start time taken from the
            // caller.
            e.AddOrReplaceComponent(new Road.Components.StaminaOnCooldownComponent(), NeverwayComponentTypes.StaminaOnCooldown);
        }
        /// <summary> Sets the StaminaOnCooldownComponent component on the entity. </summary>
        public static void SetStaminaOnCooldown(this Entity e, Road.Components.StaminaOnCooldownComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.StaminaOnCooldown);
        }
        /// <summary> Sets the StopDayTimeComponent component on the entity. </summary>
        public static void SetStopDayTime(this Entity e)
        {
            // Adds a marker-style component built from its defaults. Calling it while the
            // component is already present keeps exactly one.
            e.AddOrReplaceComponent(new Road.Components.StopDayTimeComponent(), NeverwayComponentTypes.StopDayTime);
        }
        /// <summary> Sets the StopDayTimeComponent component on the entity. </summary>
        public static void SetStopDayTime(this Entity e, Road.Components.StopDayTimeComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.StopDayTime);
        }
        /// <summary> Sets the StopPauseOrInteractionsComponent component on the entity. </summary>
        public static void SetStopPauseOrInteractions(this Entity e)
        {
            // Replace semantics mean repeated calls never stack. Removing the component once is
            // enough to undo any number of these calls.
            e.AddOrReplaceComponent(new Road.Components.StopPauseOrInteractionsComponent(), NeverwayComponentTypes.StopPauseOrInteractions);
        }
        /// <summary> Sets the StopPauseOrInteractionsComponent component on the entity. </summary>
        public static void SetStopPauseOrInteractions(this Entity e, Road.Components.StopPauseOrInteractionsComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.StopPauseOrInteractions);
        }
        /// <summary> Sets the StopSelectedSkillsComponent component on the entity. </summary>
        public static void SetStopSelectedSkills(this Entity e, Road.Components.StopSelectedSkillOrigin origin, Road.Components.StopSelectedFlags flags)
        {
            // This overload names a single origin with its flags. Setting it replaces the whole
            // component, including any origins recorded by an earlier call.
            e.AddOrReplaceComponent(new Road.Components.StopSelectedSkillsComponent(origin, flags), NeverwayComponentTypes.StopSelectedSkills);
        }
        /// <summary> Sets the StopSelectedSkillsComponent component on the entity. </summary>
        public static void SetStopSelectedSkills(this Entity e, System.Collections.Immutable.ImmutableDictionary<Road.Components.StopSelectedSkillOrigin, Road.Components.StopSelectedFlags> origins, Road.Components.StopSelectedFlags flags)
        {
            // The dictionary is immutable, so the caller's instance cannot change after it is
            // handed over. Keys are distinct origins by the nature of a dictionary, and an empty
            // dictionary is passed through as is.
            e.AddOrReplaceComponent(new Road.Components.StopSelectedSkillsComponent(origins, flags), NeverwayComponentTypes.StopSelectedSkills);
        }
        /// <summary> Sets the StopSelectedSkillsComponent component on the entity. </summary>
        public static void SetStopSelectedSkills(this Entity e)
        {
            // The default constructor decides which origins and flags, if any, start recorded.
            e.AddOrReplaceComponent(new Road.Components.StopSelectedSkillsComponent(), NeverwayComponentTypes.StopSelectedSkills);
        }
        /// <summary> Sets the StopSelectedSkillsComponent component on the entity. </summary>
        public static void SetStopSelectedSkills(this Entity e, Road.Components.StopSelectedSkillsComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.StopSelectedSkills);
        }
        /// <summary> Sets the StopSkillsComponent component on the entity. </summary>
        public static void SetStopSkills(this Entity e)
        {
            // Unlike the selected-skills variant, this takes no origin or flags and uses the
            // type's defaults.
            e.AddOrReplaceComponent(new Road.Components.StopSkillsComponent(), NeverwayComponentTypes.StopSkills);
        }
        /// <summary> Sets the StopSkillsComponent component on the entity. </summary>
        public static void SetStopSkills(this Entity e, Road.Components.StopSkillsComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.StopSkills);
        }
        /// <summary> Sets the StunComponent component on the entity. </summary>
        public static void SetStun(this Entity e, float start, float end)
        {
            // Start and end go to the constructor as given, with no check that end is after start.
            // A second stun replaces the first instead of adding to or lengthening it.
            e.AddOrReplaceComponent(new Road.Components.StunComponent(start, end), NeverwayComponentTypes.Stun);
        }
        /// <summary> Sets the StunComponent component on the entity. </summary>
        public static void SetStun(this Entity e)
        {
            // The defaults of the stun's parameterless constructor stand in for both times.
            e.AddOrReplaceComponent(new Road.Components.StunComponent(), NeverwayComponentTypes.Stun);
        }
        /// <summary> Sets the StunComponent component on the entity. </summary>
        public static void SetStun(this Entity e, Road.Components.StunComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.Stun);
        }
        /// <summary> Sets the StunResistanceComponent component on the entity. </summary>
        public static void SetStunResistance(this Entity e, float resistanceEnd)
        {
            // Only the end time is stored. Reapplying overwrites it, so a call with an earlier end
            // shortens the resistance.
            e.AddOrReplaceComponent(new Road.Components.Ai.StunResistanceComponent(resistanceEnd), NeverwayComponentTypes.StunResistance);
        }
        /// <summary> Sets the StunResistanceComponent component on the entity. </summary>
        public static void SetStunResistance(this Entity e)
        {
            // Uses the component's default end value.
            e.AddOrReplaceComponent(new Road.Components.Ai.StunResistanceComponent(), NeverwayComponentTypes.StunResistance);
        }
        /// <summary> Sets the StunResistanceComponent component on the entity. </summary>
        public static void SetStunResistance(this Entity e, Road.Components.Ai.StunResistanceComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.StunResistance);
        }
        /// <summary> Sets the SwordComponent component on the entity. </summary>
        public static void SetSword(this Entity e)
        {
            // The sword component lives in the dialogues namespace, unlike the sword skill
            // component below. These are two distinct types with separate slots.
            e.AddOrReplaceComponent(new Road.Components.Dialogues.SwordComponent(), NeverwayComponentTypes.Sword);
        }
        /// <summary> Sets the SwordComponent component on the entity. </summary>
        public static void SetSword(this Entity e, Road.Components.Dialogues.SwordComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.Sword);
        }
        /// <summary> Sets the SwordDialogueTriggerComponent component on an entity. </summary>
        public static void SetSwordDialogueTrigger(this Entity e, Murder.Components.SituationComponent dialogue)
        {
            // The situation component is passed in and wrapped by the trigger. Setting a new
            // trigger replaces the previous dialogue outright.
            e.AddOrReplaceComponent(new Road.Components.Dialogues.SwordDialogueTriggerComponent(dialogue), NeverwayComponentTypes.SwordDialogueTrigger);
        }
        /// <summary> Sets the SwordDialogueTriggerComponent component on the entity. </summary>
        public static void SetSwordDialogueTrigger(this Entity e)
        {
            // The trigger is built with its parameterless constructor, so it carries whatever
            // situation that constructor gives it.
            e.AddOrReplaceComponent(new Road.Components.Dialogues.SwordDialogueTriggerComponent(), NeverwayComponentTypes.SwordDialogueTrigger);
        }
        /// <summary> Sets the SwordDialogueTriggerComponent component on the entity. </summary>
        public static void SetSwordDialogueTrigger(this Entity e, Road.Components.Dialogues.SwordDialogueTriggerComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.SwordDialogueTrigger);
        }
        /// <summary> Sets the SwordSkillComponent component on the entity. </summary>
        public static void SetSwordSkill(this Entity e)
        {
            // This is a separate slot from the dialogue SwordComponent. Setting one does not touch
            // the other.
            e.AddOrReplaceComponent(new Road.Components.SwordSkillComponent(), NeverwayComponentTypes.SwordSkill);
        }
        /// <summary> Sets the SwordSkillComponent component on the entity. </summary>
        public static void SetSwordSkill(this Entity e, Road.Components.SwordSkillComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.SwordSkill);
        }
        /// <summary> Sets the TakingDamageComponent component on the entity. </summary>
        public static void SetTakingDamage(this Entity e, int fromWho, float when)
        {
            // fromWho is an int handed straight to the constructor, and when is a float time. A
            // later hit replaces the earlier record, so only the most recent source and time are
            // kept.
            e.AddOrReplaceComponent(new Road.Components.TakingDamageComponent(fromWho, when), NeverwayComponentTypes.TakingDamage);
        }
        /// <summary> Sets the TakingDamageComponent component on the entity. </summary>
        public static void SetTakingDamage(this Entity e)
        {
            // Uses the parameterless constructor for both the source and the time.
            e.AddOrReplaceComponent(new Road.Components.TakingDamageComponent(), NeverwayComponentTypes.TakingDamage);
        }
        /// <summary> Sets the TakingDamageComponent component on the entity. </summary>
        public static void SetTakingDamage(this Entity e, Road.Components.TakingDamageComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.TakingDamage);
        }
        /// <summary> Sets the TeleportComponent component on the entity. </summary>
        public static void SetTeleport(this Entity e)
        {
            // The component is built from its defaults, and any teleport state already on the
            // entity is replaced.
            e.AddOrReplaceComponent(new Road.Components.TeleportComponent(), NeverwayComponentTypes.Teleport);
        }
        /// <summary> Sets the TeleportComponent component on the entity. </summary>
        public static void SetTeleport(this Entity e, Road.Components.TeleportComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.Teleport);
        }
        /// <summary> Sets the TeleporterIdComponent component on the entity. </summary>
        public static void SetTeleporterId(this Entity e)
        {
            // The place is left to the component's default.
            e.AddOrReplaceComponent(new Road.Components.TeleporterIdComponent(), NeverwayComponentTypes.TeleporterId);
        }
        /// <summary> Sets the TeleporterIdComponent component on the entity. </summary>
        public static void SetTeleporterId(this Entity e, Road.Core.MapPlaces place)
        {
            // The map place is the only input. Two entities given the same place are not prevented
            // here.
            e.AddOrReplaceComponent(new Road.Components.TeleporterIdComponent(place), NeverwayComponentTypes.TeleporterId);
        }
        /// <summary> Sets the TeleporterIdComponent component on the entity. </summary>
        public static void SetTeleporterId(this Entity e, Road.Components.TeleporterIdComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.TeleporterId);
        }
        /// <summary> Sets the TemporaryInvulnerabilityComponent component on the entity. </summary>
        public static void SetTemporaryInvulnerability(this Entity e, float duration)
        {
            // Only a duration is passed, and the constructor decides how it becomes an expiry.
            // Reapplying restarts with the new duration rather than adding to what remains.
            e.AddOrReplaceComponent(new Road.Components.TemporaryInvulnerabilityComponent(duration), NeverwayComponentTypes.TemporaryInvulnerability);
        }
        /// <summary> Sets the TemporaryInvulnerabilityComponent component on the entity. </summary>
        public static void SetTemporaryInvulnerability(this Entity e)
        {
            // The default constructor's duration applies.
            e.AddOrReplaceComponent(new Road.Components.TemporaryInvulnerabilityComponent(), NeverwayComponentTypes.TemporaryInvulnerability);
        }
        /// <summary> Sets the TemporaryInvulnerabilityComponent component on the entity. </summary>
        public static void SetTemporaryInvulnerability(this Entity e, Road.Components.TemporaryInvulnerabilityComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.TemporaryInvulnerability);
        }
        /// <summary> Sets the ThreatComponent component on the entity. </summary>
        public static void SetThreat(this Entity e)
        {
            // A default threat component replaces any existing one.
            e.AddOrReplaceComponent(new Road.Components.ThreatComponent(), NeverwayComponentTypes.Threat);
        }
        /// <summary> Sets the ThreatComponent component on the entity. </summary>
        public static void SetThreat(this Entity e, Road.Components.ThreatComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.Threat);
        }
        /// <summary> Sets the TimeSlotChangeTrackerComponent component on the entity. </summary>
        public static void SetTimeSlotChangeTracker(this Entity e)
        {
            // A fresh tracker replaces the old one, so whatever the previous instance had recorded
            // is gone after this call.
            e.AddOrReplaceComponent(new Road.Components.TimeSlotChangeTrackerComponent(), NeverwayComponentTypes.TimeSlotChangeTracker);
        }
        /// <summary> Sets the TimeSlotChangeTrackerComponent component on the entity. </summary>
        public static void SetTimeSlotChangeTracker(this Entity e, Road.Components.TimeSlotChangeTrackerComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.TimeSlotChangeTracker);
        }
        /// <summary> Sets the ToggleDoorComponent component on the entity. </summary>
        public static void SetToggleDoor(this Entity e)
        {
            // The door style falls back to the component's default.
            e.AddOrReplaceComponent(new Road.Components.ToggleDoorComponent(), NeverwayComponentTypes.ToggleDoor);
        }
        /// <summary> Sets the ToggleDoorComponent component on the entity. </summary>
        public static void SetToggleDoor(this Entity e, Road.Components.ToggleDoorStyle style)
        {
            // Only the style is set. Reapplying swaps the whole door component.
            e.AddOrReplaceComponent(new Road.Components.ToggleDoorComponent(style), NeverwayComponentTypes.ToggleDoor);
        }
        /// <summary> Sets the ToggleDoorComponent component on the entity. </summary>
        public static void SetToggleDoor(this Entity e, Road.Components.ToggleDoorComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.ToggleDoor);
        }
        /// <summary> Sets the TotalHarvestAccumulatedComponent component on the entity. </summary>
        public static void SetTotalHarvestAccumulated(this Entity e, int amount)
        {
            // This sets the total; it does not add to it. Calling it with 5 on an entity holding
            // 12 leaves 5, not 17. Negative amounts are passed through unchecked.
            e.AddOrReplaceComponent(new Road.Components.TotalHarvestAccumulatedComponent(amount), NeverwayComponentTypes.TotalHarvestAccumulated);
        }
        /// <summary> Sets the TotalHarvestAccumulatedComponent component on the entity. </summary>
        public static void SetTotalHarvestAccumulated(this Entity e)
        {
            // This resets the total to whatever the default constructor gives, dropping the
            // accumulated amount.
            e.AddOrReplaceComponent(new Road.Components.TotalHarvestAccumulatedComponent(), NeverwayComponentTypes.TotalHarvestAccumulated);
        }
        /// <summary> Sets the TotalHarvestAccumulatedComponent component on the entity. </summary>
        public static void SetTotalHarvestAccumulated(this Entity e, Road.Components.TotalHarvestAccumulatedComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.TotalHarvestAccumulated);
        }
        /// <summary> Sets the TrackItemsNearbyComponent component on the entity. </summary>
        public static void SetTrackItemsNearby(this Entity e)
        {
            // The runtime tracker and the editor tracker below are separate types with separate
            // slots, so setting one never clears the other.
            e.AddOrReplaceComponent(new Road.Components.TrackItemsNearbyComponent(), NeverwayComponentTypes.TrackItemsNearby);
        }
        /// <summary> Sets the TrackItemsNearbyComponent component on the entity. </summary>
        public static void SetTrackItemsNearby(this Entity e, Road.Components.TrackItemsNearbyComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.TrackItemsNearby);
        }
        /// <summary> Sets the TrackItemsNearbyEditorComponent component on the entity. </summary>
        public static void SetTrackItemsNearbyEditor(this Entity e)
        {
            // A default editor tracker replaces any existing one.
            e.AddOrReplaceComponent(new Road.Components.TrackItemsNearbyEditorComponent(), NeverwayComponentTypes.TrackItemsNearbyEditor);
        }
        /// <summary> Sets the TrackItemsNearbyEditorComponent component on the entity. </summary>
        public static void SetTrackItemsNearbyEditor(this Entity e, Road.Components.TrackItemsNearbyEditorComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.TrackItemsNearbyEditor);
        }
        /// <summary> Sets the TrainingComponent component on the entity. </summary>
        public static void SetTraining(this Entity e)
        {
            // The training component is set from its defaults.
            e.AddOrReplaceComponent(new Road.Components.TrainingComponent(), NeverwayComponentTypes.Training);
        }
        /// <summary> Sets the TrainingComponent component on the entity. </summary>
        public static void SetTraining(this Entity e, Road.Components.TrainingComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.Training);
        }
        /// <summary> Sets the TrainingCorruptedComponent component on the entity. </summary>
        public static void SetTrainingCorrupted(this Entity e)
        {
            // The corrupted variant is its own slot and can coexist with TrainingComponent on one
            // entity.
            e.AddOrReplaceComponent(new Road.Components.TrainingCorruptedComponent(), NeverwayComponentTypes.TrainingCorrupted);
        }
        /// <summary> Sets the TrainingCorruptedComponent component on the entity. </summary>
        public static void SetTrainingCorrupted(this Entity e, Road.Components.TrainingCorruptedComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.TrainingCorrupted);
        }
        /// <summary> Sets the TransitionAreaComponent component on the entity. </summary>
        public static void SetTransitionArea(this Entity e)
        {
            // A default transition area replaces any earlier one.
            e.AddOrReplaceComponent(new Road.Components.TransitionAreaComponent(), NeverwayComponentTypes.TransitionArea);
        }
        /// <summary> Sets the TransitionAreaComponent component on the entity. </summary>
        public static void SetTransitionArea(this Entity e, Road.Components.TransitionAreaComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.TransitionArea);
        }
        /// <summary> Sets the TransitionLastAreaComponent component on the entity. </summary>
        public static void SetTransitionLastArea(this Entity e)
        {
            // A default last-area marker replaces any earlier one.
            e.AddOrReplaceComponent(new Road.Components.TransitionLastAreaComponent(), NeverwayComponentTypes.TransitionLastArea);
        }
        /// <summary> Sets the TransitionLastAreaComponent component on the entity. </summary>
        public static void SetTransitionLastArea(this Entity e, Road.Components.TransitionLastAreaComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.TransitionLastArea);
        }
        /// <summary> Sets the TransitionTextureComponent component on the entity. </summary>
        public static void SetTransitionTexture(this Entity e, Microsoft.Xna.Framework.Graphics.Texture2D texture, float now)
        {
            // This type comes from Murder.Components, not the game's own namespace. Both texture
            // and time are forwarded unchecked.
            e.AddOrReplaceComponent(new Murder.Components.TransitionTextureComponent(texture, now), NeverwayComponentTypes.TransitionTexture);
        }
        /// <summary> Sets the TransitionTextureComponent component on the entity. </summary>
        public static void SetTransitionTexture(this Entity e)
        {
            // The default constructor supplies the texture and the time.
            e.AddOrReplaceComponent(new Murder.Components.TransitionTextureComponent(), NeverwayComponentTypes.TransitionTexture);
        }
        /// <summary> Sets the TransitionTextureComponent component on the entity. </summary>
        public static void SetTransitionTexture(this Entity e, Murder.Components.TransitionTextureComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.TransitionTexture);
        }
        /// <summary> Sets the TrashComponent component on the entity. </summary>
        public static void SetTrash(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.TrashComponent(), NeverwayComponentTypes.Trash);
        }
        /// <summary> Sets the TrashComponent component on the entity. </summary>
        public static void SetTrash(this Entity e, Road.Components.TrashComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.Trash);
        }
        /// <summary> Sets the TriggerAfterDaysComponent component on the entity. </summary>
        public static void SetTriggerAfterDays(this Entity e)
        {
            // Uses the default target day and actions.
            e.AddOrReplaceComponent(new Road.Components.TriggerAfterDaysComponent(), NeverwayComponentTypes.TriggerAfterDays);
        }
        /// <summary> Sets the TriggerAfterDaysComponent component on the entity. </summary>
        public static void SetTriggerAfterDays(this Entity e, int targetDay, System.Collections.Immutable.ImmutableArray<Bang.Interactions.IInteractiveComponent> actions)
        {
            // The actions array is immutable and stored as passed. An empty array is accepted, and
            // targetDay is not range-checked.
            e.AddOrReplaceComponent(new Road.Components.TriggerAfterDaysComponent(targetDay, actions), NeverwayComponentTypes.TriggerAfterDays);
        }
        /// <summary> Sets the TriggerAfterDaysComponent component on the entity. </summary>
        public static void SetTriggerAfterDays(this Entity e, Road.Components.TriggerAfterDaysComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.TriggerAfterDays);
        }
        /// <summary> Sets the TriggerOnHarvestCompleteComponent component on the entity. </summary>
        public static void SetTriggerOnHarvestComplete(this Entity e)
        {
            // This type comes from the Road.Interactions namespace, not Road.Components, but it is
            // set the same way.
            e.AddOrReplaceComponent(new Road.Interactions.TriggerOnHarvestCompleteComponent(), NeverwayComponentTypes.TriggerOnHarvestComplete);
        }
        /// <summary> Sets the TriggerOnHarvestCompleteComponent component on the entity. </summary>
        public static void SetTriggerOnHarvestComplete(this Entity e, Road.Interactions.TriggerOnHarvestCompleteComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.TriggerOnHarvestComplete);
        }
        /// <summary> Sets the TutorialWatcherComponent component on the entity. </summary>
        public static void SetTutorialWatcher(this Entity e)
        {
            // A default watcher replaces any existing one.
            e.AddOrReplaceComponent(new Road.Components.TutorialWatcherComponent(), NeverwayComponentTypes.TutorialWatcher);
        }
        /// <summary> Sets the TutorialWatcherComponent component on the entity. </summary>
        public static void SetTutorialWatcher(this Entity e, Road.Components.TutorialWatcherComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.TutorialWatcher);
        }
        /// <summary> Sets the TvComponent component on the entity. </summary>
        public static void SetTv(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.TvComponent(), NeverwayComponentTypes.Tv);
        }
        /// <summary> Sets the TvComponent component on the entity. </summary>
        public static void SetTv(this Entity e, Road.Components.TvComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.Tv);
        }
        /// <summary> Sets the UiOffsetComponent component on the entity. </summary>
        public static void SetUiOffset(this Entity e)
        {
            // Leaves both offsets at the component's defaults.
            e.AddOrReplaceComponent(new Road.Components.Harvest.UiOffsetComponent(), NeverwayComponentTypes.UiOffset);
        }
        /// <summary> Sets the UiOffsetComponent component on the entity. </summary>
        public static void SetUiOffset(this Entity e, float x, float y)
        {
            // Both offsets are forwarded in x, y order. Swapping the arguments moves the UI along
            // the other axis.
            e.AddOrReplaceComponent(new Road.Components.Harvest.UiOffsetComponent(x, y), NeverwayComponentTypes.UiOffset);
        }
        /// <summary> Sets the UiOffsetComponent component on the entity. </summary>
        public static void SetUiOffset(this Entity e, Road.Components.Harvest.UiOffsetComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.UiOffset);
        }
        /// <summary> Sets the UnderAttackHistoryComponent component on the entity. </summary>
        public static void SetUnderAttackHistory(this Entity e, System.Collections.Immutable.ImmutableArray<Road.Components.Enemies.UnderAttackEntry> entries)
        {
            // The new history replaces the old one entirely. To keep earlier entries, the caller
            // must include them in the array passed here.
            e.AddOrReplaceComponent(new Road.Components.Enemies.UnderAttackHistoryComponent(entries), NeverwayComponentTypes.UnderAttackHistory);
        }
        /// <summary> Sets the UnderAttackHistoryComponent component on the entity. </summary>
        public static void SetUnderAttackHistory(this Entity e)
        {
            // Replaces any existing history with the default one, discarding recorded entries.
            e.AddOrReplaceComponent(new Road.Components.Enemies.UnderAttackHistoryComponent(), NeverwayComponentTypes.UnderAttackHistory);
        }
        /// <summary> Sets the UnderAttackHistoryComponent component on the entity. </summary>
        public static void SetUnderAttackHistory(this Entity e, Road.Components.Enemies.UnderAttackHistoryComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.UnderAttackHistory);
        }
        /// <summary> Sets the UnfoldBuffComponent component on the entity. </summary>
        public static void SetUnfoldBuff(this Entity e, Road.Components.Ui.UnfoldBuffComponent.FoldStyle style, float time)
        {
            // FoldStyle is nested in UnfoldBuffComponent. The time is forwarded unchanged.
            e.AddOrReplaceComponent(new Road.Components.Ui.UnfoldBuffComponent(style, time), NeverwayComponentTypes.UnfoldBuff);
        }
        /// <summary> Sets the UnfoldBuffComponent component on the entity. </summary>
        public static void SetUnfoldBuff(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.Ui.UnfoldBuffComponent(), NeverwayComponentTypes.UnfoldBuff);
        }
        /// <summary> Sets the UnfoldBuffComponent component on the entity. </summary>
        public static void SetUnfoldBuff(this Entity e, Road.Components.Ui.UnfoldBuffComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.UnfoldBuff);
        }
        /// <summary> Sets the VirusComponent component on the entity. </summary>
        public static void SetVirus(this Entity e, int damage, int ticksLeft, float tickInterval)
        {
            // With this overload nextTick is left to the constructor to choose. Reapplying
            // replaces the remaining ticks rather than adding to them.
            e.AddOrReplaceComponent(new Road.Components.Damage.VirusComponent(damage, ticksLeft, tickInterval), NeverwayComponentTypes.Virus);
        }
        /// <summary> Sets the VirusComponent component on the entity. </summary>
        public static void SetVirus(this Entity e, int damage, int ticksLeft, float tickInterval, float nextTick)
        {
            // Passing nextTick explicitly fixes when the first tick happens, instead of leaving it
            // to the constructor.
            e.AddOrReplaceComponent(new Road.Components.Damage.VirusComponent(damage, ticksLeft, tickInterval, nextTick), NeverwayComponentTypes.Virus);
        }
        /// <summary> Sets the VirusComponent component on the entity. </summary>
        public static void SetVirus(this Entity e)
        {
            // Damage, ticks and interval all come from the default constructor.
            e.AddOrReplaceComponent(new Road.Components.Damage.VirusComponent(), NeverwayComponentTypes.Virus);
        }
        /// <summary> Sets the VirusComponent component on the entity. </summary>
        public static void SetVirus(this Entity e, Road.Components.Damage.VirusComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.Virus);
        }
        /// <summary> Sets the WaitForSecondsBeforeComponent component on the entity. </summary>
        public static void SetWaitForSecondsBefore(this Entity e)
        {
            // The wait length comes from the component's default.
            e.AddOrReplaceComponent(new Road.Components.WaitForSecondsBeforeComponent(), NeverwayComponentTypes.WaitForSecondsBefore);
        }
        /// <summary> Sets the WaitForSecondsBeforeComponent component on the entity. </summary>
        public static void SetWaitForSecondsBefore(this Entity e, float waitFor)
        {
            // Only the wait length is given, so whether time is unscaled follows the constructor's
            // default.
            e.AddOrReplaceComponent(new Road.Components.WaitForSecondsBeforeComponent(waitFor), NeverwayComponentTypes.WaitForSecondsBefore);
        }
        /// <summary> Sets the WaitForSecondsBeforeComponent component on the entity. </summary>
        public static void SetWaitForSecondsBefore(this Entity e, float waitFor, bool unscaled)
        {
            // With unscaled set, the wait is measured against unscaled time, which the flag's name
            // implies, as decided by whatever reads the component.
            e.AddOrReplaceComponent(new Road.Components.WaitForSecondsBeforeComponent(waitFor, unscaled), NeverwayComponentTypes.WaitForSecondsBefore);
        }
        /// <summary> Sets the WaitForSecondsBeforeComponent component on the entity. </summary>
        public static void SetWaitForSecondsBefore(this Entity e, Road.Components.WaitForSecondsBeforeComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.WaitForSecondsBefore);
        }
        /// <summary> Sets the WaitingForQuestComponent component on the entity. </summary>
        public static void SetWaitingForQuest(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.Characters.WaitingForQuestComponent(), NeverwayComponentTypes.WaitingForQuest);
        }
        /// <summary> Sets the WaitingForQuestComponent component on the entity. </summary>
        public static void SetWaitingForQuest(this Entity e, bool showBubble)
        {
            // Only the bubble flag is passed. Other fields take the constructor's defaults.
            e.AddOrReplaceComponent(new Road.Components.Characters.WaitingForQuestComponent(showBubble), NeverwayComponentTypes.WaitingForQuest);
        }
        /// <summary> Sets the WaitingForQuestComponent component on the entity. </summary>
        public static void SetWaitingForQuest(this Entity e, Road.Components.Characters.WaitingForQuestComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.WaitingForQuest);
        }
        /// <summary> Sets the WalkToInteractComponent component on the entity. </summary>
        public static void SetWalkToInteract(this Entity e)
        {
            e.AddOrReplaceComponent(new Road.Components.WalkToInteractComponent(), NeverwayComponentTypes.WalkToInteract);
        }
        /// <summary> Sets the WalkToInteractComponent component on the entity. </summary>
        public static void SetWalkToInteract(this Entity e, Road.Components.WalkToInteractComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.WalkToInteract);
        }
        /// <summary> Sets the WasInInteractionRangeComponent component on the entity. </summary>
        public static void SetWasInInteractionRange(this Entity e)
        {
            // A default instance replaces any existing one, dropping its name and end time.
            e.AddOrReplaceComponent(new Road.Components.WasInInteractionRangeComponent(), NeverwayComponentTypes.WasInInteractionRange);
        }
        /// <summary> Sets the WasInInteractionRangeComponent component on the entity. </summary>
        public static void SetWasInInteractionRange(this Entity e, string interactionName, float endTime)
        {
            // Both the interaction name and the end time are stored as given. A new call replaces
            // the name and end time from any earlier one.
            e.AddOrReplaceComponent(new Road.Components.WasInInteractionRangeComponent(interactionName, endTime), NeverwayComponentTypes.WasInInteractionRange);
        }
        /// <summary> Sets the WasInInteractionRangeComponent component on the entity. </summary>
        public static void SetWasInInteractionRange(this Entity e, Road.Components.WasInInteractionRangeComponent component)
        {
            e.AddOrReplaceComponent(component, NeverwayComponentTypes.WasInInteractionRange);
        }
        /// <summary> Sets the WasInteractedComponent component on the entity. </summary>
        public static void SetWasInteracted(this Entity e)
        {
            // Replaces any existing WasInteractedComponent with a fresh default one, so repeated
            // interactions leave a single component.
            e.AddOrReplaceComponent(new Road.Components.WasInteractedComponent(), NeverwayComponentTypes.WasInteracted);
        }
    #endregion Components
}
