/*
 * Gives each message name an integer id by adding a fixed offset to
 * MurderComponentsLookup.MurderNextLookupId. The class keeps no state of its own. Every getter is
 * expression-bodied, so it reads the base again on each call and caches nothing, and all 80 ids
 * shift together if the base changes. The offsets run without gaps from 388 to 467, in
 * alphabetical order of the names with case ignored. Because each offset is used once, no two
 * properties here return the same id for a given base.
 */
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using System.Collections.Immutable;
using System.Numerics;

namespace Bang.Entities
{
    /// <summary>
    /// Contains properties about generated Types of Messages based on if this project is using the Message Types or not.
    /// Guaranteed to point to the right types, as long as this file is generated or properly filled..
    /// </summary>
    public static class NeverwayMessageTypes
    {
        /// <summary>
        /// This is the lowest id in the class, base plus 388. For example, with a base of 100 it
        /// returns 488. The value is computed on every read, so a read made before the base holds
        /// its final value gives a different number than a later read.
        /// </summary>
        public static int AdvanceMessage => MurderComponentsLookup.MurderNextLookupId + 388;
		
        public static int AgentInputMessage => MurderComponentsLookup.MurderNextLookupId + 389;
		
        public static int AgentReleaseInputMessage => MurderComponentsLookup.MurderNextLookupId + 390;
		
        public static int AppearBalloonMessage => MurderComponentsLookup.MurderNextLookupId + 391;
		
        public static int ArrivedMessage => MurderComponentsLookup.MurderNextLookupId + 392;
		
        public static int AttackedByMessage => MurderComponentsLookup.MurderNextLookupId + 393;
		
        public static int AttemptedToAttackMessage => MurderComponentsLookup.MurderNextLookupId + 394;
		
        public static int AttemptedToInteractMessage => MurderComponentsLookup.MurderNextLookupId + 395;
		
        public static int BakePaletteMessage => MurderComponentsLookup.MurderNextLookupId + 396;
		
        public static int BattleAreaCompleteMessage => MurderComponentsLookup.MurderNextLookupId + 397;
		
        public static int BottomUiNotificationMessage => MurderComponentsLookup.MurderNextLookupId + 398;
		
        /// <summary>
        /// Offsets rise by exactly one per entry, and this is the twelfth entry at 388 + 11 = 399.
        /// An id can therefore be checked against its position in the sorted list.
        /// </summary>
        public static int ButtonMessage => MurderComponentsLookup.MurderNextLookupId + 399;
		
        public static int ChangeWindowMessage => MurderComponentsLookup.MurderNextLookupId + 400;
		
        public static int ClearMessage => MurderComponentsLookup.MurderNextLookupId + 401;
		
        public static int ClosedMessage => MurderComponentsLookup.MurderNextLookupId + 402;
		
        /// <summary>
        /// ClosedMessage takes 402, one below CloseMessage, because ordering ignores case. The
        /// letter d in "Closed" sorts before the m in "CloseMessage", even though an ordinal
        /// comparison would put the capital M first.
        /// </summary>
        public static int CloseMessage => MurderComponentsLookup.MurderNextLookupId + 403;
		
        public static int ContinueMessage => MurderComponentsLookup.MurderNextLookupId + 404;
		
        public static int DamageReceivedMessage => MurderComponentsLookup.MurderNextLookupId + 405;
		
        public static int DelayMessage => MurderComponentsLookup.MurderNextLookupId + 406;
		
        public static int DrawMessage => MurderComponentsLookup.MurderNextLookupId + 407;
		
        public static int EnterModifierAreaMessage => MurderComponentsLookup.MurderNextLookupId + 408;
		
        /// <summary>
        /// ExitMessage sits at 409, between EnterModifierAreaMessage (408) and
        /// ExitModifierAreaMessage (410). Ids that share a prefix are not guaranteed to be grouped,
        /// because the order follows the whole name.
        /// </summary>
        public static int ExitMessage => MurderComponentsLookup.MurderNextLookupId + 409;
		
        public static int ExitModifierAreaMessage => MurderComponentsLookup.MurderNextLookupId + 410;
		
        public static int ForceExecutionMessage => MurderComponentsLookup.MurderNextLookupId + 411;
		
        public static int ForwardRoutineMessage => MurderComponentsLookup.MurderNextLookupId + 412;
		
        public static int HarvestMessage => MurderComponentsLookup.MurderNextLookupId + 413;
		
        public static int HideMessage => MurderComponentsLookup.MurderNextLookupId + 414;
		
        public static int HitShieldMessage => MurderComponentsLookup.MurderNextLookupId + 415;
		
        public static int IgnoreInputMessage => MurderComponentsLookup.MurderNextLookupId + 416;
		
        public static int InteractionCompleteMessage => MurderComponentsLookup.MurderNextLookupId + 417;
		
        public static int InteractionUiWarningMessage => MurderComponentsLookup.MurderNextLookupId + 418;
		
        public static int InterruptMessage => MurderComponentsLookup.MurderNextLookupId + 419;
		
        public static int IsBeingSitMessage => MurderComponentsLookup.MurderNextLookupId + 420;
		
        public static int IsMidnightMessage => MurderComponentsLookup.MurderNextLookupId + 421;
		
        public static int ItemFoundMessage => MurderComponentsLookup.MurderNextLookupId + 422;
		
        public static int ItemsUpdatedMessage => MurderComponentsLookup.MurderNextLookupId + 423;
		
