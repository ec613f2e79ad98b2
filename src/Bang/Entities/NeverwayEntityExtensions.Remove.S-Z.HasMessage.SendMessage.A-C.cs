/*
 * Gives Entity one-line extension helpers in three families, each forwarding a fixed type id to a
 * call on the entity. Remove helpers pass a NeverwayComponentTypes id to RemoveComponent and hand
 * back its bool. Has helpers pass a NeverwayMessageTypes id to HasMessage and hand back its bool.
 * Send helpers pair a NeverwayMessageTypes id with a payload and pass both to SendMessage; the
 * payload is built from their arguments, from default or new(), or supplied whole. No helper keeps
 * state or checks anything itself, so they may be called in any order, and a Send helper is linked
 * to the Has helper of the same name only by the id field they share.
 */
using Bang.Components;

namespace Bang.Entities;

public static partial class NeverwayEntityExtensions
{
    /// <summary>
    /// Remove* helpers return whatever RemoveComponent returns for this component type id. Callers
    /// may branch on that result, so keep the return value when editing.
    /// </summary>
    public static bool RemoveShovelHolder(this Entity e)
    {
        // The bool comes straight from RemoveComponent with no check added here. What it means
        // when the entity never had a ShovelHolder is settled inside RemoveComponent, not in this
        // helper.
        return e.RemoveComponent(NeverwayComponentTypes.ShovelHolder);
    }

