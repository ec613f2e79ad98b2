/*
 * Draws each visible entity with a SilhouetteComponent into the render context's Silhouette batch,
 * reusing its cached sprite, position, origin, flip, rotation, scale and animation, with the Wash
 * blend style.
 */
using Bang.Entities;
using Bang.Components;
using Bang.Contexts;
using Bang.Systems;
using Murder;
using Murder.Components;
using Murder.Components.Graphics;
using Murder.Core.Graphics;
using Murder.Services;
using Road.Components;
using Road.Core;

namespace Road.Systems.Graphics
{
    /// <summary>
    /// This system will render entities with the SilhouetteComponent into the silhouette batch.
    /// </summary>
    [Filter(ContextAccessorFilter.AllOf,
        typeof(SilhouetteComponent),
        typeof(RenderedSpriteCacheComponent),
        typeof(InCameraComponent))]
    internal class SilhouetteSystem : IMurderRenderSystem<RoadRenderContext>
    {
        public void Draw(RoadRenderContext render, Context context)
        {
            foreach (var e in context.Entities)
            {
                var cache = e.GetRenderedSpriteCache();
                // Only sprites at alpha exactly 1 are drawn; a sprite that is fading at all is
                // skipped entirely.
                if (cache.Color.A != 1) continue;

                // The Silhouette style draws solid green, and every other style draws red at half
                // strength.
                var color = e.GetSilhouette().Style == SilhouetteStyle.Silhouette ? Color.Green : (Color.Red * 0.5f);

                RenderServices.DrawSprite(render.Silhouette, cache.RenderedSprite, cache.RenderPosition,
                    new DrawInfo(cache.Sorting)
                    {
                        Origin = cache.Offset,
                        ImageFlip = cache.ImageFlip,
                        Rotation = cache.Rotation,
                        Scale = cache.Scale,
                        Color = color,
                        BlendMode = BlendStyle.Wash
                    },
                    cache.AnimInfo);
            }
        }
    }
}
