/*
 * Wraps Entity.SendMessage and Entity.RemoveMessage in one named extension method per message
 * kind, so callers write e.SendStunMessage(...) or e.RemoveStunMessage() instead of passing a
 * NeverwayMessageTypes key by hand. Each Send wrapper pairs that kind's key with a message value.
 * Most kinds get three overloads: one builds the message from its fields, one sends a default or
 * parameterless instance, and one forwards a message the caller already built. Each Remove wrapper
 * passes only the key and returns the bool from Entity.RemoveMessage. A Send and Remove wrapper of
 * the same kind name the same key, which is what lets them pair up.
 */
using Bang.Entities;
using Road.Messages.Dialogues;
using Road.Messages.Puzzle;
using System;

namespace Bang.Entities;

public static partial class NeverwayEntityExtensions
{
    #region Send Messages

    /// <summary>
    /// Builds the message from the tag, so e.SendStoryTagMessage(t) makes the same call as
    /// e.SendMessage(NeverwayMessageTypes.StoryTagMessage, new StoryTagMessage(t)); the wrapper
    /// does not check the string for null or empty and hands it to the constructor as given.
    /// </summary>
    public static void SendStoryTagMessage(this Entity e, string tag) =>
        e.SendMessage(NeverwayMessageTypes.StoryTagMessage, new StoryTagMessage(tag));
    /// <summary>
    /// Sends default(StoryTagMessage), which has every field zeroed if the type is a struct and is
    /// a null reference if it is a class, so receivers cannot count on a tag being present.
    /// </summary>
    public static void SendStoryTagMessage(this Entity e) =>
        e.SendMessage(NeverwayMessageTypes.StoryTagMessage, default(StoryTagMessage));
    /// <summary>
    /// Pass-through form for a message built elsewhere; only the key is added, and the value
    /// reaches SendMessage unchanged.
    /// </summary>
    public static void SendStoryTagMessage(this Entity e, StoryTagMessage message) =>
        e.SendMessage(NeverwayMessageTypes.StoryTagMessage, message);
    /// <summary>
    /// Worked case: SendStunMessage(0.5f, 2f, true) sends new StunMessage(0.5f, 2f, true) under the
    /// StunMessage key; the three arguments go to the constructor in this order, and no range check
    /// is made on either float.
    /// </summary>
    public static void SendStunMessage(this Entity e, float chance, float duration, bool pierce) =>
        e.SendMessage(NeverwayMessageTypes.StunMessage, new global::Road.Messages.StunMessage(chance, duration, pierce));
    /// <summary>
    /// The global:: prefix makes Road.Messages resolve from the root namespace rather than relative
    /// to Bang.Entities, where this class is declared; the default value has zero or false in each
    /// field if the type is a struct.
    /// </summary>
    public static void SendStunMessage(this Entity e) =>
        e.SendMessage(NeverwayMessageTypes.StunMessage, default(global::Road.Messages.StunMessage));
    /// <summary>
    /// Forwards a caller-built StunMessage, for when its values are computed or reused elsewhere.
    /// </summary>
    public static void SendStunMessage(this Entity e, global::Road.Messages.StunMessage message) =>
        e.SendMessage(NeverwayMessageTypes.StunMessage, message);
    /// <summary>
    /// The Send and Remove wrappers for this kind are internal, so only code in the same assembly
    /// can call them, unlike the public wrappers around them; the Line array is passed straight to
    /// the constructor.
    /// </summary>
    internal static void SendSwordReactionMessage(this Entity e, Murder.Core.Dialogs.Line[] lines) =>
        e.SendMessage(NeverwayMessageTypes.SwordReactionMessage, new SwordReactionMessage(lines));
    internal static void SendSwordReactionMessage(this Entity e) =>
        e.SendMessage(NeverwayMessageTypes.SwordReactionMessage, default(SwordReactionMessage));
    internal static void SendSwordReactionMessage(this Entity e, SwordReactionMessage message) =>
        e.SendMessage(NeverwayMessageTypes.SwordReactionMessage, message);
    /// <summary>
    /// TeleportedMessage has no field-taking overload here, only the default and pass-through
    /// forms; ToggleCheckpoint, TriggerSit, Use and Win follow the same two-overload pattern.
    /// </summary>
    public static void SendTeleportedMessage(this Entity e) =>
        e.SendMessage(NeverwayMessageTypes.TeleportedMessage, default(global::Road.Messages.TeleportedMessage));
    public static void SendTeleportedMessage(this Entity e, global::Road.Messages.TeleportedMessage message) =>
        e.SendMessage(NeverwayMessageTypes.TeleportedMessage, message);
    public static void SendTodoChangedMessage(this Entity e) =>
        e.SendMessage(NeverwayMessageTypes.TodoChangedMessage, new global::Road.Messages.TodoChangedMessage());
    /// <summary>
    /// The Guid and style are forwarded to the constructor in that order; System.Guid is written in
    /// full even though System is imported, and both spellings name the same type.
    /// </summary>
    public static void SendTodoChangedMessage(this Entity e, System.Guid todo, global::Road.Messages.TodoChangedMessage.TodoChangedStyle style) =>
        e.SendMessage(NeverwayMessageTypes.TodoChangedMessage, new global::Road.Messages.TodoChangedMessage(todo, style));
    public static void SendTodoChangedMessage(this Entity e, global::Road.Messages.TodoChangedMessage message) =>
        e.SendMessage(NeverwayMessageTypes.TodoChangedMessage, message);
    public static void SendToggleBuildingMessage(this Entity e) =>
        e.SendMessage(NeverwayMessageTypes.ToggleBuildingMessage, new global::Road.Messages.ToggleBuildingMessage());
    /// <summary>
    /// Example: SendToggleBuildingMessage(true) sends new ToggleBuildingMessage(true) under the
    /// ToggleBuildingMessage key, and the flag is forwarded unchanged.
    /// </summary>
    public static void SendToggleBuildingMessage(this Entity e, bool open) =>
        e.SendMessage(NeverwayMessageTypes.ToggleBuildingMessage, new global::Road.Messages.ToggleBuildingMessage(open));
    public static void SendToggleBuildingMessage(this Entity e, global::Road.Messages.ToggleBuildingMessage message) =>
        e.SendMessage(NeverwayMessageTypes.ToggleBuildingMessage, message);
    /// <summary>
    /// Sends default(ToggleCheckpointMessage); to send set fields, build the message and use the
    /// overload below.
    /// </summary>
    public static void SendToggleCheckpointMessage(this Entity e) =>
        e.SendMessage(NeverwayMessageTypes.ToggleCheckpointMessage, default(global::Road.Messages.ToggleCheckpointMessage));
    public static void SendToggleCheckpointMessage(this Entity e, global::Road.Messages.ToggleCheckpointMessage message) =>
        e.SendMessage(NeverwayMessageTypes.ToggleCheckpointMessage, message);
    public static void SendToggleLampMessage(this Entity e) =>
        e.SendMessage(NeverwayMessageTypes.ToggleLampMessage, new global::Road.Messages.ToggleLampMessage());
    /// <summary>
    /// The lamp kind is handed to the ToggleLampMessage constructor as given, with no check here.
    /// </summary>
    public static void SendToggleLampMessage(this Entity e, global::Road.Messages.ToggleLampKind kind) =>
        e.SendMessage(NeverwayMessageTypes.ToggleLampMessage, new global::Road.Messages.ToggleLampMessage(kind));
    public static void SendToggleLampMessage(this Entity e, global::Road.Messages.ToggleLampMessage message) =>
        e.SendMessage(NeverwayMessageTypes.ToggleLampMessage, message);
    /// <summary>
    /// Example: SendTriggeredMessage(3) sends new TriggeredMessage(3); zero and negative ids are
    /// forwarded the same way, since the wrapper does not look at the value.
    /// </summary>
    public static void SendTriggeredMessage(this Entity e, int id) =>
        e.SendMessage(NeverwayMessageTypes.TriggeredMessage, new TriggeredMessage(id));
    /// <summary>
    /// Sends default(TriggeredMessage), which differs from SendTriggeredMessage(0) only if the
    /// constructor does more than store the id.
    /// </summary>
    public static void SendTriggeredMessage(this Entity e) =>
        e.SendMessage(NeverwayMessageTypes.TriggeredMessage, default(TriggeredMessage));
    public static void SendTriggeredMessage(this Entity e, TriggeredMessage message) =>
        e.SendMessage(NeverwayMessageTypes.TriggeredMessage, message);
    /// <summary>
    /// Only the default and pass-through forms exist for TriggerSitMessage.
    /// </summary>
    public static void SendTriggerSitMessage(this Entity e) =>
        e.SendMessage(NeverwayMessageTypes.TriggerSitMessage, default(global::Road.Messages.TriggerSitMessage));
    public static void SendTriggerSitMessage(this Entity e, global::Road.Messages.TriggerSitMessage message) =>
        e.SendMessage(NeverwayMessageTypes.TriggerSitMessage, message);
    /// <summary>
    /// Sends default(UseMessage) under the UseMessage key.
    /// </summary>
    public static void SendUseMessage(this Entity e) =>
        e.SendMessage(NeverwayMessageTypes.UseMessage, default(global::Road.Messages.UseMessage));
    public static void SendUseMessage(this Entity e, global::Road.Messages.UseMessage message) =>
        e.SendMessage(NeverwayMessageTypes.UseMessage, message);
    /// <summary>
    /// Sends default(WinMessage); a caller that needs fields set must build the message and use the
    /// pass-through overload below.
    /// </summary>
    public static void SendWinMessage(this Entity e) =>
        e.SendMessage(NeverwayMessageTypes.WinMessage, default(global::Road.Messages.WinMessage));
    public static void SendWinMessage(this Entity e, global::Road.Messages.WinMessage message) =>
        e.SendMessage(NeverwayMessageTypes.WinMessage, message);