        public static int JobCompleteMessage => MurderComponentsLookup.MurderNextLookupId + 424;
		
        public static int LevelExperienceUiMessage => MurderComponentsLookup.MurderNextLookupId + 425;
		
        public static int LockMessage => MurderComponentsLookup.MurderNextLookupId + 426;
		
        public static int LoseMessage => MurderComponentsLookup.MurderNextLookupId + 427;
		
        /// <summary>
        /// A new name inserted in sorted position above this entry would push the offset of every
        /// later entry up by one. Any id stored elsewhere as a raw integer would then point to a
        /// different message. Appending at the end avoids that shift.
        /// </summary>
        public static int MoveMessage => MurderComponentsLookup.MurderNextLookupId + 428;
		
        public static int NextMessage => MurderComponentsLookup.MurderNextLookupId + 429;
		
        public static int NpcContinueMessage => MurderComponentsLookup.MurderNextLookupId + 430;
		
        public static int NpcPauseMessage => MurderComponentsLookup.MurderNextLookupId + 431;
		
        public static int OnBreakActivityChosenMessage => MurderComponentsLookup.MurderNextLookupId + 432;
		
        public static int OnDeathMessage => MurderComponentsLookup.MurderNextLookupId + 433;
		
        public static int OnGameScenarioChangedMessage => MurderComponentsLookup.MurderNextLookupId + 434;
		
        public static int OnGiftMessage => MurderComponentsLookup.MurderNextLookupId + 435;
		
        public static int OnNpcFinishedEarlyMessage => MurderComponentsLookup.MurderNextLookupId + 436;
		
        public static int OnRainStartMessage => MurderComponentsLookup.MurderNextLookupId + 437;
		
        public static int OnRuleChangedMessage => MurderComponentsLookup.MurderNextLookupId + 438;
		
        public static int OnTimeSlotChangeMessage => MurderComponentsLookup.MurderNextLookupId + 439;
		
        /// <summary>
        /// OpenedMessage at 440 precedes OpenMessage at 441 for the same case-insensitive reason as
        /// ClosedMessage and CloseMessage.
        /// </summary>
        public static int OpenedMessage => MurderComponentsLookup.MurderNextLookupId + 440;
		
        public static int OpenMessage => MurderComponentsLookup.MurderNextLookupId + 441;
		
        public static int PauseMessage => MurderComponentsLookup.MurderNextLookupId + 442;
		
        public static int PostHitMessage => MurderComponentsLookup.MurderNextLookupId + 443;
		
        public static int RefreshMessage => MurderComponentsLookup.MurderNextLookupId + 444;
		
        public static int ReleaseMessage => MurderComponentsLookup.MurderNextLookupId + 445;
		
        public static int ResetMessage => MurderComponentsLookup.MurderNextLookupId + 446;
		
        public static int RestockedMessage => MurderComponentsLookup.MurderNextLookupId + 447;
		
        public static int ShowInfoMessage => MurderComponentsLookup.MurderNextLookupId + 448;
		
        public static int SkillCastMessage => MurderComponentsLookup.MurderNextLookupId + 449;
		
        public static int SkipMessage => MurderComponentsLookup.MurderNextLookupId + 450;
		
        public static int StaminaChangedMessage => MurderComponentsLookup.MurderNextLookupId + 451;
		
        public static int StartBombMessage => MurderComponentsLookup.MurderNextLookupId + 452;
		
        /// <summary>
        /// StartBombMessage takes 452 and StartMessage takes 453, because the capital B sorts
        /// before the capital M. Names that extend a shorter name can come before it.
        /// </summary>
        public static int StartMessage => MurderComponentsLookup.MurderNextLookupId + 453;
		
        public static int StatusMessage => MurderComponentsLookup.MurderNextLookupId + 454;
		
        public static int StopMessage => MurderComponentsLookup.MurderNextLookupId + 455;
		
        public static int StoryTagMessage => MurderComponentsLookup.MurderNextLookupId + 456;
		
        public static int StunMessage => MurderComponentsLookup.MurderNextLookupId + 457;
		
        public static int SwordReactionMessage => MurderComponentsLookup.MurderNextLookupId + 458;
		
        public static int TeleportedMessage => MurderComponentsLookup.MurderNextLookupId + 459;
		
        public static int TodoChangedMessage => MurderComponentsLookup.MurderNextLookupId + 460;
		
        public static int ToggleBuildingMessage => MurderComponentsLookup.MurderNextLookupId + 461;
		
        public static int ToggleCheckpointMessage => MurderComponentsLookup.MurderNextLookupId + 462;
		
        public static int ToggleLampMessage => MurderComponentsLookup.MurderNextLookupId + 463;
		
        /// <summary>
        /// TriggeredMessage (464) comes before TriggerSitMessage (465), since the e in "Triggered"
        /// sorts before the s in "TriggerSit" when case is ignored.
        /// </summary>
        public static int TriggeredMessage => MurderComponentsLookup.MurderNextLookupId + 464;
		
        public static int TriggerSitMessage => MurderComponentsLookup.MurderNextLookupId + 465;
		
        public static int UseMessage => MurderComponentsLookup.MurderNextLookupId + 466;
		
        /// <summary>
        /// This is the highest id, base plus 467. With a base of 100 it returns 567, so the block
        /// covers 467 − 388 + 1 = 80 consecutive ids. The next free offset after this entry is 468.
        /// </summary>
        public static int WinMessage => MurderComponentsLookup.MurderNextLookupId + 467;
	}
}
