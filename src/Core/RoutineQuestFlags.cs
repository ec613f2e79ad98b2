using System.Collections.Immutable;
using Road.Assets;
using Road.Services;

namespace Road.Core;

/// <summary>
/// The routines a quest rule turns on and off for one NPC, at the quest progress <see cref="If"/>.
/// </summary>
public readonly struct RoutineQuestFlags
{
    public int If { get; init; }

    public ImmutableArray<string> Enable { get; init; }

    public ImmutableArray<string> Disable { get; init; }
}

public static class RoutineQuestFlagsExtensions
{
    /// <summary>
    /// Lets the save play the enabled routines and stops it from playing the disabled ones.
    /// </summary>
    public static void ApplyQuestFlags(this Dictionary<NpcId, RoutineQuestFlags> flags)
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        foreach ((NpcId _, RoutineQuestFlags flag) in flags)
        {
            foreach (string routine in flag.Enable)
            {
                save.SetCanPlayRoutine(routine, true);
            }

            foreach (string routine in flag.Disable)
            {
                save.SetCanPlayRoutine(routine, false);
            }
        }
    }
}

public static class RoutineConstants
{
    /// <summary>
    /// Routine id of an NPC that is named in this slot's routines but got none of them.
    /// </summary>
    public const string Missing = "<missing>";
}
