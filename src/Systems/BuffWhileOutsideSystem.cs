using Bang;
using Bang.Contexts;
using Murder;
using Road.Services;
using Bang.Systems;

namespace Road.Systems
{
    [Filter(typeof(Components.PlayerComponent))]
    public class BuffWhileOutsideSystem : IFixedUpdateSystem, IExitSystem
    {
        /// <summary>
        /// The first three fixed updates that have a player and a save are skipped, presumably so
        /// buffs aren't applied before the scene has settled.
        /// </summary>
        int _waitForFrames = 3;

        /// <summary>
        /// Applies the weather buffs to the player while outside.
        /// </summary>
        public void FixedUpdate(Context context)
        {
            // No need to buff if we don't exist.
            if (!context.HasAnyEntity)
            {
                return;
            }

            var save = SaveServices.TryGetSave();
            // The save may not exist yet while the game is loading.
            if (save is null)
            {
                return;
            }
            if (_waitForFrames > 0)
            {
                _waitForFrames--;
                return;
            }
            var library = LibraryServices.GetRoadLibrary();
            var player = context.Entity;

            // Indoors, rain wetness becomes plain Wet and heat is removed; the weather checks
            // below never run indoors.
            if (save.TrackedInterior)
            {
                if (save.HasBuff(library.Buffs.WetFromRain))
                {
                    // Replace wetness for wetness from player entering building
                    save.RemoveBuff(context.World, player, library.Buffs.WetFromRain);
                    save.AddBuff(context.World, player, library.Buffs.Wet);
                }

                save.RemoveBuff(context.World, player, library.Buffs.Hot);

                return;
            }

            // Rain takes priority over summer heat; Hot is neither added nor removed while it
            // rains.
            if (save.Raining != 0)
            {
                var isEquipped = save.IsItemEquippedAndCurrentlyInUse(library.Quests.Umbrella);
                var isWet = save.HasBuff(library.Buffs.WetFromRain);
                // We are raining and no umbrella equipped: we should buff
                if (!isEquipped && !isWet)
                {
                    save.AddBuff(context.World, player, library.Buffs.WetFromRain);
                }

                // Today we've been out in the rain (too much), you're wet!
                if (isEquipped && isWet)
                {
                    save.RemoveBuff(context.World, player, library.Buffs.WetFromRain);
                    save.AddBuff(context.World, player, library.Buffs.Wet);
                }

                return;
            }

            if (save.Time.MonthOfYear == Core.MonthsOfYear.Summer)
            {
                // Heat applies only on summer mornings and afternoons; it isn't removed here at
                // other times, only when going inside or on exit.
                if (save.Time.Slot == Core.TimeSlot.Morning || save.Time.Slot == Core.TimeSlot.Afternoon)
                {
                    // Not supposed to be hot if this buff is already present!
                    if (!save.HasBuff(library.Buffs.Hot))
                    {
                        save.AddBuff(context.World, player, library.Buffs.Hot);
                    }
                }
            }
        }

        /// <summary>
        /// On leaving, the player keeps the same conversion as entering a building: rain wetness
        /// becomes Wet and heat is removed.
        /// </summary>
        public void Exit(Context context)
        {
            // We were removed from world - we should probably not do this again.
            if (!context.HasAnyEntity)
            {
                return;
            }

            var save = SaveServices.TryGetSave();
            // The save may not exist yet while the game is loading.
            if (save is null)
            {
                return;
            }

            var library = LibraryServices.GetRoadLibrary();
            var player = context.Entity;

            // Remove wetness for wetness from rain
            if (save.HasBuff(library.Buffs.WetFromRain))
            {
                save.RemoveBuff(context.World, player, library.Buffs.WetFromRain);
                save.AddBuff(context.World, player, library.Buffs.Wet);
            }
           
            save.RemoveBuff(context.World, player, library.Buffs.Hot);
        }
    }
}
