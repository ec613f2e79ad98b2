using Bang;
using Bang.Contexts;
using Murder;
using Road.Services;
using System;
using Bang.Systems;

namespace Road.Systems
{
    /// <summary>
    /// No entity filter, so this runs once per frame even without a player, and it keeps running
    /// while paused.
    /// </summary>
    [Filter(ContextAccessorFilter.None)]
    [DoNotPause]
    public class PlaytimeTrackerSystem : IUpdateSystem
    {
        /// <remarks>
        /// This system is here due to technical debt, we could do this when the game starts/closes
        /// but there's no way to test if those are reliable, so we simply track this info instead.
        /// </remarks>
        public void Update(Context context)
        {
            var save = SaveServices.GetOrCreateSave();
            // Total playtime uses unscaled time, while time since slot change uses scaled time, so
            // the two drift under time scaling or pause.
            save.UnscaledPlaytime = save.UnscaledPlaytime.Add(TimeSpan.FromSeconds(Game.UnscaledDeltaTime));
            save.PlaytimeSinceSlotChange += Game.DeltaTime;
            // After 900 seconds, which is 15 minutes of scaled time, the flag is set once and is
            // not cleared here.
            if (!save.GameplayBlackboard.VeryLongTimeSinceSlotChange && save.PlaytimeSinceSlotChange > 900f)
            {
                SaveServices.SetGameplayValue("VeryLongTimeSinceSlotChange", true);
            }
        }
    }
}
