using Bang.StateMachines;
using Murder;
using Murder.Core;
using Murder.Diagnostics;
using Murder.Serialization;
using Murder.Utilities;
using Road.Core;
using System.Collections.Immutable;

namespace Road.Assets
{
    /// <summary>
    /// One pet slot. IsOccupied marks whether the slot holds an adopted pet; Name and Kind only
    /// mean something once it is set.
    /// </summary>
    public class PetInformation
    {
        /// <summary>
        /// Id of the pet, hopefully for future usage for a pet catalogu style feature
        /// </summary>
        public readonly int Id;

        /// <summary>
        /// The kind of pet that this companion is
        /// </summary>
        public PetKind Kind;

        /// <summary>
        /// Free slot
        /// </summary>
        public bool IsOccupied = false;

        /// <summary>
        /// Name of the pet provided by the player
        /// </summary>
        public string Name = string.Empty;


        /// <summary>
        /// Total of hearts the pet can have. This is the amount of levels minus one.
        /// </summary>
        public int TotalHearts
        {
            // Counts how many checkpoints Happiness has strictly passed, stopping at the first one
            // it has not. With checkpoints 0.2 and 0.8, happiness 0.5 gives 1 and 0.9 gives 2.
            get
            {
                int level = 0;
                foreach (var checkpoint in LevelCheckpoints)
                {
                    // Strictly greater, so happiness sitting exactly on a checkpoint stays at the
                    // lower count.
                    if (Happiness > checkpoint)
                    {
                        level++;
                    }
                    else
                    {
                        // The early stop relies on LevelCheckpoints being in ascending order.
                        break;
                    }
                }

                // Zero before adoption, because the checkpoint list is empty until then.
                return level;
            }
        }

        /// <summary>
        /// intervals where the pets transition levels
        /// </summary>
        public ImmutableArray<float> LevelCheckpoints = ImmutableArray<float>.Empty;

        /// <summary>
        /// Compared against LevelCheckpoints, which Adopt draws from between 0.1 and 0.85.
        /// </summary>
        public float Happiness = 0f;

        /// <summary>
        /// has had decent food today
        /// </summary>
        public bool HasFoodToday = false;

        /// <summary>
        /// has had delicious food today
        /// </summary>
        public bool HasGoodFoodToday = false;

        /// <summary>
        /// was held by someone today
        /// </summary>
        public bool WasHeldToday = false;

        /// <summary>
        /// was outside sometime during today
        /// </summary>
        public bool WasOutsideToday = false;
    
        /// <summary>
        /// usually this should be fairly common, since the player has to be outside to go from the building to the room
        /// </summary>
        public bool WasOutsideTodayWhileRaining = false;

        /// <summary>
        /// this could be a fairly negative interaction
        /// </summary>
        public bool WasLastOutside = false;


        /// <summary>
        /// Called when player adopts a pet; this is called only once in the entire playthrough
        /// </summary>
        /// <param name="kind"></param>
        /// <param name="name"></param>
        public void Adopt(PetKind kind, string name)
        {
            Kind = kind;
            Name = name;

            // Random checkpoint floats to set what happiness range the pet is in their stage for
            LevelCheckpoints = LevelCheckpoints.Add(Game.Random.NextFloat(0.1f, 0.25f));
            // The second draw comes after the first, and its range (0.7 to 0.85) lies above the
            // first (0.1 to 0.25). That keeps the list ascending, which TotalHearts depends on.
            LevelCheckpoints = LevelCheckpoints.Add(Game.Random.NextFloat(0.7f, 0.85f));
            // Adopt appends to LevelCheckpoints rather than replacing it, so calling it again on
            // the same slot would add more checkpoints.
            IsOccupied = true;
        }
        /// <summary>
        /// resets flags for things that only trigger happiness for the first time a day
        /// </summary>
        public void ResetForDay()
        {
            // Clears every per-day flag, so each daily happiness trigger can fire once more the
            // next day.
            HasFoodToday = false;
            HasGoodFoodToday = false;
            WasHeldToday = false;
            WasOutsideToday = false;
            WasOutsideTodayWhileRaining = false;
            WasLastOutside = false;
        }

        public PetInformation() { }
        /// <summary>
        /// Id is readonly, so it can only be set here. The parameterless constructor leaves it at
        /// zero.
        /// </summary>
        public PetInformation(int id)
        {
            Id = id;
        }
    }

}