    /// <summary>
    /// Each Remove helper below differs only in the NeverwayComponentTypes field it passes. The
    /// helpers run in alphabetical order of that field, so a new one belongs at its sorted place.
    /// </summary>
    public static bool RemoveShowEndOfDaySummary(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.ShowEndOfDaySummary);
    }

    public static bool RemoveShowTodo(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.ShowTodo);
    }

    public static bool RemoveSilhouette(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.Silhouette);
    }

    public static bool RemoveSitDown(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.SitDown);
    }

    /// <summary>
    /// RemoveSkill and RemoveSkillEquipped pass different ids. Removing Skill leaves a
    /// SkillEquipped component on the entity, and the reverse, so clear both when both must go.
    /// </summary>
    public static bool RemoveSkill(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.Skill);
    }

    public static bool RemoveSkillEquipped(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.SkillEquipped);
    }

    /// <summary>
    /// SkipAllTalk, SkipDrawingCinematicBorder, SkipOverridingDialogue and SkipSleeping are four
    /// separate ids. Removing one of these Skip components leaves the other three in place.
    /// </summary>
    public static bool RemoveSkipAllTalk(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.SkipAllTalk);
    }

    public static bool RemoveSkipDrawingCinematicBorder(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.SkipDrawingCinematicBorder);
    }

    public static bool RemoveSkipOverridingDialogue(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.SkipOverridingDialogue);
    }

    public static bool RemoveSkipSleeping(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.SkipSleeping);
    }

    public static bool RemoveSlowTransition(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.SlowTransition);
    }

    public static bool RemoveSpawnBurst(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.SpawnBurst);
    }

    /// <summary>
    /// Spawner and SpawnerOnDayTime are distinct ids, so RemoveSpawner does not take away a
    /// SpawnerOnDayTime component on the same entity, nor the reverse.
    /// </summary>
    public static bool RemoveSpawner(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.Spawner);
    }

    public static bool RemoveSpawnerOnDayTime(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.SpawnerOnDayTime);
    }

    /// <summary>
    /// SpeechBubbleKind and SpeechBubbleTracker are separate ids. Removing the kind leaves any
    /// tracker in place, so clearing both needs two calls.
    /// </summary>
    public static bool RemoveSpeechBubbleKind(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.SpeechBubbleKind);
    }

    public static bool RemoveSpeechBubbleTracker(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.SpeechBubbleTracker);
    }

    public static bool RemoveSpooky(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.Spooky);
    }

    public static bool RemoveSpriteDropShadow(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.SpriteDropShadow);
    }

    public static bool RemoveStaminaOnCooldown(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.StaminaOnCooldown);
    }

    /// <summary>
    /// The Stop components (StopDayTime, StopPauseOrInteractions, StopSelectedSkills, StopSkills)
    /// each have their own id. Each helper removes exactly one of them.
    /// </summary>
    public static bool RemoveStopDayTime(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.StopDayTime);
    }

    public static bool RemoveStopPauseOrInteractions(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.StopPauseOrInteractions);
    }

    /// <summary>
    /// StopSelectedSkills and StopSkills are separate component ids. RemoveStopSkills therefore
    /// does not clear StopSelectedSkills, and a caller lifting every skill block must call both
    /// helpers.
    /// </summary>
    public static bool RemoveStopSelectedSkills(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.StopSelectedSkills);
    }

    public static bool RemoveStopSkills(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.StopSkills);
    }

    /// <summary>
    /// RemoveStun uses the Stun id from NeverwayComponentTypes, while HasStunMessage further down
    /// uses a StunMessage id from NeverwayMessageTypes. Removing the component passes nothing to
    /// the message table.
    /// </summary>
    public static bool RemoveStun(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.Stun);
    }

    /// <summary>
    /// StunResistance has its own id, so removing Stun keeps any StunResistance on the entity and
    /// removing StunResistance keeps any Stun.
    /// </summary>
    public static bool RemoveStunResistance(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.StunResistance);
    }

    /// <summary>
    /// Sword, SwordDialogueTrigger and SwordSkill are three distinct ids. RemoveSword takes away
    /// only the Sword component and leaves the other two wherever they are.
    /// </summary>
    public static bool RemoveSword(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.Sword);
    }

    public static bool RemoveSwordDialogueTrigger(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.SwordDialogueTrigger);
    }

    public static bool RemoveSwordSkill(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.SwordSkill);
    }

    public static bool RemoveTakingDamage(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.TakingDamage);
    }

    /// <summary>
    /// Teleport and TeleporterId are separate component ids. Neither shares an id with
    /// TeleportedMessage, which the Has and Send families use from the message table.
    /// </summary>
    public static bool RemoveTeleport(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.Teleport);
    }

    public static bool RemoveTeleporterId(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.TeleporterId);
    }

    public static bool RemoveTemporaryInvulnerability(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.TemporaryInvulnerability);
    }

    public static bool RemoveThreat(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.Threat);
    }

    public static bool RemoveTimeSlotChangeTracker(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.TimeSlotChangeTracker);
    }

    public static bool RemoveToggleDoor(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.ToggleDoor);
    }

    public static bool RemoveTotalHarvestAccumulated(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.TotalHarvestAccumulated);
    }

    /// <summary>
    /// TrackItemsNearby and TrackItemsNearbyEditor are separate ids. Removing the first leaves the
    /// Editor variant on the entity, and the reverse.
    /// </summary>
    public static bool RemoveTrackItemsNearby(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.TrackItemsNearby);
    }

    public static bool RemoveTrackItemsNearbyEditor(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.TrackItemsNearbyEditor);
    }

    /// <summary>
    /// Training and TrainingCorrupted are distinct ids. Removing Training does not clear
    /// TrainingCorrupted, so code that resets both must call both helpers.
    /// </summary>
    public static bool RemoveTraining(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.Training);
    }

    public static bool RemoveTrainingCorrupted(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.TrainingCorrupted);
    }

    /// <summary>
    /// TransitionArea, TransitionLastArea and TransitionTexture are three separate ids. Each
    /// Transition helper removes one component and leaves the other two.
    /// </summary>
    public static bool RemoveTransitionArea(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.TransitionArea);
    }

    public static bool RemoveTransitionLastArea(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.TransitionLastArea);
    }

    public static bool RemoveTransitionTexture(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.TransitionTexture);
    }

    public static bool RemoveTrash(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.Trash);
    }

    /// <summary>
    /// TriggerAfterDays and TriggerOnHarvestComplete each pass their own id, so removing one
    /// trigger component keeps the other.
    /// </summary>
    public static bool RemoveTriggerAfterDays(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.TriggerAfterDays);
    }

    public static bool RemoveTriggerOnHarvestComplete(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.TriggerOnHarvestComplete);
    }

    public static bool RemoveTutorialWatcher(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.TutorialWatcher);
    }

    public static bool RemoveTv(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.Tv);
    }

    public static bool RemoveUiOffset(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.UiOffset);
    }

    public static bool RemoveUnderAttackHistory(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.UnderAttackHistory);
    }

    public static bool RemoveUnfoldBuff(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.UnfoldBuff);
    }

    public static bool RemoveVirus(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.Virus);
    }

    public static bool RemoveWaitForSecondsBefore(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.WaitForSecondsBefore);
    }

    public static bool RemoveWaitingForQuest(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.WaitingForQuest);
    }

    public static bool RemoveWalkToInteract(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.WalkToInteract);
    }

    /// <summary>
    /// WasInInteractionRange and WasInteracted are different ids. Clearing one leaves the other, so
    /// both must be removed when an interaction state is fully reset.
    /// </summary>
    public static bool RemoveWasInInteractionRange(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.WasInInteractionRange);
    }

    public static bool RemoveWasInteracted(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.WasInteracted);
    }

    public static bool RemoveWasKicked(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.WasKicked);
    }

    public static bool RemoveWavyMovement(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.WavyMovement);
    }

    public static bool RemoveWeight(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.Weight);
    }

    /// <summary>
    /// Wet and WetModifier are separate ids. RemoveWet leaves a WetModifier component on the entity
    /// unless RemoveWetModifier is also called.
    /// </summary>
    public static bool RemoveWet(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.Wet);
    }

    public static bool RemoveWetModifier(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.WetModifier);
    }

    /// <summary>
    /// WorkbenchId and WorkbenchNotificationTracker are distinct ids, so removing the id component
    /// does not take the tracker with it.
    /// </summary>
    public static bool RemoveWorkbenchId(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.WorkbenchId);
    }

    public static bool RemoveWorkbenchNotificationTracker(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.WorkbenchNotificationTracker);
    }

    public static bool RemoveWorldCustomPalette(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.WorldCustomPalette);
    }

    /// <summary>
    /// RemoveZoom is the last Remove helper. The Has helpers that follow read ids from
    /// NeverwayMessageTypes rather than NeverwayComponentTypes, so the two tables are never mixed
    /// within one helper.
    /// </summary>
    public static bool RemoveZoom(this Entity e)
    {
        return e.RemoveComponent(NeverwayComponentTypes.Zoom);
    }

    /// <summary>
    /// Has* helpers check only whether a message of this type id is present on the entity this
    /// frame. They never look at the payload, so two messages of the same type with different ids
    /// or buttons cannot be told apart here.
    /// </summary>
    public static bool HasAdvanceMessage(this Entity e)
    {
        // HasMessage receives only the id and its bool is returned unchanged, so what true and
        // false mean is set entirely inside HasMessage.
        return e.HasMessage(NeverwayMessageTypes.AdvanceMessage);
    }

    public static bool HasAgentInputMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.AgentInputMessage);
    }

    public static bool HasAgentReleaseInputMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.AgentReleaseInputMessage);
    }

    public static bool HasAppearBalloonMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.AppearBalloonMessage);
    }

    public static bool HasArrivedMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.ArrivedMessage);
    }

    /// <summary>
    /// AttackedByMessage and AttemptedToAttackMessage are separate ids. A check for one never
    /// reports the other, even when both concern the same attack.
    /// </summary>
    public static bool HasAttackedByMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.AttackedByMessage);
    }

    public static bool HasAttemptedToAttackMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.AttemptedToAttackMessage);
    }

    public static bool HasAttemptedToInteractMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.AttemptedToInteractMessage);
    }

    public static bool HasBakePaletteMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.BakePaletteMessage);
    }

    public static bool HasBattleAreaCompleteMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.BattleAreaCompleteMessage);
    }

    public static bool HasBottomUiNotificationMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.BottomUiNotificationMessage);
    }

    public static bool HasButtonMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.ButtonMessage);
    }

    public static bool HasChangeWindowMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.ChangeWindowMessage);
    }

    public static bool HasClearMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.ClearMessage);
    }

    /// <summary>
    /// ClosedMessage and CloseMessage differ by a single letter but are separate ids. Calling the
    /// wrong helper compiles and silently checks the other message.
    /// </summary>
    public static bool HasClosedMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.ClosedMessage);
    }

    public static bool HasCloseMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.CloseMessage);
    }

    /// <summary>
    /// ContinueMessage and NpcContinueMessage are distinct ids, so HasContinueMessage says nothing
    /// about an NpcContinueMessage on the same entity.
    /// </summary>
    public static bool HasContinueMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.ContinueMessage);
    }

    public static bool HasDamageReceivedMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.DamageReceivedMessage);
    }

    public static bool HasDelayMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.DelayMessage);
    }

    public static bool HasDrawMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.DrawMessage);
    }

    /// <summary>
    /// EnterModifierAreaMessage and ExitModifierAreaMessage have their own ids, separate from the
    /// plain ExitMessage checked by HasExitMessage.
    /// </summary>
    public static bool HasEnterModifierAreaMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.EnterModifierAreaMessage);
    }

    public static bool HasExitMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.ExitMessage);
    }

    public static bool HasExitModifierAreaMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.ExitModifierAreaMessage);
    }

    public static bool HasForceExecutionMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.ForceExecutionMessage);
    }

    public static bool HasForwardRoutineMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.ForwardRoutineMessage);
    }

    public static bool HasHarvestMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.HarvestMessage);
    }

    public static bool HasHideMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.HideMessage);
    }

    public static bool HasHitShieldMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.HitShieldMessage);
    }

    public static bool HasIgnoreInputMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.IgnoreInputMessage);
    }

    public static bool HasInteractionCompleteMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.InteractionCompleteMessage);
    }

    public static bool HasInteractionUiWarningMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.InteractionUiWarningMessage);
    }

    public static bool HasInterruptMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.InterruptMessage);
    }

    public static bool HasIsBeingSitMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.IsBeingSitMessage);
    }

    public static bool HasIsMidnightMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.IsMidnightMessage);
    }

    public static bool HasItemFoundMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.ItemFoundMessage);
    }

    public static bool HasItemsUpdatedMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.ItemsUpdatedMessage);
    }

    public static bool HasJobCompleteMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.JobCompleteMessage);
    }

    public static bool HasLevelExperienceUiMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.LevelExperienceUiMessage);
    }

    public static bool HasLockMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.LockMessage);
    }

    public static bool HasLoseMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.LoseMessage);
    }

    public static bool HasMoveMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.MoveMessage);
    }

    public static bool HasNextMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.NextMessage);
    }

    public static bool HasNpcContinueMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.NpcContinueMessage);
    }

    /// <summary>
    /// NpcPauseMessage and PauseMessage are separate ids. Checking one never reflects the other.
    /// </summary>
    public static bool HasNpcPauseMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.NpcPauseMessage);
    }

    public static bool HasOnBreakActivityChosenMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.OnBreakActivityChosenMessage);
    }

    public static bool HasOnDeathMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.OnDeathMessage);
    }

    public static bool HasOnGameScenarioChangedMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.OnGameScenarioChangedMessage);
    }

    public static bool HasOnGiftMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.OnGiftMessage);
    }

    public static bool HasOnNpcFinishedEarlyMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.OnNpcFinishedEarlyMessage);
    }

    public static bool HasOnRainStartMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.OnRainStartMessage);
    }

    public static bool HasOnRuleChangedMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.OnRuleChangedMessage);
    }

    public static bool HasOnTimeSlotChangeMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.OnTimeSlotChangeMessage);
    }

    /// <summary>
    /// OpenedMessage and OpenMessage are distinct ids, like ClosedMessage and CloseMessage above,
    /// so the exact name picks which one is checked.
    /// </summary>
    public static bool HasOpenedMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.OpenedMessage);
    }

    public static bool HasOpenMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.OpenMessage);
    }

    public static bool HasPauseMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.PauseMessage);
    }

    public static bool HasPostHitMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.PostHitMessage);
    }

    public static bool HasRefreshMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.RefreshMessage);
    }

    public static bool HasReleaseMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.ReleaseMessage);
    }

    public static bool HasResetMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.ResetMessage);
    }

    public static bool HasRestockedMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.RestockedMessage);
    }

    public static bool HasShowInfoMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.ShowInfoMessage);
    }

    public static bool HasSkillCastMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.SkillCastMessage);
    }

    public static bool HasSkipMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.SkipMessage);
    }

    public static bool HasStaminaChangedMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.StaminaChangedMessage);
    }

    /// <summary>
    /// StartBombMessage and StartMessage are separate ids. HasStartMessage does not report a
    /// StartBombMessage.
    /// </summary>
    public static bool HasStartBombMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.StartBombMessage);
    }

    public static bool HasStartMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.StartMessage);
    }

    public static bool HasStatusMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.StatusMessage);
    }

    /// <summary>
    /// StopMessage is a message id and shares no id with the Stop components removed above.
    /// Removing StopSkills, for example, does not pass this id anywhere.
    /// </summary>
    public static bool HasStopMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.StopMessage);
    }

    public static bool HasStoryTagMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.StoryTagMessage);
    }

    public static bool HasStunMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.StunMessage);
    }

    /// <summary>
    /// Declared internal, unlike its neighbours, so this check can only be called from inside this
    /// assembly.
    /// </summary>
    internal static bool HasSwordReactionMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.SwordReactionMessage);
    }

    /// <summary>
    /// TeleportedMessage is looked up in the message table. The Teleport and TeleporterId
    /// components are looked up in the component table, so their presence does not enter this
    /// check.
    /// </summary>
    public static bool HasTeleportedMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.TeleportedMessage);
    }

    public static bool HasTodoChangedMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.TodoChangedMessage);
    }

    public static bool HasToggleBuildingMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.ToggleBuildingMessage);
    }

    public static bool HasToggleCheckpointMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.ToggleCheckpointMessage);
    }

    public static bool HasToggleLampMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.ToggleLampMessage);
    }

    /// <summary>
    /// TriggeredMessage and TriggerSitMessage are distinct ids. Each helper checks only its own.
    /// </summary>
    public static bool HasTriggeredMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.TriggeredMessage);
    }

    public static bool HasTriggerSitMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.TriggerSitMessage);
    }

    public static bool HasUseMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.UseMessage);
    }

    public static bool HasWinMessage(this Entity e)
    {
        return e.HasMessage(NeverwayMessageTypes.WinMessage);
    }

    /// <summary>
    /// Each Send* helper pairs a NeverwayMessageTypes id with a payload of the matching type. The
    /// id, not the payload's runtime type, is what Has* looks up, so the two must stay in step if
    /// either is renamed.
    /// </summary>
    public static void SendAdvanceMessage(this Entity e)
    {
        // Unlike most parameterless senders here, this one builds the payload with new() rather
        // than default. For a struct, new() runs any parameterless constructor the type declares,
        // while default(...) always gives all-zero fields. Keep the form that is there when
        // editing, or the payload may change.
        e.SendMessage(NeverwayMessageTypes.AdvanceMessage, new Road.Messages.AdvanceMessage());
    }

    /// <summary>
    /// The int is passed straight into the AdvanceMessage constructor. SendAdvanceMessage(3) sends
    /// AdvanceMessage(3), while the parameterless overload above sends whatever new() builds.
    /// </summary>
    public static void SendAdvanceMessage(this Entity e, int id)
    {
        e.SendMessage(NeverwayMessageTypes.AdvanceMessage, new Road.Messages.AdvanceMessage(id));
    }

    /// <summary>
    /// Overloads that take a ready-made message send it as is, so a caller can reuse a payload
    /// built elsewhere.
    /// </summary>
    public static void SendAdvanceMessage(this Entity e, Road.Messages.AdvanceMessage message)
    {
        e.SendMessage(NeverwayMessageTypes.AdvanceMessage, message);
    }

    public static void SendAgentInputMessage(this Entity e, int button, Road.Messages.InputStyle inputStyle)
    {
        // Arguments reach the constructor in the same order. SendAgentInputMessage(2, style)
        // builds AgentInputMessage(2, style) and sends it under the AgentInputMessage id.
        e.SendMessage(NeverwayMessageTypes.AgentInputMessage, new Road.Messages.AgentInputMessage(button, inputStyle));
    }

    public static void SendAgentInputMessage(this Entity e)
    {
        // default(...) gives an all-zero payload, so button 0 and the zero InputStyle are sent.
        // Receivers that treat 0 as a real button will not see this as "no input".
        e.SendMessage(NeverwayMessageTypes.AgentInputMessage, default(Road.Messages.AgentInputMessage));
    }

    public static void SendAgentInputMessage(this Entity e, Road.Messages.AgentInputMessage message)
    {
        e.SendMessage(NeverwayMessageTypes.AgentInputMessage, message);
    }

    public static void SendAgentReleaseInputMessage(this Entity e, int button)
    {
        // The release payload carries only the button and no InputStyle.
        // SendAgentReleaseInputMessage(2) builds AgentReleaseInputMessage(2).
        e.SendMessage(NeverwayMessageTypes.AgentReleaseInputMessage, new Road.Messages.AgentReleaseInputMessage(button));
    }

    public static void SendAgentReleaseInputMessage(this Entity e)
    {
        // All-zero payload, so the released button is 0. Use the button overload when the receiver
        // needs to know which input was released.
        e.SendMessage(NeverwayMessageTypes.AgentReleaseInputMessage, default(Road.Messages.AgentReleaseInputMessage));
    }

    public static void SendAgentReleaseInputMessage(this Entity e, Road.Messages.AgentReleaseInputMessage message)
    {
        e.SendMessage(NeverwayMessageTypes.AgentReleaseInputMessage, message);
    }

    /// <summary>
    /// The bool is passed through as given. SendAppearBalloonMessage(true) builds
    /// AppearBalloonMessage(true), and false builds AppearBalloonMessage(false), the same payload
    /// the parameterless overload sends.
    /// </summary>
    public static void SendAppearBalloonMessage(this Entity e, bool appear)
    {
        e.SendMessage(NeverwayMessageTypes.AppearBalloonMessage, new Road.Messages.AppearBalloonMessage(appear));
    }

    public static void SendAppearBalloonMessage(this Entity e)
    {
        // default(...) sets appear to false, so this parameterless call behaves like a request to
        // hide the balloon rather than show it.
        e.SendMessage(NeverwayMessageTypes.AppearBalloonMessage, default(Road.Messages.AppearBalloonMessage));
    }

    public static void SendAppearBalloonMessage(this Entity e, Road.Messages.AppearBalloonMessage message)
    {
        e.SendMessage(NeverwayMessageTypes.AppearBalloonMessage, message);
    }

    /// <summary>
    /// ArrivedMessage is built with default here. Only its two overloads exist in this file: this
    /// one and the one that takes a ready-made message.
    /// </summary>
    public static void SendArrivedMessage(this Entity e)
    {
        e.SendMessage(NeverwayMessageTypes.ArrivedMessage, default(Road.Messages.ArrivedMessage));
    }

    public static void SendArrivedMessage(this Entity e, Road.Messages.ArrivedMessage message)
    {
        e.SendMessage(NeverwayMessageTypes.ArrivedMessage, message);
    }

    /// <summary>
    /// Since int converts to float implicitly, SendAttackedByMessage(17, 3) compiles and sends
    /// AttackedByMessage(17f, 3), with 17 taken as the time. Keep the time first when calling.
    /// </summary>
    public static void SendAttackedByMessage(this Entity e, float @when, int attacker)
    {
        // The @ prefix lets the contextual keyword "when" be used as a parameter name. It has no
        // effect at run time.
        e.SendMessage(NeverwayMessageTypes.AttackedByMessage, new Road.Messages.AttackedByMessage(@when, attacker));
    }

    public static void SendAttackedByMessage(this Entity e)
    {
        // An all-zero payload means a time of 0 and an attacker of 0. Receivers that order attacks
        // by time will see this as the earliest possible one.
        e.SendMessage(NeverwayMessageTypes.AttackedByMessage, default(Road.Messages.AttackedByMessage));
    }

    public static void SendAttackedByMessage(this Entity e, Road.Messages.AttackedByMessage message)
    {
        e.SendMessage(NeverwayMessageTypes.AttackedByMessage, message);
    }

    public static void SendAttemptedToAttackMessage(this Entity e)
    {
        // Built with new() rather than default, so any parameterless constructor on the message
        // runs.
        e.SendMessage(NeverwayMessageTypes.AttemptedToAttackMessage, new Road.Messages.AttemptedToAttackMessage());
    }

    public static void SendAttemptedToAttackMessage(this Entity e, Road.Messages.AttemptedToAttackMessage message)
    {
        e.SendMessage(NeverwayMessageTypes.AttemptedToAttackMessage, message);
    }

    public static void SendAttemptedToInteractMessage(this Entity e)
    {
        // Sends an all-zero payload. Receivers should treat it as a signal and not read fields
        // from it.
        e.SendMessage(NeverwayMessageTypes.AttemptedToInteractMessage, default(Road.Messages.AttemptedToInteractMessage));
    }

    public static void SendAttemptedToInteractMessage(this Entity e, Road.Messages.AttemptedToInteractMessage message)
    {
        e.SendMessage(NeverwayMessageTypes.AttemptedToInteractMessage, message);
    }

    /// <summary>
    /// BakePaletteMessage is sent as default, so any fields it has are zero or null.
    /// </summary>
    public static void SendBakePaletteMessage(this Entity e)
    {
        e.SendMessage(NeverwayMessageTypes.BakePaletteMessage, default(Road.Messages.BakePaletteMessage));
    }

    public static void SendBakePaletteMessage(this Entity e, Road.Messages.BakePaletteMessage message)
    {
        e.SendMessage(NeverwayMessageTypes.BakePaletteMessage, message);
    }

    /// <summary>
    /// BattleAreaCompleteMessage is sent as default; a caller that needs other field values must
    /// use the overload that takes a message.
    /// </summary>
    public static void SendBattleAreaCompleteMessage(this Entity e)
    {
        e.SendMessage(NeverwayMessageTypes.BattleAreaCompleteMessage, default(Road.Messages.BattleAreaCompleteMessage));
    }

    public static void SendBattleAreaCompleteMessage(this Entity e, Road.Messages.BattleAreaCompleteMessage message)
    {
        e.SendMessage(NeverwayMessageTypes.BattleAreaCompleteMessage, message);
    }

    /// <summary>
    /// This overload ties a quantity to an item Guid. The next two take a notification kind
    /// instead, so pick the overload that matches the constructor the receiver expects to read.
    /// </summary>
    public static void SendBottomUiNotificationMessage(this Entity e, System.Guid item, int quantity)
    {
        e.SendMessage(NeverwayMessageTypes.BottomUiNotificationMessage, new Road.Messages.BottomUiNotificationMessage(item, quantity));
    }

    /// <summary>
    /// Only the kind is passed, so every other field of the payload is whatever this constructor
    /// sets.
    /// </summary>
    public static void SendBottomUiNotificationMessage(this Entity e, Road.Messages.BottomUiNotificationKind kind)
    {
        e.SendMessage(NeverwayMessageTypes.BottomUiNotificationMessage, new Road.Messages.BottomUiNotificationMessage(kind));
    }

    /// <summary>
    /// SendBottomUiNotificationMessage(kind, 3) builds BottomUiNotificationMessage(kind, 3). The
    /// quantity is passed through without any range check, so 0 or a negative number is sent
    /// unchanged.
    /// </summary>
    public static void SendBottomUiNotificationMessage(this Entity e, Road.Messages.BottomUiNotificationKind kind, int quantity)
    {
        e.SendMessage(NeverwayMessageTypes.BottomUiNotificationMessage, new Road.Messages.BottomUiNotificationMessage(kind, quantity));
    }

    public static void SendBottomUiNotificationMessage(this Entity e)
    {
        // default(...) leaves the item as Guid.Empty, the kind as its zero value and the quantity
        // as 0.
        e.SendMessage(NeverwayMessageTypes.BottomUiNotificationMessage, default(Road.Messages.BottomUiNotificationMessage));
    }

    public static void SendBottomUiNotificationMessage(this Entity e, Road.Messages.BottomUiNotificationMessage message)
    {
        e.SendMessage(NeverwayMessageTypes.BottomUiNotificationMessage, message);
    }

    public static void SendButtonMessage(this Entity e)
    {
        // Built with new() rather than default, so any parameterless constructor on ButtonMessage
        // runs.
        e.SendMessage(NeverwayMessageTypes.ButtonMessage, new Road.Messages.ButtonMessage());
    }

    public static void SendButtonMessage(this Entity e, Road.Messages.ButtonMessage message)
    {
        e.SendMessage(NeverwayMessageTypes.ButtonMessage, message);
    }

    public static void SendChangeWindowMessage(this Entity e)
    {
        // Built with new() rather than default, so any parameterless constructor on
        // ChangeWindowMessage runs and the flags may not be zero.
        e.SendMessage(NeverwayMessageTypes.ChangeWindowMessage, new Road.StateMachines.ChangeWindowMessage());
    }

    public static void SendChangeWindowMessage(this Entity e, Road.StateMachines.DigitalWindowsProperties flags)
    {
        // The flags are passed through as given. Combining DigitalWindowsProperties values is left
        // to the caller.
        e.SendMessage(NeverwayMessageTypes.ChangeWindowMessage, new Road.StateMachines.ChangeWindowMessage(flags));
    }

    /// <summary>
    /// ChangeWindowMessage comes from Road.StateMachines, not Road.Messages like every other
    /// payload here. Any rename or move must follow that namespace.
    /// </summary>
    public static void SendChangeWindowMessage(this Entity e, Road.StateMachines.ChangeWindowMessage message)
    {
        e.SendMessage(NeverwayMessageTypes.ChangeWindowMessage, message);
    }

    /// <summary>
    /// ClearMessage is sent as default, so its fields hold zero values.
    /// </summary>
    public static void SendClearMessage(this Entity e)
    {
        e.SendMessage(NeverwayMessageTypes.ClearMessage, default(Road.Messages.ClearMessage));
    }

    public static void SendClearMessage(this Entity e, Road.Messages.ClearMessage message)
    {
        e.SendMessage(NeverwayMessageTypes.ClearMessage, message);
    }

    /// <summary>
    /// SendClosedMessage and SendCloseMessage below use different ids, matching HasClosedMessage
    /// and HasCloseMessage respectively.
    /// </summary>
    public static void SendClosedMessage(this Entity e)
    {
        e.SendMessage(NeverwayMessageTypes.ClosedMessage, default(Road.Messages.ClosedMessage));
    }

    public static void SendClosedMessage(this Entity e, Road.Messages.ClosedMessage message)
    {
        e.SendMessage(NeverwayMessageTypes.ClosedMessage, message);
    }

    /// <summary>
    /// CloseMessage is sent as default under its own id, which is distinct from ClosedMessage.
    /// </summary>
    public static void SendCloseMessage(this Entity e)
    {
        e.SendMessage(NeverwayMessageTypes.CloseMessage, default(Road.Messages.CloseMessage));
    }

    public static void SendCloseMessage(this Entity e, Road.Messages.CloseMessage message)
    {
        e.SendMessage(NeverwayMessageTypes.CloseMessage, message);
    }

    /// <summary>
    /// SendContinueMessage and HasContinueMessage share NeverwayMessageTypes.ContinueMessage, so
    /// renaming that field means updating both helpers. Neither uses the NpcContinueMessage id.
    /// </summary>
    public static void SendContinueMessage(this Entity e)
    {
        // Sends an all-zero payload. Receivers should treat it as a signal and not read fields
        // from it.
        e.SendMessage(NeverwayMessageTypes.ContinueMessage, default(Road.Messages.ContinueMessage));
    }
}
