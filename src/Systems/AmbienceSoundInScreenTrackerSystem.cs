/*
 * Keeps one persistent ambience-layer sound playing for each AmbienceSoundInScreen type while at
 * least one filtered entity of that type is in the camera and not fully transparent. The reactive
 * callbacks only raise the _check flag; OnAdded also starts sounds for new visible entities at
 * once. On the next frame, Update rebuilds the set of visible types, plays types that just became
 * visible, stops types that are no longer visible, and makes the playing set match. Exit stops
 * every sound in the database's monster ambience map.
 */
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder.Core.Sounds;
using Murder.Services;
using Road.Components;
using Road.Services;
using System.Collections.Immutable;
using Road.Assets;
using Murder.Components;

namespace Road.Systems
{
    [Filter<AmbienceSoundInScreenComponent>]
    [Watch(typeof(InCameraComponent), typeof(AlphaComponent))]
    internal class AmbienceSoundInScreenTrackerSystem : IReactiveSystem, IUpdateSystem, IExitSystem
    {
        /// <summary>
        /// Dirty flag raised by the add, modify and remove reactions. Update does nothing while it
        /// is false, so camera and alpha changes are only picked up through those reactions.
        /// </summary>
        private bool _check = false;

        /// <summary>
        /// Types whose sound this system has started. It is a set, so several entities that share a
        /// type produce one sound.
        /// </summary>
        private readonly HashSet<AmbienceSoundInScreenType> _currentlyPlaying = new();
        /// <summary>
        /// Scratch set that Update reuses on each pass; it holds the types that are visible in that
        /// pass.
        /// </summary>
        private readonly HashSet<AmbienceSoundInScreenType> _stillAliveCache = new();

        public void OnAdded(World world, ImmutableArray<Entity> entities)
        {
            _check = true;
            
            // Play first time the songs:
            foreach (var entity in entities)
            {
                AmbienceSoundInScreenType key = entity.GetAmbienceSoundInScreen().Type;
                // Creatures off camera, or with alpha exactly 0, count as hidden and start no sound.
                if (!entity.HasInCamera() || entity.TryGetAlpha() is { Alpha: 0 })
                {
                    continue;
                }

                // Add returns false for a type that is already playing, so two new entities of the
                // same type start its sound only once.
                if (!_currentlyPlaying.Add(key))
                {
                    continue;
                }
            
                SoundDatabaseAsset soundDatabase = LibraryServices.GetSoundDatabase();
                // The key is added to the playing set here, so the next Update does not call Play
                // for it again.
                SoundServices.Play(soundDatabase.MonstersAmbientSounds[key], SoundLayer.Ambience, SoundProperties.Persist);
            }
        }

        public void OnModified(World world, ImmutableArray<Entity> entities)
        {
            _check = true;
        }

        public void OnRemoved(World world, ImmutableArray<Entity> entities)
        {
            _check = true;
        }

        public void Update(Context context)
        {
            if (!_check)
            {
                return;
            }
            
            // The set is rebuilt from every entity in the context, not only the changed ones, so
            // removed or hidden entities simply drop out.
            _stillAliveCache.Clear();
            foreach (var entity in context.Entities)
            {
                // Check which ones are in screen:
                if (!entity.HasInCamera())
                {
                    continue;
                }

                if (entity.TryGetAlpha() is { Alpha: 0 })
                {
                    continue;
                }
                
                _stillAliveCache.Add(entity.GetAmbienceSoundInScreen().Type);
            }

            var dabase = LibraryServices.GetSoundDatabase();
            foreach (var key in _stillAliveCache)
            {
                if (_currentlyPlaying.Contains(key))
                {
                    continue;
                }
                
                SoundServices.Play(dabase.MonstersAmbientSounds[key], SoundLayer.Ambience, SoundProperties.Persist);
                _currentlyPlaying.Add(key);
            }
            
            // Types that were playing but are no longer visible are stopped. For example, playing
            // {A, B} with visible {B, C} starts C, stops A, and leaves {B, C}.
            foreach (var key in _currentlyPlaying)
            {
                if (_stillAliveCache.Contains(key))
                {
                    continue;
                }

                SoundServices.Stop(dabase.MonstersAmbientSounds[key], true);
            }
            // The set is replaced only after both loops, because changing a HashSet while it is
            // being enumerated throws.
            _currentlyPlaying.Clear();
            foreach (var key in _stillAliveCache)
            {
                _currentlyPlaying.Add(key);
            }

            _check = false;
        }


        public void Exit(Context context)
        {
            ForceStopAll();
        }

        /// <summary>
        /// Walks the whole database map rather than _currentlyPlaying, so every listed ambience is
        /// stopped; the playing set itself is left as it is.
        /// </summary>
        public static void ForceStopAll()
        {
            var dabase = LibraryServices.GetSoundDatabase();
            foreach (var (key, soundId) in dabase.MonstersAmbientSounds)
            {
                SoundServices.Stop(soundId, true);
            }
        }
    }
}
