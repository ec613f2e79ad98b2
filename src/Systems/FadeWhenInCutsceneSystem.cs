/*
 * Reacts to a CinematicBorderComponent being added to or removed from any entity by fading every
 * entity that has a FadeWhenInCutsceneComponent. On add, each such entity stores its current
 * alpha, rounded up, in its component and then fades to zero. On removal, each one fades back to
 * the alpha it stored. Both paths go through SetAlpha, which either starts a timed fade transition
 * or sets the alpha at once.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder.Components;
using Murder.Utilities;
using Road.Components;
using System.Collections.Immutable;

namespace Road.Systems;

[Filter(typeof(CinematicBorderComponent))]
[Watch(typeof(CinematicBorderComponent))]
internal class FadeWhenInCutsceneSystem : IReactiveSystem
{
    public void OnAdded(World world, ImmutableArray<Entity> entities)
    {
        var fades = world.GetEntitiesWith(typeof(FadeWhenInCutsceneComponent));
        foreach (var e in fades)
        {

            FadeWhenInCutsceneComponent fade = e.GetFadeWhenInCutscene();
            // An entity with no alpha counts as fully opaque. CeilToInt rounds any partial alpha
            // up, so 0.3 is stored as 1, and only an alpha of exactly 0 is stored as 0.
            float value = e.TryGetAlpha()?.Alpha ?? 1;
            e.SetFadeWhenInCutscene(fade.TrackAlpha(Calculator.CeilToInt(value)));
            SetAlpha(e, 0, fade.Duration);
        }
    }

    public void OnModified(World world, ImmutableArray<Entity> entities)
    {

    }

    public void OnRemoved(World world, ImmutableArray<Entity> entities)
    {
        var fades = world.GetEntitiesWith(typeof(FadeWhenInCutsceneComponent));
        foreach (var e in fades)
        {
            FadeWhenInCutsceneComponent fade = e.GetFadeWhenInCutscene();
            SetAlpha(e, fade.PreviousAlpha, fade.Duration);
        }
    }

    private void SetAlpha(Entity e, float goal, float duration)
    {
        // A duration of zero or less sets the alpha at once. A positive duration starts a
        // transition from the current alpha, or from 1 when the entity has no alpha.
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
