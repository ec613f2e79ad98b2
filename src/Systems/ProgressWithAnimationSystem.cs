/*
 * Picks a loading animation for each non-crop processing item from how far its processing has
 * advanced, and plays it. The animation goes either on the entity or on all of its children that
 * have sprites. The choice comes from GetAnimationIndex, which maps elapsed time onto the
 * LoadWithAnimation progress list. An entity is skipped when its own sprite already shows the
 * chosen animation.
 */
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder.Components;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Services;
using Murder.Utilities;
using Road.Components;
using Road.Core;
using Road.Services;

namespace Road.Systems
{
    [Filter(typeof(LoadWithAnimationComponent), typeof(ProcessingItemComponent))]
    [Filter(ContextAccessorFilter.NoneOf, typeof(CropComponent))]
    public class ProgressWithAnimationSystem : IFixedUpdateSystem
    {
        public void FixedUpdate(Context context)
        {
            // Returning here also skips the save lookup when no entity matches.
            if (!context.HasAnyEntity)
                return;

            var save = SaveServices.GetOrCreateSave();

            foreach (var e in context.Entities)
            {
                // Get some data from
                var progressData = e.GetProcessingItem();
                var loadAnimations = e.GetLoadWithAnimation();

                string animationIndex = GetAnimationIndex(loadAnimations, progressData.StartTime, save.TimeInSlots, progressData.Duration);

                SpriteComponent? sprite = e.TryGetSprite();
                // The comparison uses the entity's own sprite, even when the animation is applied
                // to the children.
                if (sprite is SpriteComponent spriteValue)
                {
                    // Do not stop the current animation.
                    if (spriteValue.CurrentAnimation == animationIndex)
                        continue;
                }

                if (loadAnimations.ApplyOnChildren)
                {
                    foreach (var child in e.Children)
                    {
                        // A child id can refer to an entity that no longer exists; such ids are
                        // skipped, as are children without a sprite.
                        Entity? childEntity = context.World.TryGetEntity(child);
                        if (childEntity is not null && childEntity.HasSprite())
                        {
                            childEntity.PlaySpriteAnimation(animationIndex);
                        }
                    }
                }
                else
                {
                    e.PlaySpriteAnimation(animationIndex);
                }
            }
        }

        /// <summary>
        /// Maps elapsed time onto the Progress list. For example, with 4 entries, start 100,
        /// current 150 and duration 100, amount is 0.5 and the index is floor(0.5 * 3) = 1. At or
        /// past the end, amount clamps to 1 and the last entry (index 3) is returned.
        /// </summary>
        public static string GetAnimationIndex(LoadWithAnimationComponent loadAnimations, int start, int current, int duration)
        {
            // The clamp keeps the index between 0 and len - 1 even before start or after the
            // duration has passed.
            float amount = Calculator.Clamp01((float)(current - start) / duration);
            var len = loadAnimations.Progress.Length;
            var index = Calculator.FloorToInt(amount * (len - 1));
            return loadAnimations.Progress[index];
        }
    }
}
