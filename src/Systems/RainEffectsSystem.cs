/*
 * Renders rain splashes on the floor from a fixed pool of 158 slots that are recycled in place.
 * Start staggers the slots' start times and records block-rain entities that forbid drops. Draw
 * acts only when no NoRainAllowed entity exists: it applies the saved rain level, then draws a
 * share of the pool proportional to the rain amount. Each finished slot is respawned at a random
 * camera cell, flagged if the map or a recorded area blocks it, and given a delayed start.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Assets.Graphics;
using Murder.Components;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Services;
using Steamworks;
using System;
using System.Collections.Generic;
using System.Numerics;

namespace Road.Systems;

[Filter(typeof(NoRainAllowedComponent))]
public class RainEffectsSystem : IMurderRenderSystem<RoadRenderContext>, IStartupSystem
{
    /// <summary>
    /// The pool is sized by _splashesCount. Static fields initialize before instance fields, so the
    /// array gets the full 158 slots.
    /// </summary>
    private readonly SplashInstance[] _splashes = new SplashInstance[_splashesCount];
    /// <summary>
    /// Entity ids collected once in Start. Each id is looked up again when a splash respawns.
    /// </summary>
    private readonly List<int> _blockedRainAreas = new();

    /// <summary>
    /// Immutable slot data, replaced whole when a slot respawns.
    /// </summary>
    private readonly struct SplashInstance
    {
        public Point Position { get; init; }
        public float Spawned { get; init; }
        public bool Blocked { get; init; }
    }

    /// <summary>
    /// The length in seconds over which a splash's elapsed time is measured.
    /// </summary>
    private const float Duration = 0.6f;

    private static readonly int _splashesCount = 158;

    public void Start(Context context)
    {
        // Split the sprites into random moments in time
        for (int i = 0; i < _splashesCount; i++)
        {
            // Start times spread up to 3 seconds ahead, so the slots do not all begin and finish
            // together.
            _splashes[i] = new SplashInstance
            {
                Spawned = Game.Now + Game.Random.NextFloat(0, 3)
            };
        }

        foreach (var e in context.World.GetEntitiesWith(typeof(BlockRainComponent)))
        {
            if (e.GetBlockRain().NoRainDrops)
            {
                _blockedRainAreas.Add(e.EntityId);
            }
        }
    }

    public void Draw(RoadRenderContext render, Context context)
    {
        static bool HasLayer(int cellLayer, int layer)
        {
            return (cellLayer & layer) != 0;
        }

        // Rain effects are off while a NoRainAllowed entity exists.
        if (context.HasAnyEntity)
        {
            return;
        }

        var save = SaveServices.GetOrCreateSave();
        // Applies the saved rain level before any splash work, so the level is set even when the
        // splash sprite is not yet loaded.
        RoadEffectServices.SetRain(render, save, save.Raining, false);

        // Try to find rain
        var library = LibraryServices.GetRoadLibrary();

        var mapComponent = context.World.GetUnique<MapComponent>().Map;

        // The camera's safe bounds converted to grid cells, the range in which respawned splashes
        // are placed.
        var cameraRect = new IntRectangle(
            (render.Camera.SafeBounds.TopLeft / Grid.CellSize).Point(),
            (render.Camera.SafeBounds.Size / Grid.CellSize).Point());

        if (render.Rain > 0)
        {
            var sprite = Game.Data.TryGetAsset<SpriteAsset>(library.RainSplash);
            if (sprite is null)
            {
                return; // Wait a little until we can load the assets
            }

            // Render the splashes
            for (int i = 0; i < Math.Floor(_splashesCount * Calculator.Clamp01(render.Rain)); i++)
            {
                var instance = _splashes[i];
                // The code treats results below 1 as still playing, and 1 or more as finished.
                var elapsed = Calculator.ClampTime(Game.Now - instance.Spawned, Duration);
                if (elapsed < 1f)
                {
                    // A non-positive value means the start time is still in the future. Blocked
                    // slots still run their timer but are not drawn.
                    if (!instance.Blocked && elapsed > 0)
                    {
                        RenderServices.DrawSprite(
                            render.FloorBatch,
                            sprite,
                            (Vector2)instance.Position,
                            new DrawInfo(RenderServices.YSort(instance.Position.Y)),
                            new AnimationInfo
                            {
                                Start = instance.Spawned,
                                Loop = false,
                                UseScaledTime = true
                            });
                    }
                }
                else
                {
                    // Create a new instance
                    var cellPosition = new Point(
                        Game.Random.Next(cameraRect.Left, cameraRect.Right),
                        Game.Random.Next(cameraRect.Top, cameraRect.Bottom));

                    bool blocked = false;

                    // A cell is blocked when its layer value has bit 1 or 512 set, or has bit 16
                    // set without bit 4096.
                    int cellLayer = mapComponent.At(cellPosition.X, cellPosition.Y);
                    if (HasLayer(cellLayer, 1) ||
                        HasLayer(cellLayer, 512) ||
                        (HasLayer(cellLayer, 16) && !HasLayer(cellLayer, 4096)))
                    {
                        blocked = true;
                    }

                    // Entities removed since Start are skipped, and NoRainDrops is checked again
                    // on the live component.
                    foreach (var eId in _blockedRainAreas)
                    {
                        var blockArea = context.World.TryGetEntity(eId);
                        if (blockArea is null)
                        {
                            continue;
                        }

                        if (blockArea.TryGetBlockRain() is
                            {
                                NoRainDrops: true
                            } rainBlock)
                        {
                            // The test uses the cell's top-left corner in world units.
                            if (blockArea.ContainsPoint(cellPosition * Grid.CellSize))
                            {
                                blocked = true;
                                break;
                            }
                        }
                    }


                    // One random value feeds both axes, so the jitter moves the splash diagonally
                    // within the cell. For example, cell (3,4) with jitter 0.1 lands at (3.6,4.6)
                    // cells.
                    var offset = new Vector2(0.5f, 0.5f) + new Vector2(
                        Game.Random.NextFloat(-0.3f, 0.3f));

                    Vector2 finalPosition = (Vector2)cellPosition + offset;

                    // The new slot starts after a random delay from NextFloat(1). Blocked slots
                    // keep their place in the pool.
                    _splashes[i] = new()
                    {
                        Position = (finalPosition * Grid.CellSize).Point(),
                        Spawned = Game.Now + Game.Random.NextFloat(1),
                        Blocked = blocked
                    };
                }
            }
        }
    }
}
