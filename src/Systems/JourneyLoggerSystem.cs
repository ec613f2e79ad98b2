/*
 * Records the player's global position into the save about once per second of unscaled playtime,
 * and only when the profile's RecordJourney option is on.
 */
using Murder.Utilities;
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Components;
using Murder.Services;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Components;
using Road.Services;

namespace Road.Systems;

[Filter(typeof(PlayerComponent))]
public class JourneyLoggerSystem : IStartupSystem, IUpdateSystem
{
    private bool _initialized = false;
    private double _lastTimeTrackedPosition = 0;

    public void Start(Context context)
    {
        if (!RoadGame.Profile.RecordJourney)
        {
            // With recording turned off, the system deactivates itself.
            context.World.DeactivateSystem<JourneyLoggerSystem>();
            return;
        }

        RoadSaveData? save = SaveServices.TryGetSave();
        if (save is null)
        {
            return;
        }
        // Without a save, _initialized stays false and Update returns at once.
        _initialized = true;
        save.TrackWorldOnJourneyLogger(context.World);
    }

    public void Update(Context context)
    {
        if (!_initialized)
        {
            return;
        }
        RoadSaveData save = SaveServices.GetOrCreateSave();
        double playTime = save.UnscaledPlaytime.TotalSeconds;
        // Example: if the last record was at 10.0 seconds, a playtime of 10.6 is skipped and 11.0
        // is recorded. Because tracking starts from 0, the first record waits until playtime
        // reaches 1 second.
        if (_lastTimeTrackedPosition + 1d > playTime) // should track every second
        {
            return;
        }
        Entity? e = context.World.TryGetUniqueEntityPlayer();
        if (e is null)
        {
            return;
        }
        save.RecordJourney(e.GetGlobalPosition());
        _lastTimeTrackedPosition = playTime;
    }
}
