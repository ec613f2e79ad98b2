/*
 * Draws each visible entity's last rendered sprite into the palette mask batch, the rain mask
 * batch, or both, as chosen by its PaletteMaskComponent type. ApplyPalette writes white with the
 * Wash blend style into the palette mask only. The three Block types write black scaled by the
 * cached sprite's alpha, with Normal blending. A sprite whose asset cannot be found is skipped, as
 * is any mask type the switch does not handle.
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
using Murder.Components;

namespace Road.Systems.Graphics;

[Filter(ContextAccessorFilter.AllOf,
    typeof(PaletteMaskComponent),
    typeof(RenderedSpriteCacheComponent),
    typeof(InCameraComponent))]
public class PaletteMaskSystem : IMurderRenderSystem
{
    public void Draw(RenderContext render, Context context)
    {
        // An explicit cast, so a render context of any other type throws here.
        var roadRender = (RoadRenderContext)render;
        foreach (var entity in context.Entities)
        {
            var cache = entity.GetRenderedSpriteCache();

            var maskMode = entity.GetPaletteMask().MaskType;
            switch (maskMode)
            {
                case PaletteMaskComponent.PaletteMaskType.ApplyPalette:
                {
                    // Full white marks the whole sprite shape at full strength in the palette
                    // mask, unlike the gray shades AdaptivePaletteSystem draws.
                    var squareColor = Color.White;
                    // A draw sprite!
                    if (Game.Data.TryGetAsset<SpriteAsset>(cache.RenderedSprite) is { } sprite)
                    {
                        RenderServices.DrawSprite(roadRender.PaletteMaskBatch, cache.RenderPosition, Murder.Core.Geometry.Rectangle.Empty, cache.AnimInfo.Name,
                            sprite, cache.LastFrameIndex, cache.Offset, cache.ImageFlip, cache.Rotation, cache.Scale, squareColor, RenderServices.ToVector3(BlendStyle.Wash), cache.Sorting);
                    }
                    break;
                }
                case PaletteMaskComponent.PaletteMaskType.BlockPalette:
                {
                    // Scaling black by the cached alpha keeps faded sprites from blocking at full
                    // strength; a sprite at A = 0.5 draws a half-strength black.
                    var squareColor = Color.Black * cache.Color.A;
                    // A sprite block mask
                    if (Game.Data.TryGetAsset<SpriteAsset>(cache.RenderedSprite) is { } sprite)
                    {
                        RenderServices.DrawSprite(roadRender.PaletteMaskBatch, cache.RenderPosition, Murder.Core.Geometry.Rectangle.Empty, cache.AnimInfo.Name,
                            sprite, cache.LastFrameIndex, cache.Offset, cache.ImageFlip, cache.Rotation, cache.Scale, squareColor, RenderServices.ToVector3(BlendStyle.Normal), cache.Sorting);
                    }
                    break;
                }
                case PaletteMaskComponent.PaletteMaskType.BlockRainMask:
                {
                    var squareColor = Color.Black * cache.Color.A;
                    // A sprite block mask
                    if (Game.Data.TryGetAsset<SpriteAsset>(cache.RenderedSprite) is { } sprite)
                    {
                        RenderServices.DrawSprite(roadRender.RainMaskBatch, cache.RenderPosition, Murder.Core.Geometry.Rectangle.Empty, cache.AnimInfo.Name,
                            sprite, cache.LastFrameIndex, cache.Offset, cache.ImageFlip, cache.Rotation, cache.Scale, squareColor, RenderServices.ToVector3(BlendStyle.Normal), cache.Sorting);
                    }
                    break;
                }
                // The same sprite and color are drawn once into each batch, so both the palette
                // and the rain masks are blocked.
                case PaletteMaskComponent.PaletteMaskType.BlockPaletteAndRain:
                {
                    var squareColor = Color.Black * cache.Color.A;
                    // A sprite block mask
                    if (Game.Data.TryGetAsset<SpriteAsset>(cache.RenderedSprite) is { } sprite)
                    {
                        RenderServices.DrawSprite(roadRender.PaletteMaskBatch, cache.RenderPosition, Murder.Core.Geometry.Rectangle.Empty, cache.AnimInfo.Name,
                            sprite, cache.LastFrameIndex, cache.Offset, cache.ImageFlip, cache.Rotation, cache.Scale, squareColor, RenderServices.ToVector3(BlendStyle.Normal), cache.Sorting);
                        RenderServices.DrawSprite(roadRender.RainMaskBatch, cache.RenderPosition, Murder.Core.Geometry.Rectangle.Empty, cache.AnimInfo.Name,
                            sprite, cache.LastFrameIndex, cache.Offset, cache.ImageFlip, cache.Rotation, cache.Scale, squareColor, RenderServices.ToVector3(BlendStyle.Normal), cache.Sorting);
                    }
                    break;
                }
            }
        }
    }
}
