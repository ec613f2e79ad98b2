/*
 * Holds routines keyed by the second at which each one starts. It finds the routine active at a
 * given time and the time at which that routine ends. Both lookups assume Routines is sorted by
 * OnSeconds in ascending order.
 */
using Bang.StateMachines;
using Murder.Assets;
using Murder.Attributes;
using Road.StateMachines;
using System.Collections.Immutable;

namespace Road.Core;

public readonly struct RoutineInformationOnTime
{
    public readonly int OnSeconds = 0;

    [TypeOf(typeof(RoutineStateMachine))]
    public readonly IStateMachineComponent? Routine = null;

    [Murder.Attributes.Tooltip("Cutscene entities for each map that this routine affects")]
    public readonly WorldAssetEntityInfo CutsceneEntity = new();

    public RoutineInformationOnTime() { }
}

public readonly struct RoutineInformation
{
    public readonly ImmutableArray<RoutineInformationOnTime> Routines = ImmutableArray<RoutineInformationOnTime>.Empty;

    public RoutineInformation() { }

    /// <summary>
    /// Returns the first routine whose successor starts after the given time. A time before the
    /// first start still returns the first routine. With starts 0, 100 and 200, time 150 returns
    /// the second routine and time 250 returns the third.
    /// </summary>
    public RoutineInformationOnTime? GetRoutineAt(int time)
    {
        if (Routines.Length == 0)
        {
            return null;
        }

        if (Routines.Length == 1)
        {
            return Routines[0];
        }

        for(int i = 0; i < Routines.Length - 1; i++)
        {
            int nextGreater = Routines[i + 1].OnSeconds;

            if (time < nextGreater)
            {
                return Routines[i];
            }
        }

        return Routines[Routines.Length - 1];
    }

    /// <summary>
    /// Returns the start of the next routine, which is when the current one ends. -1 means there is
    /// no later routine: the list is empty, has one entry, or the last routine is active. With
    /// starts 0, 100 and 200, time 150 gives 200.
    /// </summary>
    public int GetTimeRoutineEndsDuring(int time)
    {
        if (Routines.Length == 0)
        {
            return -1;
        }

        if (Routines.Length == 1)
        {
            return -1;
        }

        for (int i = 0; i < Routines.Length - 1; i++)
        {
            int nextGreater = Routines[i + 1].OnSeconds;

            if (time < nextGreater)
            {
                return Routines[i + 1].OnSeconds;
            }
        }

        return -1;
    }
}
