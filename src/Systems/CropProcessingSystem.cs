/*
 * Each fixed update, picks a growth animation for every crop entity that has processing and
 * animation-loading data, and plays it on the entity or on its children. GetAnimationIndex maps
 * days processed against a third of the processing duration onto the list of progress animations.
 * When matching per-stage properties exist, it also returns their offset and batch. Entities whose
 * own sprite already shows the chosen animation are skipped, so playback only restarts when the
 * growth stage changes.
 */
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Components;
using Murder.Diagnostics;
using Road.Components;
using Murder.Services;
using Murder.Utilities;
using Road.Services;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Utilities.Attributes;

namespace Road.Systems;

[Filter(typeof(ProcessingItemComponent), typeof(CropComponent), typeof(LoadWithAnimationComponent))]
public class CropProcessingSystem : IFixedUpdateSystem
{
    public void FixedUpdate(Context context)
    {
        if (!context.HasAnyEntity)
            return;

        foreach (var e in context.Entities)
        {
            var crop = e.GetCrop();
            var processing = e.GetProcessingItem();
            var loadAnimations = e.GetLoadWithAnimation();

            // Without any progression there is no animation to pick
            if (loadAnimations.Progress.Length == 0)
            {
                GameLogger.Error($"Entity {e.EntityId} from '{e.TryGetPrefabRef()?.AssetGuid}' does not have LoadWithAnimationComponent progression?");
                continue;
            }

            var (newAnimation, properties) = GetAnimationIndex(loadAnimations, crop.DaysProcessed, processing.Duration);
            // The skip looks at the entity's own sprite even when animations go to the children,
            // so a parent without a sprite is processed every tick.
            if (e.TryGetSprite() is { } sprite && sprite.CurrentAnimation == newAnimation)
            {
                continue;
            }

            if (loadAnimations.ApplyOnChildren)
            {
                // If there's a series of LoadWithAnimationComponent in the children, we can go by them and update all of those
                foreach (var childrenId in e.Children)
                {
                    var child = context.World.TryGetEntity(childrenId);
                    if (child is null)
                        continue;

                    if (child.TryGetSprite() is { } childrenSprite &&
                        childrenSprite.CurrentAnimation != newAnimation)
                    {
                        if (properties is { } prop)
                            child.PlaySpriteAnimationWithOffsetAndBatch(newAnimation, prop.YOffset, prop.Batch);
                        else
                            child.PlaySpriteAnimation(newAnimation);
                    }
                }

                // No need to check itself's sprite
            }
            else
            {
                if (properties is { } prop)
                    e.PlaySpriteAnimationWithOffsetAndBatch(newAnimation, prop.YOffset, prop.Batch);
                else
                    e.PlaySpriteAnimation(newAnimation);
            }
        }
    }

    public static (string Animation, LoadWithAnimationProperties? Properties) GetAnimationIndex(
        LoadWithAnimationComponent loadAnimations, 
        int elapsed, float duration)
    {
        // The integer days times three are divided by the float duration and clamped to 0..1. For
        // example, duration 9 and 2 days give 6 / 9 ≈ 0.67.
        var progression = Calculator.Clamp01(elapsed * 3 / duration);

        // With four progress animations, 0.67 * (4 - 1) = 2.0 floors to index 2. Only a
        // progression of exactly 1 reaches the last animation, at n - 1.
        int n = loadAnimations.Progress.Length;

        // Multiply that by how many animations you have so we can grab the animation index
        var index = Calculator.FloorToInt(progression * (n - 1));
        LoadWithAnimationProperties? properties = null;
        if (loadAnimations.Properties is { } loadAnimationsProperties)
        {
            // Properties may be shorter than Progress. Stages past its end get null properties and
            // play without offset or batch.
            if (index < loadAnimationsProperties.Length)
            {
                properties = loadAnimationsProperties[index];
            }
        }

        return (loadAnimations.Progress[index], properties);
    }
}
