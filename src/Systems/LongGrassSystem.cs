/*
 * Draws long grass: for each grass entity, a ground rectangle and a grid of blade sprites that
 * bend away from nearby agents and sway while it rains. Draw first puts grass entities whose
 * anchor lies outside the camera safe bounds into a skip set, and stops if none are left. It then
 * collects the global positions of on-camera agents once per frame. That one list is reused for
 * every blade of every visible patch.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Components;
using Murder.Core;
using Murder.Core.Graphics;
using Murder.Services;
using Murder.Utilities;
using Road.Components;
using Road.Components.Effects;
using Road.Core;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Murder.Assets.Graphics;
using System;
using Murder.Core.Geometry;

namespace Road.Systems;

[Filter(ContextAccessorFilter.AllOf, typeof(LongGrassComponent), typeof(PositionComponent))]
public class LongGrassSystem : IMurderRenderSystem<RoadRenderContext>
{
    /// <summary>
    /// Scratch list of on-camera agent positions. It is cleared and refilled each Draw, so its
    /// capacity is reused instead of reallocated.
    /// </summary>
    private readonly List<Vector2> _actorPositions = new(64);
    /// <summary>
    /// Ids of grass entities found off-camera in the first pass, so the drawing pass can skip them
    /// without testing bounds again.
    /// </summary>
    private readonly HashSet<int> _skipCache = new();

    public void Draw(RoadRenderContext render, Context context)
    {
        _skipCache.Clear();
        bool doDraw = false;
        foreach (var e in context.Entities)
        {
            // Only the entity's anchor point is tested, so a patch whose anchor is off-screen is
            // skipped whole.
            if (!render.Camera.SafeBounds.Contains(e.GetPosition().ToVector2()))
            {
                _skipCache.Add(e.EntityId);
            }
            else
            {
                doDraw = true;
            }
        }

        // No grass anchor is on screen, so the agent lookup and all drawing are skipped.
        if (!doDraw)
        {
            return;
        }

        _actorPositions.Clear();
        // Only agents tagged as in camera can bend grass, and agents without a valid global
        // position are left out.
        foreach (var a in context.World.GetEntitiesWith(typeof(AgentComponent), typeof(InCameraComponent)))
        {
            var p = a.GetGlobalPositionIfValid();
            if (p.HasValue)
            {
                _actorPositions.Add(p.Value);
            }
        }

        foreach (var entity in context.Entities)
        {
            if (_skipCache.Contains(entity.EntityId))
            {
                continue;
            }

            LongGrassComponent longGrass = entity.GetLongGrass();

            // Shifts the anchor back by half a cell. Blade positions and the noise seed both
            // derive from this point.
            var centerPosition = entity.GetPosition().ToVector2() - new Vector2(Grid.HalfCellSize, Grid.HalfCellSize);
            // Two blades per cell on each axis. A patch with SizeX 3 gets 6 columns, and because
            // xx / sizeX * dimensionX reduces to xx * CellSize / 2, the columns sit half a cell
            // apart.
            int sizeScale = 2;
            float sizeX = sizeScale * longGrass.SizeX;
            float sizeY = sizeScale * longGrass.SizeY;

            float dimensionX = Grid.CellSize * longGrass.SizeX;
            float dimensionY = Grid.CellSize * longGrass.SizeY;

            // Centres the blade grid on centerPosition, then moves it by half a cell.
            Vector2 topLeft = centerPosition - new Vector2(dimensionX,dimensionY) / 2 + Grid.HalfCellDimensions;


            // A BackgroundRectSize below 1 lowers the rectangle's top by half of the removed
            // fraction of a cell and shrinks the extra height added beneath. At 1 the offset is
            // zero.
            var rectangleOffset = (1-longGrass.BackgroundRectSize) * Grid.CellSize;
            var groundRectangle = new Rectangle(
                topLeft.X - Grid.CellSize / 4,
                topLeft.Y - Grid.CellSize + Grid.CellSize / 8 + rectangleOffset * 0.5f,
                dimensionX, dimensionY + Grid.CellSize * 0.5f * longGrass.BackgroundRectSize);


            // If the ground rectangle fails the camera bounds test, neither the rectangle nor its
            // blades are drawn.
            if (!render.Camera.SafeBounds.TouchesInside(groundRectangle))
            {
                continue;
            }


            // The ground goes on the floor batch, Y-sorted by the patch centre, in palette colour
            // 1.
            RenderServices.DrawRectangle(render.FloorBatch, groundRectangle,
                new DrawInfo(RenderServices.YSort(centerPosition.Y))
                {
                    Color = Palette.Colors[1]
                });

            for (int xx = 0; xx < sizeX; xx++)
            {
                for (int yy = 0; yy < sizeY; yy++)
                {   
                    var drawPos = new Vector2(xx/sizeX * dimensionX, yy/sizeY*dimensionY) + topLeft;
                    
                    float force = 0;
                    // Each agent within one cell adds a bend. The weight over falls from 1 at the
                    // blade to 0 at CellSize distance, so an agent half a cell away weighs 0.5.
                    foreach (var b in _actorPositions)
                    {
                        var dist = Vector2.Distance(b, drawPos);
                        var over = Calculator.Clamp01(1 - (dist / Grid.CellSize));
                        var dir = (b - drawPos);
                        // Skips negligible weights, and also an agent exactly on the blade, whose
                        // direction has no length to normalize.
                        if (over > 0.01f && dir.LengthSquared() > 0.001f)
                        {
                            var norm = Vector2.Normalize(-dir);
                            // atan2(norm.X, -norm.Y) is 0 when the agent has greater Y than the
                            // blade, +π/2 when the agent is to the left and -π/2 when it is to the
                            // right.
                            var angle = MathF.Atan2(norm.X, -norm.Y);
                            var strength = 1f * over;

                            // Agent contributions add up. For example, an agent directly left at
                            // half a cell adds π/2 * 0.5, about 0.785.
                            force += angle * strength;
                        }
                    }

                    if (render.Rain > 0)
                    {
                        // Rain sway is phased by the blade's X, so neighbouring columns move out
                        // of step, adding up to ±0.8.
                        force += MathF.Sin(Game.Now + drawPos.X) * 0.8f;
                    }

                    // Noise seeded by grid index and patch position gives the same pick every
                    // frame. It is scaled by Length - 1 and rounded to index the chosen sprite
                    // array.
                    var rand = NoiseHelper.Value2D(xx + centerPosition.X, yy + centerPosition.Y, 1);
                    var sprite = default(Guid);
                    // The bottom row takes precedence over the side columns, so the bottom corners
                    // use bottom-edge sprites.
                    if (yy == sizeY - 1)
                    {
                        sprite = longGrass.EdgeBottomSprite[Calculator.RoundToInt(rand * (longGrass.EdgeBottomSprite.Length - 1))];
                    }
                    else if (xx == 0)
                    {
                        sprite = longGrass.EdgeSpriteLeft[Calculator.RoundToInt(rand * (longGrass.EdgeSpriteLeft.Length - 1))];
                    }
                    else if (xx == sizeX - 1)
                    {
                        sprite = longGrass.EdgeSpriteRight[Calculator.RoundToInt(rand * (longGrass.EdgeSpriteRight.Length - 1))];
                    }
                    else
                    {
                        // With no middle sprites, interior cells are left bare.
                        if (longGrass.MiddleSprites.Length == 0)
                        {
                            continue;
                        }
                        sprite = longGrass.MiddleSprites[Calculator.RoundToInt(rand * (longGrass.MiddleSprites.Length - 1))];
                    }

                    // Rotation is π * 0.05 * force, so a force of π/2 tilts the blade by about
                    // 0.25 radians. Drawing uses a rounded pixel position on the gameplay batch.
                    RenderServices.DrawSprite(render.GameplayBatch, sprite,
                        (Vector2)drawPos.Round(),
                        new DrawInfo(RenderServices.YSort(drawPos.Y))
                        {
                            Rotation = float.Pi * 0.05f * force
                        },
                        new AnimationInfo("1", xx + yy)
                        );
                }
            }
        }
    }
}
