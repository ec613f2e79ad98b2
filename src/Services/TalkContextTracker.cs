/*
 * Marks a character as talked to when a using scope around a conversation ends, by updating the
 * character's blackboard values in the save.
 */
using Road.Core.Blackboards;
using Bang.Entities;
using Road.Core;
using Road.Core.Dialogs;
using System;

namespace Road.Services;

public struct TalkContextTracker : IDisposable
{
    private Guid? _characterGuid;

    public TalkContextTracker(Guid characterGuid)
    {
        _characterGuid = null;
        _characterGuid = characterGuid;
    }

    public void Dispose()
    {
        // A default-constructed tracker, or one already disposed, holds null and does nothing, so
        // Track runs at most once per tracker.
        if (_characterGuid is not Guid holder)
        {
            return;
        }

        Track(holder);
        _characterGuid = null;
    }

    /// <summary>
    /// Flag that we talked with a character.
    /// </summary>
    public static void Track(Guid character)
    {
        SaveServices.SetSelfValue(character, nameof(SelfBlackboard.TalkedToday), true);
        // Each call adds 1 to the daily count, for example taking it from 2 to 3.
        SaveServices.AddSelfValue(character, nameof(SelfBlackboard.TotalTimesTalkedToday), 1);
        SaveServices.SetSelfValue(character, nameof(SelfBlackboard.TalkedSinceTimeSlot), true);
    }
}
