/*
 * Each frame, finds for every visible entity with an adaptive palette mask an adaptive palette
 * area among the entities it collides with. It then redraws the entity's last rendered sprite in a
 * gray shade into the palette mask batch, the rain mask batch, or both. The area's Color value
 * drives the palette mask and its Rain value drives the rain mask, so either, both or neither may
 * be written. Entities touching no area draw nothing.
 */
using Bang.Entities;
using Bang.Contexts;
using Bang.Systems;
using Murder;
using Murder.Core.Graphics;
using Murder.Services;
using Road.Components;
using Murder.Components.Graphics;
using Road.Core;
using Murder.Core.Sounds;
using Bang.Components;
using Murder.Assets.Graphics;
using Road.Components.Graphics;
using Road.Core.Graphics;
using Murder.Components;

namespace Road.Systems.Graphics;

[Filter(ContextAccessorFilter.AllOf,
    typeof(AdaptivePaletteMaskComponent),
    typeof(Murder.Components.CollisionCacheComponent),
    typeof(RenderedSpriteCacheComponent),
    typeof(InCameraComponent))]
public class AdaptivePaletteSystem : IMurderRenderSystem
{
    public void Draw(RenderContext render, Context context)
    {
        // An explicit cast, so a render context of any other type throws here.
        var roadRender = (RoadRenderContext)render;
        foreach (var entity in context.Entities)
        {
            var cache = entity.GetRenderedSpriteCache();
            AdaptivePaletteAreaComponent? paletteInside = null;
            // Find the main collider for this
            var collisions = entity.GetCollisionCache().CollidingWith;
            // If several colliding entities carry an area, the last one in CollidingWith is used;
            // ids that no longer resolve to an entity are skipped.
            foreach (var collision in collisions)
            {
                var otherEntity = context.World.TryGetEntity(collision);
                if (otherEntity?.TryGetAdaptivePaletteArea() is { } adaptiveEntity)
                    paletteInside = adaptiveEntity;
            }

            if (paletteInside == null)
                continue;

            // A draw sprite!
            if (Game.Data.TryGetAsset<SpriteAsset>(cache.RenderedSprite) is { } sprite)
            {
                if (paletteInside.Value.Color is { } color)
                {
                    // Lerping from black to white turns the value into a gray: 0 gives black, 1
                    // gives white, 0.5 a mid gray, drawn with the Wash blend style.
                    Color paletteColor = Color.Lerp(Color.Black, Color.White, paletteInside.Value.Color.Value);
                    RenderServices.DrawSprite(roadRender.PaletteMaskBatch, cache.RenderPosition, Murder.Core.Geometry.Rectangle.Empty, cache.AnimInfo.Name,
                        sprite, cache.LastFrameIndex, cache.Offset, cache.ImageFlip, cache.Rotation, cache.Scale, paletteColor, RenderServices.ToVector3(BlendStyle.Wash), cache.Sorting);
                }
                if (paletteInside.Value.Rain is { } rain)
                {
                    Color rainColor = Color.Lerp(Color.Black, Color.White, paletteInside.Value.Rain.Value);
                    RenderServices.DrawSprite(roadRender.RainMaskBatch, cache.RenderPosition, Murder.Core.Geometry.Rectangle.Empty, cache.AnimInfo.Name,
                        sprite, cache.LastFrameIndex, cache.Offset, cache.ImageFlip, cache.Rotation, cache.Scale, rainColor, RenderServices.ToVector3(BlendStyle.Wash), cache.Sorting);
                }
            }
        }
    }
}
