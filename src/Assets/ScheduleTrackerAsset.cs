/*
 * Builds and caches, on first use, two read-only indexes over the RoutineSchedule entries of every
 * SchedulesAsset in Game.Data. The first maps routines by name; the second groups routine names by
 * day of week, time slot and NPC, ordered by priority. Both come from one pass of
 * InitializeRoutinesCache, which the Routines and SchedulePerDayOfWeek getters, GetRoutineAt and
 * FetchSchedulesForDayAndTime call when a cache is null. Reset drops both caches, so the next
 * access rebuilds them from the assets as they are then. Requirements other than days, slots and
 * required NPCs are not evaluated here.
 */
using Bang.Components;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using Murder;
using Murder.Assets;
using Murder.Diagnostics;
using System.Numerics;
using Road.Core;
using System.Runtime.InteropServices;

namespace Road.Assets
{
    /// <summary>
    /// Artificially created game asset that is a read-only way to figure out data from Routines and Schedules.
    /// </summary>
    public class ScheduleTrackerAsset : GameAsset
    {
        /// <summary>
        /// Both caches are null until first access and are filled together by
        /// InitializeRoutinesCache.
        /// </summary>
        private ImmutableDictionary<string, RoutineSchedule>? _routines = null;
        private ImmutableDictionary<DaysOfWeek, ImmutableDictionary<TimeSlot, ImmutableDictionary<NpcId, ImmutableArray<string>>>>? _schedulePerDayOfWeek = null;
        public override char Icon => '\uF568';

        public override Vector4 EditorColor => new(0.23f, 0.9f, 0.4f, 1);

        public override string EditorFolder => "#" + Icon + "Trackers";

        public ImmutableDictionary<string, RoutineSchedule> Routines 
        { 
            get 
            {
                if (_routines is null)
                {
                    InitializeRoutinesCache();
                }
                return _routines;
            }
        }

        public ImmutableDictionary<DaysOfWeek, ImmutableDictionary<TimeSlot, ImmutableDictionary<NpcId, ImmutableArray<string>>>> SchedulePerDayOfWeek
        {
            get
            {
                if (_schedulePerDayOfWeek is null)
                {
                    InitializeRoutinesCache();
                }
                return _schedulePerDayOfWeek;
            }
        }

        /// <summary>
        /// Clears both caches together; nothing is rebuilt until the next read.
        /// </summary>
        public void Reset()
        {
            _routines = null;
            _schedulePerDayOfWeek = null;
        }

        /// <summary>
        /// Like Routines, this builds the cache on first access; an unknown name returns null.
        /// </summary>
        public RoutineSchedule? GetRoutineAt(string index)
        {
            // Reading Routines here builds the cache if needed. Lookups ignore case, so "Lunch"
            // and "lunch" find the same routine.
            if (Routines.ContainsKey(index))
            {
                return Routines[index];
            }

            return null;
        }

        /// <summary>
        /// Never returns null. A day or slot with no cached entry gives an empty dictionary, as
        /// does a slot whose routines required no NPCs.
        /// </summary>
        public ImmutableDictionary<NpcId, ImmutableArray<string>> FetchSchedulesForDayAndTime(DaysOfWeek day, TimeSlot slot)
        {
            if (_schedulePerDayOfWeek is null)
            {
                InitializeRoutinesCache();
            }

            if (!_schedulePerDayOfWeek.TryGetValue(day, out var slotToIndex))
            {
                return ImmutableDictionary<NpcId, ImmutableArray<string>>.Empty;
            }

            if (!slotToIndex.TryGetValue(slot, out var schedule))
            {
                return ImmutableDictionary<NpcId, ImmutableArray<string>>.Empty;
            }

            return schedule;
        }

