/*
 * Draws reflections of on-camera sprites from each entity's cached render data rather than from
 * the sprite components themselves. Each entity's cached render position is shifted by a
 * reflection offset and by twice its vertical Z height. Entities that block reflection are drawn
 * twice at the same spot: a black silhouette into the reflection mask batch and a wash-tinted copy
 * into the reflected batch. All other entities get one vertically mirrored copy in the reflected
 * batch. That copy is faded by the reflection alpha, clipped by any sprite clipping rectangle, and
 * may use an override offset.
 */
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder.Components;
using Murder.Components.Graphics;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Services;
using Road.Core;
using System.Numerics;

namespace Road.Systems.Graphics
{
    /// <summary>
    /// An entity qualifies with either sprite type plus position, camera visibility, reflection and
    /// cached render data; invisible and three-slice entities are excluded.
    /// </summary>
    [Filter(ContextAccessorFilter.AnyOf, typeof(SpriteComponent), typeof(AgentSpriteComponent))]
    [Filter(ContextAccessorFilter.AllOf, typeof(PositionComponent), typeof(InCameraComponent), typeof(ReflectionComponent), typeof(RenderedSpriteCacheComponent))]
    [Filter(ContextAccessorFilter.NoneOf, typeof(InvisibleComponent), typeof(ThreeSliceComponent))]
    class ReflectionSystem : IMurderRenderSystem<RoadRenderContext>
    {
        public void Draw(RoadRenderContext render, Context context)
        {
            foreach (var e in context.Entities)
            {
                ReflectionComponent reflection = e.GetReflection();
                var pos = e.TryGetVerticalPosition();
                RenderedSpriteCacheComponent renderedSprite = e.GetRenderedSpriteCache();

                Vector2 position = renderedSprite.RenderPosition;
                Vector2 zHeightOffset = Vector2.Zero;
                if (pos != null)
                {
                    // Z is doubled, so a Z of 3 adds 6 to the Y of every draw position for this
                    // entity.
                    zHeightOffset = new(0, pos.Value.Z * 2);
                }
                
                float alpha = 1;
                if (e.TryGetAlpha() is AlphaComponent alphaComponent)
                    alpha = alphaComponent.Alpha;
                
                // Without a clipping component the clip stays Rectangle.Empty; only the
                // non-blocking path passes it on.
                Rectangle rect = Rectangle.Empty;

                if (e.TryGetSpriteClippingRect() is SpriteClippingRectComponent clip)
                {
                    Rectangle initialSpriteRect = clip.GetClippingRect(renderedSprite.SpriteSize);
                    // The clip is computed against the cached sprite size, then trimmed at the top
                    // by the component's Down amount.
                    rect = initialSpriteRect.TrimTop(clip.Down);
                }
                
                if (reflection.BlockReflection)
                {
                    // The mask copy is solid black with a black outline, both scaled by the entity
                    // alpha.
                    RenderServices.DrawSprite(render.ReflectionMaskBatch, renderedSprite.RenderedSprite, position + reflection.Offset + zHeightOffset, new DrawInfo(renderedSprite.Sorting)
                    {
                        Origin = renderedSprite.Offset,
                        ImageFlip = renderedSprite.ImageFlip,
                        Rotation = renderedSprite.Rotation,
                        Scale = renderedSprite.Scale,
                        Color = Murder.Core.Graphics.Color.Black * alpha,
                        BlendMode = renderedSprite.Blend,
                        Sort = 0,
                        OutlineStyle = renderedSprite.Outline,
                        Outline = Murder.Core.Graphics.Color.Black * alpha
                    }, renderedSprite.AnimInfo);

                    // The second copy uses palette colour 1 with wash blending; neither blocking
                    // copy is mirrored or clipped, and both force sort to 0.
                    RenderServices.DrawSprite(render.ReflectedBatch, renderedSprite.RenderedSprite, position + reflection.Offset + zHeightOffset, new DrawInfo(renderedSprite.Sorting)
                    {
                        Origin = renderedSprite.Offset,
                        ImageFlip = renderedSprite.ImageFlip,
                        Rotation = renderedSprite.Rotation,
                        Scale = renderedSprite.Scale,
                        Color = Palette.Colors[1] * alpha,
                        BlendMode = BlendStyle.Wash,
                        Sort = 0
                    }, renderedSprite.AnimInfo);
                }
                else
                {
                    Vector2 offset = reflection.Offset;
                    // An override replaces only the offset; the alpha still comes from the
                    // reflection component.
                    if (e.TryGetOverrideReflection() is { } overrideReflection)
                    {
                        offset = overrideReflection.Offset;
                    }

                    // Multiplying the Y scale by -1 mirrors the sprite vertically, and the colour
                    // fades by both alphas, so 0.5 and 0.8 give 0.4 of the cached colour.
                    RenderServices.DrawSprite(
                        render.ReflectedBatch,
                        renderedSprite.RenderedSprite,
                        position + offset + zHeightOffset,
                        new DrawInfo(renderedSprite.Sorting)
                        {
                            Origin = renderedSprite.Offset,
                            ImageFlip = renderedSprite.ImageFlip,
                            Rotation = renderedSprite.Rotation,
                            Scale = renderedSprite.Scale * new Vector2(1, -1),
                            Color = renderedSprite.Color * reflection.Alpha * alpha,
                            BlendMode = renderedSprite.Blend,
                            Sort = renderedSprite.Sorting,
                            Clip = rect
                        },
                        renderedSprite.AnimInfo);
                }
            }
        }
    }
}
