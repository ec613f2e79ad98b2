/*
 * Draws a floor shadow under each visible, positioned entity with a DropShadowComponent. The
 * shadow is either a dedicated sprite from SpriteDropShadowComponent or two layered filled
 * ellipses. Its size and strength shrink with vertical height, and it fades while a
 * DisableDropShadow component is present. The ellipse also sways sideways with the save's time of
 * day. An override component can replace the offset or make the shadow ignore the entity's alpha.
 */
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Attributes;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Services;
using System.Numerics;
using Murder.Utilities;
using Road.Components;
using Road.Core;
using Road.Services;
using Murder.Components;

namespace Road.Systems.RenderSystems
{
    [Filter(typeof(PositionComponent), typeof(DropShadowComponent), typeof(InCameraComponent))]
    [ShowInEditor]
    public class DropShadowSystem : IMurderRenderSystem<RoadRenderContext>
    {
        public void Draw(RoadRenderContext render, Context context)
        {
            float movementAmount = 2f;
            var save = SaveServices.GetOrCreateSave();
            var t = save.Time.TimeRatio;
            // Maps the time ratio 0..1 onto a horizontal shift of -2..2; for example a ratio of
            // 0.75 gives -2 + 0.75·4 = 1.
            var timeOffset = new Vector2(Calculator.Remap(t, 0, 1, -movementAmount, movementAmount), 0);

            foreach (var e in context.Entities)
            {
                var ratioMultiplier = 1f;
                if (e.TryGetDisableDropShadow() is { } disable)
                {
                    // If we are disabling the sprite
                    ratioMultiplier = 1f - Calculator.ClampTime(Game.Now - disable.StartTime, 0.4f);
                    if (disable.Restoring)
                    {
                        ratioMultiplier = 1f - ratioMultiplier;

                        // We are done restoring it, so we can remove it now.
                        if (ratioMultiplier == 1)
                        {
                            e.RemoveDisableDropShadow();
                        }
                    }

                }


                if (e.GetGlobalPositionIfValid() is Vector2 entityPosition)
                {
                    // The time offset will be zero if we are in the interior of a space.
                    var heightOffset = timeOffset;
                    // Inside interior tiles and in the Never time slot the shadow drops the
                    // time-of-day sway.
                    if (context.World.IsTileInterior(e) || save.Time.Slot == TimeSlot.Never)
                        heightOffset = new Vector2(0f, 0f);


                    var dropShadow = e.GetDropShadow();


                    float shadowRatio;
                    if (e.TryGetVerticalPosition() is { } verticalPosition)
                        shadowRatio = Math.Max(Calculator.Clamp01(((float)(32 - verticalPosition.Z)) / 32), dropShadow.ShadowMinSize);
                    else
                        shadowRatio = 1f;

                    var useAlpha = true;
                    var offset = dropShadow.Offset;
                    if (e.TryGetOverrideDropShadow() is { } overrideDropShadow)
                    {
                        if (overrideDropShadow.Offset != null)
                        {
                            offset = overrideDropShadow.Offset.Value;
                        }

                        if (overrideDropShadow.Flags.HasFlag(DropShadowFlags.IgnoreAlpha))
                        {
                            useAlpha = false;
                        }
                    }

                    // Maps the height ratio 0..1 onto 0.6..1, so even a raised entity keeps at
                    // least 60% shadow strength; a ratio of 0.5 gives 0.8.
                    var shadowRatioAlphaMultiplier = Calculator.Remap(shadowRatio, 0, 1, 0.6f, 1f);


                    /* If we have a specific SpriteDropShadowComponent component, we'll draw this sprite
                     * and call it a day.
                     */
                    if (e.TryGetSpriteDropShadow() is { } spriteShadow)
                    {
                        // The sprite shadow is drawn only when Animation is null and a rendered
                        // sprite cache exists. It uses the cache's flip and animation but not the
                        // sway, the height-based size or the alpha override, and when this branch
                        // is taken no ellipse is drawn.
                        if (spriteShadow.Animation == null)
                        {
                            if (e.TryGetRenderedSpriteCache() is { } cache)
                            {
                                RenderServices.DrawSprite(render.FloorBatch, spriteShadow.SpriteAsset, entityPosition + offset,
                                    new DrawInfo(0)
                                    {
                                        ImageFlip = cache.ImageFlip,
                                        Color = Color.White * shadowRatioAlphaMultiplier * ratioMultiplier,
                                    },
                                    cache.AnimInfo);
                            }
                        }
                    }
                    else  // If we don't we'll draw a circle!
                    {
                        // The base ellipse is 12 by 6 per ShadowSize unit, scaled by height and
                        // fade; ShadowSize 1 at a height ratio of 0.5 gives 6 by 3.
                        var size = new Vector2(dropShadow.ShadowSize * 12, dropShadow.ShadowSize * 6) * shadowRatio * ratioMultiplier;
                        // Subtracting half the width centers the ellipse horizontally on the
                        // entity's point, with the offset and sway added.
                        var area = new Rectangle(entityPosition.Point() + offset + heightOffset - new Vector2(size.X, 0) / 2,
                            size);

                        // The visibility test uses the entity position plus offset and the ellipse
                        // size, without the sway or the centering shift.
                        if (render.Camera.SafeBounds.Touches(new Rectangle(entityPosition + offset, area.Size)))
                        {
                            var color = Palette.Colors[dropShadow.Color];

                            if (useAlpha && e.TryGetAlpha() is { } alpha)
                            {
                                color *= alpha.Alpha;
                            }

                            // Two half-strength fills overlap, the second shrunk by 0.3 and sorted
                            // at 0.2, so the center reads darker than the rim.
                            RenderServices.DrawFilledCircle(render.FloorBatch, area, 9, new DrawInfo(0) { Color = color * 0.5f * shadowRatioAlphaMultiplier * ratioMultiplier });
                            RenderServices.DrawFilledCircle(render.FloorBatch, area.Expand(-0.3f), 9, new DrawInfo(0.2f) { Color = color * 0.5f * shadowRatioAlphaMultiplier * ratioMultiplier });
                        }
                    }
                }
            }
        }
    }
}
