/*
 * Keeps the start and end time of the last cutscene in a unique, runtime-only component that is
 * not saved with its entity.
 */
using Bang.Components;
using Murder.Attributes;
using Murder.Utilities.Attributes;

namespace Road.Components;

/// <summary>
/// Tracks cutscenes based on times
/// </summary>
[Unique, RuntimeOnly, DoNotPersistEntityOnSave]
public readonly struct CinematicTrackerComponent : IComponent
{
    /// <summary>
    /// Information about last cutscene
    /// </summary>
    public CinematicTrackerInfo LastCutsceneInfo { get; init; }

    public CinematicTrackerComponent(CinematicTrackerInfo info)
    {
        LastCutsceneInfo = info;
    }
}

/// <summary>
/// Stores both times exactly as given, without ordering them.
/// </summary>
public readonly struct CinematicTrackerInfo
{
    public readonly float StartTime;
    public readonly float EndTime;

    public CinematicTrackerInfo(float start, float end)
    {
        StartTime = start;
        EndTime = end;
    }
}
