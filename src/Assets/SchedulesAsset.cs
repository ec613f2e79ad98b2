/*
 * Holds a list of routine schedules. After an edit, it finds the ScheduleTrackerAsset whose id the
 * road library keeps in NpcTracker and resets it. If that id doesn't resolve to a
 * ScheduleTrackerAsset, the reset is skipped.
 */
using Bang.Interactions;
using Murder;
using Murder.Assets;
using Murder.Core;
using Murder.Diagnostics;
using Murder.Utilities;
using Road.Core;
using Road.Services;
using System.Collections.Immutable;
using System.Numerics;
using System.Text.Json.Serialization;

namespace Road.Assets
{
    public class SchedulesAsset : GameAsset
    {
        public override string EditorFolder => $"#{Icon}Schedules";
        public override char Icon => '\uF017';
        public override System.Numerics.Vector4 EditorColor => new System.Numerics.Vector4(1.0f, 0.8f, 0.25f, 1);

        public readonly ImmutableArray<RoutineSchedule> Schedules = ImmutableArray<RoutineSchedule>.Empty;

        /// <summary>
        /// JSON deserialization passes the schedules array through this constructor, so the value
        /// read from data replaces the empty initializer.
        /// </summary>
        [JsonConstructor]
        public SchedulesAsset(ImmutableArray<RoutineSchedule> schedules)
        {
            Schedules = schedules;
        }

        protected override void OnModified()
        {
            var id = LibraryServices.GetRoadLibrary().NpcTracker;
            var scheduleTracker = Game.Data.TryGetAsset<ScheduleTrackerAsset>(id);
            scheduleTracker?.Reset();
        }
    }
}