        [MemberNotNull(nameof(_routines))]
        [MemberNotNull(nameof(_schedulePerDayOfWeek))]
        private void InitializeRoutinesCache()
        {
            // Returns early only when both caches exist; if either is null, both are rebuilt from
            // scratch.
            if (_routines is not null && _schedulePerDayOfWeek is not null)
            {
                return;
            }

            // Names compare case-insensitively with the invariant culture, so names that differ
            // only in case count as duplicates below.
            var routinesBuilder = ImmutableDictionary.CreateBuilder<string, RoutineSchedule>(StringComparer.InvariantCultureIgnoreCase);

            // We'll use this builder to turn into the immutable dictionary
            ImmutableArray<RoutineSchedule>.Builder builder = ImmutableArray.CreateBuilder<RoutineSchedule>();

            // Let's fetch all the assets available
            foreach ((Guid _, GameAsset asset) in Game.Data.FilterAllAssets(typeof(SchedulesAsset)))
            {
                var scheduleAsset = (SchedulesAsset)(object)asset;
                builder.AddRange(scheduleAsset.Schedules);
            }

            // Shaped as day, then slot, then NPC, then routine name mapped to its index in
            // builder; the index lets the sort below reach the routine's priority and NPC count.
            Dictionary<DaysOfWeek, Dictionary<TimeSlot, Dictionary<NpcId, Dictionary<string, int>>>> cachedRoutines = new(); 

            for(int i = 0; i < builder.Count; i++)
            {
                RoutineSchedule routine = builder[i];

                // The first routine with a given name wins; later ones with that name, in any
                // case, are logged and left out of both caches.
                if (routinesBuilder.ContainsKey(routine.Name))
                {
                    GameLogger.Error($"Duplicate for {routine.Name} found.");
                    continue;
                }

                // A routine with an empty Info.Routines list is left out of both caches, with only
                // a warning.
                if (routine.Info.Routines.Length == 0)
                {
                    GameLogger.Warning($"Skipping {routine.Name} due to lack of routines.");
                    continue;
                }

                // This routine is allowed to play at any time in any day, as long as it satisfy the requirements
                routinesBuilder[routine.Name] = routine;

                // Each RoutineWhen is expanded over every day its DayOfWeek flags include and
                // every slot its Slot flags include. For example, a RoutineWhen covering two days
                // and one slot files the routine under both days for that slot, once per required
                // NPC.
                foreach (RoutineWhen routineWhen in routine.Requirements.Times)
                {
                    foreach (DaysOfWeek day in DaysOfWeekProperties.Days)
                    {
                        // We don't check for requirements at all in this cache.
                        if (routineWhen.DayOfWeek.HasFlag(day))
                        {
                            if (!cachedRoutines.TryGetValue(day, out var sched))
                            {
                                sched = new();
                                cachedRoutines[day] = sched;
                            }

                            foreach (TimeSlotFlags slotFlag in DaysOfWeekProperties.SlotFlagsWithNever)
                            {
                                if (routineWhen.Slot.HasFlag(slotFlag))
                                {
                                    var flag = DaysOfWeekProperties.ToSlot(slotFlag);

                                    // Day and slot entries are created before the NPC loop, so a
                                    // routine requiring no NPCs still leaves an empty NPC
                                    // dictionary for those days and slots.
                                    if (!sched.TryGetValue(flag, out var npcToRoutines))
                                    {
                                        npcToRoutines = new();
                                        sched[flag] = npcToRoutines;
                                    }

                                    foreach (NpcId npc in routine.Requirements.NpcsRequired)
                                    {
                                        if (!npcToRoutines.TryGetValue(npc, out var routinesInfo))
                                        {
                                            routinesInfo = new();
                                            npcToRoutines[npc] = routinesInfo;
                                        }

                                        // Assigning by name keeps each routine once per NPC, even
                                        // when several RoutineWhen entries cover the same day and
                                        // slot.
                                        routinesInfo[routine.Name] = i;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            _routines = routinesBuilder.ToImmutable();

            var daysBuilder = ImmutableDictionary.CreateBuilder<DaysOfWeek, ImmutableDictionary<TimeSlot, ImmutableDictionary<NpcId, ImmutableArray<string>>>>();
            // Converts the mutable nested dictionaries into immutable ones of the same shape,
            // replacing each name-to-index map with an ordered array of names.
            foreach((DaysOfWeek kv, var day) in cachedRoutines)
            {
                var slotsBuilder = ImmutableDictionary.CreateBuilder<TimeSlot, ImmutableDictionary<NpcId, ImmutableArray<string>>>();
                foreach((TimeSlot slot, var npcsSchedules) in day)
                {
                    // This is going to be the list of routines to be played at this time, sorted by priority
                    var npcsBuilder = ImmutableDictionary.CreateBuilder<NpcId, ImmutableArray<string>>();
                    foreach((NpcId npcId, Dictionary<string, int> routines) in npcsSchedules)
                    {
                        // "order" will contain pairs of the name of the routine and the index to schedule's builder.
                        // It'll then be sorted, and transformed in an immutable set of routine names instead.
                        // We want to establish a priority among routines!
                        var order = routines.ToList();
                        // Sorts higher Priority.Int first. On equal priority, routines requiring
                        // more NPCs come first, and after that the name that compares higher comes
                        // first. For example, priorities 2 and 1 put the priority-2 routine ahead;
                        // two priority-1 routines needing 3 and 1 NPCs put the 3-NPC one ahead.
                        order.Sort((a, b) =>
                        {
                            var routineA = builder[a.Value];
                            var routineB = builder[b.Value];

                            int priority = routineA.Priority.Int;
                            int otherPriority = routineB.Priority.Int;

                            if (priority == otherPriority)
                            {
                                int amount = routineA.Requirements.NpcsRequired.Length;
                                int otherAmount = routineB.Requirements.NpcsRequired.Length;

                                if (amount == otherAmount)
                                {
                                    if (a.Key.CompareTo(b.Key) != -1)
                                        return -1;
                                    return 1;
                                }

                                if (amount.CompareTo(otherAmount) != -1)
                                    return -1;
                                return 1;
                            }

                            if (priority.CompareTo(otherPriority) != -1)
                                return -1;
                            return 1;
                        });

                        // AsImmutableArray wraps the array from ToArray without copying it, and
                        // that array is not kept anywhere else.
                        npcsBuilder[npcId] = ImmutableCollectionsMarshal.AsImmutableArray(order.Select(r => r.Key).ToArray());
                    }

                    slotsBuilder[slot] = npcsBuilder.ToImmutable();
                }

                daysBuilder[kv] = slotsBuilder.ToImmutable();
            }

            _schedulePerDayOfWeek = daysBuilder.ToImmutableDictionary();

        }
    }
}
