/*
 * Reacts to PlayerInsideComponent being added to or removed from entities that also have
 * AnimateOnHighlightComponent. The animations play on the entity itself if it has a sprite,
 * otherwise on its parent. Entities with neither a sprite nor a parent are skipped. Adding the
 * component plays OnEnter then Entered; removing it plays OnExit then Exited.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder.Assets;
using Murder.Components;
using Murder.Core.Graphics;
using Murder.Services;
using Road.Components;
using System.Collections.Immutable;

namespace Road.Systems
{
    /// <summary>
    /// Plays highlight animations when the player enters or leaves an area.
    /// </summary>
    [Watch(typeof(PlayerInsideComponent))]
    [Filter(typeof(PlayerInsideComponent), typeof(AnimateOnHighlightComponent))]
    public class HighlightWithAnimationSystem : IReactiveSystem
    {
        public void OnAdded(World world, ImmutableArray<Entity> entities)
        {
            foreach (var e in entities)
            {
                AnimateOnHighlightComponent comp = e.GetAnimateOnHighlight();

                Entity? sprite = e.HasSprite() ? e : e?.TryFetchParent();
                if (sprite is null)
                {
                    continue;
                }

                // Both names are passed as one sequence: the enter transition first, then the
                // animation it settles into.
                EntityServices.PlaySpriteAnimation(sprite, new string[] { comp.OnEnter, comp.Entered });
            }
        }

        public void OnModified(World world, ImmutableArray<Entity> entities)
        {

        }

        public void OnRemoved(World world, ImmutableArray<Entity> entities)
        {
            foreach (var e in entities)
            {
                AnimateOnHighlightComponent comp = e.GetAnimateOnHighlight();

                Entity? sprite = e.HasSprite() ? e : e?.TryFetchParent();
                if (sprite is null)
                {
                    continue;
                }

                // This mirrors OnAdded: the exit transition plays first, then the resting Exited
                // animation.
                EntityServices.PlaySpriteAnimation(sprite, new string[] { comp.OnExit, comp.Exited });
            }
        }
    }
}
