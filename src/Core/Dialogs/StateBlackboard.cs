/*
 * Declares the board labelled "State": a flat set of read-only flags, counters and one text field,
 * each with a starting value. Some fields are tagged as triggers, and some carry reset attributes
 * keyed to the day, the slot or a number of days. The class holds no logic, and its values are
 * read elsewhere through the save's StateBlackboard. ExplainBarducCutscene, for example, polls
 * Barduc_ChooseDiscard, Barduc_JustWon and Barduc_JustLost there every frame.
 */
using Murder.Assets;
using Murder.Core.Dialogs;
using Murder.Diagnostics;
using Road.Assets;
using Road.Components.Interactions;

namespace Road.Core.Dialogs;

[Blackboard("State", false)]
public class StateBlackboard : IBlackboard
{
    public const string Name = "State";
    /// <summary>
    /// Static alias of Name, so the label can be read without an instance.
    /// </summary>
    public static string BlackboardName => Name;
    /// <summary>
    /// The kind is the single ClearOnNoDialogueRunning flag, unlike the tutorial board, which
    /// combines two.
    /// </summary>
    public BlackboardKind Kind => BlackboardKind.ClearOnNoDialogueRunning;

    [Trigger] public readonly bool SwordAttacked = false;
    /// <summary>
    /// Unlike SwordAttacked just above, this flag carries no Trigger attribute.
    /// </summary>
    public readonly bool IsAttacking = false;

    // Sword
    [Trigger] public readonly bool KilledThemAll = false;
    public readonly ThreatKind EnemyKilledKind = default;

    // Level up
    [Trigger] public readonly bool LeveledUp = false;
    /// <summary>
    /// Starts as an empty string rather than null.
    /// </summary>
    public readonly string JustLeveledUpName = string.Empty;

    [Trigger] public readonly bool AlmostDied = false;

    [Trigger] public readonly bool OpenedPuzzle = false;

    [Trigger] public readonly bool AskToOpenPuzzle = false;

    public readonly bool IgnoredMindwormDoorAtFirst = false;
    public readonly bool DidNotHelpAuroraFromClay = false;

    /// <summary>
    /// Starts at 3, the only numeric field here that does not start at zero.
    /// </summary>
    public readonly int Health = 3;

    public readonly int MinesPuzzleProgress = 0;

    [Trigger] public readonly bool OnServerRoomArea = false;
    [Trigger] public readonly bool TriedSwordWithLowStamina = false;
    [Trigger] public readonly bool WateredPlants = false;
    [Trigger] public readonly bool WentBackHome = false;
    public readonly bool FangMentionedCocoonLooksFamiliar = false;
    [Trigger] public readonly bool FangWhatAMess = false;
    [Trigger] public readonly bool FangSomeonesHere = false;
    [Trigger] public readonly bool EquippedHookshot = false;
    /// <summary>
    /// Its ResetAfterDays count of 7 is the largest on this board; the other day counts are 2 and
    /// 5.
    /// </summary>
    [ResetAfterDays(7)]
    public readonly bool FangTalkedAboutEquippedHookshot = false;
    [ResetOnDay]
    public readonly bool FangTalkedAboutFishing = false;
    [ResetOnDay]
    public readonly bool FangTalkedAboutFailedFishing = false;
    [ResetOnDay]
    public readonly bool FangTalkedAboutSucceededFishing = false;
    [ResetOnDay]
    public readonly bool TalkedEnteredPoisonedArea = false;
    [ResetOnDay]
    public readonly bool TalkedPoisoned = false;
    public readonly bool ThrewItemIntoContaminatedArea = false;
    public readonly bool IsSitting = false;
    public readonly bool IsDrunk = false;
    [Trigger] public readonly bool StartedFishing = false;
    [Trigger] public readonly bool FailedFishing = false;
    [Trigger] public readonly bool SucceededFishing = false;
    [ResetOnDay]
    public readonly bool TalkedAlmostDying = false;
    /// <summary>
    /// The six ball-throw flags come in pairs, one per character plus a _Reacted partner, and all
    /// are tagged ResetOnSlot.
    /// </summary>
    [ResetOnSlot] public readonly bool ThrewBallToHelena = false;
    [ResetOnSlot] public readonly bool ThrewBallToHelena_Reacted = false;
    [ResetOnSlot] public readonly bool ThrewBallToJacques = false;
    [ResetOnSlot] public readonly bool ThrewBallToJacques_Reacted = false;
    [ResetOnSlot] public readonly bool ThrewBallToEdgar = false;
    [ResetOnSlot] public readonly bool ThrewBallToEdgar_Reacted = false;
    public readonly bool IsRainingTomorrow = false;
    /// <summary>
    /// Shares the count of 2 with WateredCropsRecently further down.
    /// </summary>
    [ResetAfterDays(2)]
    public readonly bool MisplaceHappenedRecently = false;
    [ResetAfterDays(5)]
    public readonly bool ReportedWeather = false;
    [ResetAfterDays(5)]
    public readonly bool ReportedMortgage = false;
    public readonly bool HasCart = false;
    public readonly bool CanPayCart = false;
    public readonly bool CanAlmostPayCart = false;
    public readonly bool Cart_IsScooterPresent = false;

    /// <summary>
    /// The Barduc_ group holds state for the game run by the Barduc manager; ExplainBarducCutscene
    /// reads ChooseDiscard, JustWon and JustLost from here through the save.
    /// </summary>
    public readonly bool Barduc_CurrentCardCanOnlyMove = false;
    public readonly bool Barduc_Attacked = false;
    public readonly bool Barduc_WasAttacked = false;

    public readonly bool Barduc_WasPiecePrince = false;
    public readonly bool Barduc_Lost = false;
    public readonly bool Barduc_Won = false;

    public readonly bool Barduc_JustWon = false;

    public readonly bool Barduc_JustLost = false;

    public readonly bool Barduc_ChooseDiscard = false;
    public readonly bool Barduc_OnAutoDiscard = false;

    public readonly bool Barduc_ChoosingCardsForALongTime = false;
    public readonly bool BeachWasVandalizedAtLeastOnce = false;

    [ResetAfterDays(2)]
    public readonly bool WateredCropsRecently = false;

    /// <summary>
    /// These counters start at zero, and nothing in this class increments them.
    /// </summary>
    public readonly int TotalOfCropsMade = 0;

    public readonly int TimesFionaGotPoisoned = 0;

    public readonly bool DidFionaEverDieFromPoison = false;

    /// <summary>
    /// Tagged ResetOnSlot like the ball-throw flags above.
    /// </summary>
    [ResetOnSlot]
    public readonly bool FionaKickedBeachBall = false;

    public readonly bool FionaCorrupted = false;
}
