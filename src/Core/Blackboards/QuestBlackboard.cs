/*
 * Declares the state fields of the blackboard registered under the name "Quest". It covers
 * weather, the count of days on the island, bedtime and wake-up flags, sword quest progress,
 * repairs and story state. Every field is readonly and has no initializer.
 */
using Murder.Core.Dialogs;

namespace Road.Core.Blackboards
{
    [Blackboard("Quest")]
    public class QuestBlackboard : IBlackboard
    {
        public const string Name = "Quest";

        /// <summary>
        /// Kind is fixed to LevelState for every instance.
        /// </summary>
        public BlackboardKind Kind => BlackboardKind.LevelState;
        /// <summary>
        /// Static counterpart of Name, readable from the type without an instance.
        /// </summary>
        public static string BlackboardName => Name;

        public readonly bool IsRaining;

        public readonly int DaysSinceArrivedToIsland;
        public readonly bool HappenedEventAfterBed;
        public readonly bool LastChanceForRoutineBeforeSleep;
        public readonly bool IsWakingUp;
        public readonly int SwordQuestProgress;
        public readonly bool IsFirstDayAtIsland;
        public readonly bool FixedFirstAreaBridge;
        public readonly bool FixedSwimmingPool;
        public readonly bool IsBeachOkToGo;
        public readonly bool FoundSword;
        public readonly int StopDataMiningStoryState;
        public readonly bool HasPlayerSeenOpus;
    }
}
