/*
 * Plays an item's looping processing sound while it is being processed and ties that sound to the
 * entity's position. OnAdded starts the sound and attaches a position tracker, OnRemoved detaches
 * the tracker, and Exit stops every tracked sound with a fade. ItemProcessingSystem ends a
 * finished item's sound itself and sets Processing to null. Because of that, an entity reaching
 * OnAdded later with a null Processing stays silent.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder.Components;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Road.Components;
using System.Collections.Immutable;

namespace Road.Systems
{
    [Filter(typeof(ProcessingItemSoundsComponent))]
    [Watch(typeof(ProcessingItemSoundsComponent), typeof(InCameraComponent))]
    public class ItemProcessingSoundSystem : IReactiveSystem, IExitSystem
    {
        /// <summary>
        /// Initializes a sound. It will ignore if the sound is already playing.
        /// </summary>
        public void OnAdded(World world, ImmutableArray<Entity> entities)
        {
            foreach (Entity entity in entities)
            {
                SoundEventId? processing = entity.GetProcessingItemSounds().Processing;
                // A null Processing means there is no sound to play, so neither the sound nor the
                // tracker is set up for that entity.
                if (processing is SoundEventId processingValue)
                {
                    SoundServices.Play(processingValue, entity, SoundLayer.World, SoundProperties.Positional);
                    // The tracker gets the same event id that was just played, so that this
                    // positional sound follows the entity as it moves.
                    entity.SetSoundEventPositionTracker(processingValue);
                }
            }
        }

        /// <summary>
        /// Changes to the component while it stays on the entity neither restart nor stop the
        /// sound; finishing items are stopped by ItemProcessingSystem instead.
        /// </summary>
        public void OnModified(World world, ImmutableArray<Entity> entities)
        {
        }

        public void OnRemoved(World world, ImmutableArray<Entity> entities)
        {
            foreach (Entity entity in entities)
            {
                // Because this is not removed, but interchaged for a new processing item, we have to guarantee the tracker is removed.
                entity.RemoveSoundEventPositionTracker();
            }
        }

        public void Exit(Context context)
        {
            foreach (var entity in context.Entities)
            {
                // Stopping is scoped by the entity id, so only this entity's instance of the event
                // fades out, not other items playing the same sound.
                SoundServices.Stop(entity.GetProcessingItemSounds().Processing, fadeOut: true, entity.EntityId);
                entity.RemoveSoundEventPositionTracker();
            }
        }
    }
}
