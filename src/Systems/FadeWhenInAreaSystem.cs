/*
 * Changes the alpha of an area, its listed targets and optionally its children when the player
 * enters or leaves. It reacts to the fade component or the player-inside marker being added or
 * removed. Each enter or exit produces a goal alpha of 0 or 1 depending on the area's style,
 * applied at once or as a timed transition.
 */
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder.Components;
using Murder.Services;
using Road.Components;
using System.Collections.Immutable;

namespace Road.Systems;

/// <summary>
/// Applies <see cref="FadeWhenInAreaComponent"/> to other entities
/// </summary>
[DoNotPause]
[Watch(typeof(FadeWhenInAreaComponent), typeof(PlayerInsideComponent))]
[Filter(typeof(FadeWhenInAreaComponent))]
[Filter(ContextAccessorFilter.NoneOf, typeof(OnlyApplyToTargetComponent))]
internal class FadeWhenInAreaSystem : IReactiveSystem
{
    public void OnAdded(World world, ImmutableArray<Entity> entities)
    {
        foreach (var e in entities)
        {
            if (e.TryGetFadeWhenInArea() is FadeWhenInAreaComponent fadeImage)
            {
                // A player already inside triggers a fade over the area's duration. Otherwise the
                // area is put in its outside state at once, with duration 0.
                if (e.HasPlayerInside())
                {
                    ApplyToEntity(world, e, fadeImage, false, fadeImage.Duration);
                }
                else
                {
                    ApplyToEntity(world, e, fadeImage, true, 0);
                }
            }
        }
    }

    public void OnModified(World world, ImmutableArray<Entity> entities)
    {
    }

    public void OnRemoved(World world, ImmutableArray<Entity> entities)
    {
        foreach (var e in entities)
        {
            // Leaving is applied only while a player entity exists.
            if (e.TryGetFadeWhenInArea() is FadeWhenInAreaComponent fadeImage && 
                world.TryGetUniqueEntityPlayer() is not null)
            {
                ApplyToEntity(world, e, fadeImage, true, fadeImage.Duration);
            }
        }
    }

    internal static void ApplyToEntity(World world, Entity e, FadeWhenInAreaComponent area, bool isExit, float duration)
    {
        float goal;
        // Fade styles hide the area while the player is inside (goal 0) and show it outside (goal
        // 1). Any other style does the opposite.
        if (area.Style == FadeWhenInAreaComponent.FadeWhenInAreaStyle.Fade || area.Style == FadeWhenInAreaComponent.FadeWhenInAreaStyle.FadeAndRemove)
        {
            goal = (isExit ? 1 : 0);
        }
        else
        {
            goal = (!isExit ? 1 : 0);

        }

        SetAlpha(e, goal, duration);

        ApplyAlphaToTargets(world, e, goal, duration);

        if (area.FadeChildren)
        {
            ApplyAlphaToChildren(world, e, goal, duration);
        }

        // FadeAndRemove drops the component after the first hide, so the area never fades back.
        // This step comes after ApplyAlphaToTargets because that method reads the component.
        if (goal == 0 && area.Style == FadeWhenInAreaComponent.FadeWhenInAreaStyle.FadeAndRemove)
        {
            e.RemoveFadeWhenInArea();
            return;
        }
    }

    internal static void ApplyAlphaToChildren(World world, Entity e, float goal, float duration)
    {
        foreach (int id in e.Children)
        {
            var child = world.TryGetEntity(id);
            if (child is not null)
            {
                SetAlpha(child, goal, duration);
            }
        }
    }

    internal static void ApplyAlphaToTargets(World world, Entity e, float goal, float duration)
    {
        var area = e.GetFadeWhenInArea();
        // Each target is resolved relative to this entity. A target without a sprite passes the
        // alpha only to its direct children, one level deep.
        foreach (var appliesTo in area.AppliesTo)
        {
            var target = EntityServices.FetchTarget(e, world, appliesTo);

            // if appliesTo is a direct target, let's just set the alpha to it
            if (target is not null)
            {
                if (target.HasSprite())
                {
                    SetAlpha(target, goal, duration);
                }
                else // otherwise, go for its children
                {
                    foreach (int id in target.Children)
                    {
                        var child = world.TryGetEntity(id);
                        if (child is not null)
                        {
                            SetAlpha(child, goal, duration);
                        }
                    }
                }
            }
        }
    }

    internal static void SetAlpha(Entity e, float goal, float duration)
    {
        // A timed transition starts from the current alpha, or from 1 when the entity has none. A
        // zero or negative duration sets the goal at once.
        if (duration > 0)
        {
            if (e.TryGetAlpha() is AlphaComponent alpha)
            {
                e.SetFadeTransition(duration, alpha.Alpha, goal);
            }
            else
            {
                e.SetFadeTransition(duration, 1, goal);
            }
        }
        else
        {
            e.SetAlpha(goal);
        }
    }
}