    #endregion Send Messages
    #region Remove Messages

    /// <summary>
    /// Each Remove wrapper forwards only the key and returns the bool from Entity.RemoveMessage as
    /// is; it does not inspect that bool, so callers decide what false means. This region also
    /// covers kinds whose Send wrappers are not declared in this file.
    /// </summary>
    public static bool RemoveAdvanceMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.AdvanceMessage);
    /// <summary>
    /// AgentInputMessage and AgentReleaseInputMessage are separate members of NeverwayMessageTypes
    /// with separate wrappers; use the one whose key the message was sent under.
    /// </summary>
    public static bool RemoveAgentInputMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.AgentInputMessage);
    public static bool RemoveAgentReleaseInputMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.AgentReleaseInputMessage);
    public static bool RemoveAppearBalloonMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.AppearBalloonMessage);
    public static bool RemoveArrivedMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.ArrivedMessage);
    public static bool RemoveAttackedByMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.AttackedByMessage);
    public static bool RemoveAttemptedToAttackMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.AttemptedToAttackMessage);
    public static bool RemoveAttemptedToInteractMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.AttemptedToInteractMessage);
    public static bool RemoveBakePaletteMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.BakePaletteMessage);
    public static bool RemoveBattleAreaCompleteMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.BattleAreaCompleteMessage);
    public static bool RemoveBottomUiNotificationMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.BottomUiNotificationMessage);
    public static bool RemoveButtonMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.ButtonMessage);
    public static bool RemoveChangeWindowMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.ChangeWindowMessage);
    public static bool RemoveClearMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.ClearMessage);
    /// <summary>
    /// ClosedMessage and CloseMessage differ by one letter and have separate wrappers; pick the one
    /// whose key matches the message sent.
    /// </summary>
    public static bool RemoveClosedMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.ClosedMessage);
    public static bool RemoveCloseMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.CloseMessage);
    /// <summary>
    /// ContinueMessage and NpcContinueMessage are separate keys with their own wrappers, as are
    /// PauseMessage and NpcPauseMessage.
    /// </summary>
    public static bool RemoveContinueMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.ContinueMessage);
    public static bool RemoveDamageReceivedMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.DamageReceivedMessage);
    public static bool RemoveDelayMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.DelayMessage);
    public static bool RemoveDrawMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.DrawMessage);
    public static bool RemoveEnterModifierAreaMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.EnterModifierAreaMessage);
    public static bool RemoveExitMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.ExitMessage);
    public static bool RemoveExitModifierAreaMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.ExitModifierAreaMessage);
    public static bool RemoveForceExecutionMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.ForceExecutionMessage);
    public static bool RemoveForwardRoutineMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.ForwardRoutineMessage);
    public static bool RemoveHarvestMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.HarvestMessage);
    public static bool RemoveHideMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.HideMessage);
    public static bool RemoveHitShieldMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.HitShieldMessage);
    public static bool RemoveIgnoreInputMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.IgnoreInputMessage);
    public static bool RemoveInteractionCompleteMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.InteractionCompleteMessage);
    public static bool RemoveInteractionUiWarningMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.InteractionUiWarningMessage);
    public static bool RemoveInterruptMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.InterruptMessage);
    public static bool RemoveIsBeingSitMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.IsBeingSitMessage);
    public static bool RemoveIsMidnightMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.IsMidnightMessage);
    public static bool RemoveItemFoundMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.ItemFoundMessage);
    public static bool RemoveItemsUpdatedMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.ItemsUpdatedMessage);
    public static bool RemoveJobCompleteMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.JobCompleteMessage);
    public static bool RemoveLevelExperienceUiMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.LevelExperienceUiMessage);
    public static bool RemoveLockMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.LockMessage);
    public static bool RemoveLoseMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.LoseMessage);
    /// <summary>
    /// Removes by the MoveMessage key only; no message value is needed or compared.
    /// </summary>
    public static bool RemoveMoveMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.MoveMessage);
    public static bool RemoveNextMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.NextMessage);
    public static bool RemoveNpcContinueMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.NpcContinueMessage);
    public static bool RemoveNpcPauseMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.NpcPauseMessage);
    public static bool RemoveOnBreakActivityChosenMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.OnBreakActivityChosenMessage);
    public static bool RemoveOnDeathMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.OnDeathMessage);
    public static bool RemoveOnGameScenarioChangedMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.OnGameScenarioChangedMessage);
    public static bool RemoveOnGiftMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.OnGiftMessage);
    public static bool RemoveOnNpcFinishedEarlyMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.OnNpcFinishedEarlyMessage);
    public static bool RemoveOnRainStartMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.OnRainStartMessage);
    public static bool RemoveOnRuleChangedMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.OnRuleChangedMessage);
    public static bool RemoveOnTimeSlotChangeMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.OnTimeSlotChangeMessage);
    /// <summary>
    /// OpenedMessage and OpenMessage are separate members with separate wrappers, like
    /// ClosedMessage and CloseMessage.
    /// </summary>
    public static bool RemoveOpenedMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.OpenedMessage);
    public static bool RemoveOpenMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.OpenMessage);
    public static bool RemovePauseMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.PauseMessage);
    public static bool RemovePostHitMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.PostHitMessage);
    public static bool RemoveRefreshMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.RefreshMessage);
    public static bool RemoveReleaseMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.ReleaseMessage);
    public static bool RemoveResetMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.ResetMessage);
    public static bool RemoveRestockedMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.RestockedMessage);
    public static bool RemoveShowInfoMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.ShowInfoMessage);
    public static bool RemoveSkillCastMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.SkillCastMessage);
    public static bool RemoveSkipMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.SkipMessage);
    public static bool RemoveStaminaChangedMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.StaminaChangedMessage);
    public static bool RemoveStartBombMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.StartBombMessage);
    public static bool RemoveStartMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.StartMessage);
    public static bool RemoveStatusMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.StatusMessage);
    public static bool RemoveStopMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.StopMessage);
    /// <summary>
    /// From StoryTag through Win, each Remove wrapper uses the same key as the Send wrappers of the
    /// same name above, so the two sets pair one for one.
    /// </summary>
    public static bool RemoveStoryTagMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.StoryTagMessage);
    public static bool RemoveStunMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.StunMessage);
    /// <summary>
    /// Internal, matching the visibility of the SwordReaction Send wrappers.
    /// </summary>
    internal static bool RemoveSwordReactionMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.SwordReactionMessage);
    /// <summary>
    /// Uses the TeleportedMessage key, the same one both SendTeleportedMessage overloads use.
    /// </summary>
    public static bool RemoveTeleportedMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.TeleportedMessage);
    public static bool RemoveTodoChangedMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.TodoChangedMessage);
    public static bool RemoveToggleBuildingMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.ToggleBuildingMessage);
    public static bool RemoveToggleCheckpointMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.ToggleCheckpointMessage);
    /// <summary>
    /// Uses the ToggleLampMessage key, whichever ToggleLamp overload sent the message.
    /// </summary>
    public static bool RemoveToggleLampMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.ToggleLampMessage);
    public static bool RemoveTriggeredMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.TriggeredMessage);
    public static bool RemoveTriggerSitMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.TriggerSitMessage);
    public static bool RemoveUseMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.UseMessage);
    /// <summary>
    /// Removes under the WinMessage key that SendWinMessage uses; when no such message is present,
    /// the result is still whatever RemoveMessage returns.
    /// </summary>
    public static bool RemoveWinMessage(this Entity e) =>
        e.RemoveMessage(NeverwayMessageTypes.WinMessage);

    #endregion Remove Messages
}
