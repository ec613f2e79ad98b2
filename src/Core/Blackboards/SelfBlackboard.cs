/*
 * Holds per-character fields for the blackboard named "Self". Writable talk flags and counters sit
 * beside readonly fields, and several are tagged ResetOnDay or ResetOnSlot.
 */
using Murder.Core.Dialogs;

namespace Road.Core.Blackboards
{
    [Blackboard("Self")]
    public class SelfBlackboard : ICharacterBlackboard
    {
        public const string Name = "Self";

        [ResetOnDay] public bool TalkedToday;
        [ResetOnDay] public int TotalTimesTalkedToday;
        [ResetOnSlot] public bool TalkedSinceTimeSlot;

        public readonly bool HasQuestRequirements;
        [ResetOnDay] public readonly int PlayerIsOnTheWay;
        [ResetOnDay] public readonly bool TriedHitting;
    }
}
