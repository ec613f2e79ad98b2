/*
 * Runs a placement preview for a blueprint entity that follows the mouse each frame. It tests the
 * footprint against the quadtree and the recipe against the inventory, then builds on a left click
 * or drops the preview on a right click. Plan is the single state: it installs a custom draw
 * callback and then loops. The callback and the loop share locals by closure (gridPosition,
 * canBuild, origin, size and done), so each drawing uses the values the loop last set.
 * CheckForCollisionsAt refills _currentlyColliding, which the callback reads to outline the
 * entities in the way, and both exits destroy the preview before yield break.
 */
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets.Graphics;
using Murder.Components;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Physics;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Components;
using Road.Components.Blueprints;
using Road.Core;
using Road.Services;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Numerics;
using Bang;
using Murder.Core.Input;

namespace Road.StateMachines;

[RuntimeOnly]
public class BlueprintStateMachine : StateMachine
{
    public BlueprintStateMachine()
    {
        State(Plan);
    }

    public IEnumerator<Wait> Plan()
    {
        // Fetch all the parameters for calculation
        var (_, area) = GetBlueprintPropertiesAndArea(Entity);
        Point size = GetAreaSize(area);

        // Never set to true in Plan, so positions and sizes below are in world pixels and the
        // multiplier is 1.
        bool useGridUnits = false;

        Vector2 gridPosition = Vector2.Zero;
        Vector2 origin = Vector2.Zero;        

        var previousPosition = Vector2.Zero;
        var areaDimensions = Rectangle.Empty;

        // previousPosition and movementTime are never updated, so the ease in
        // CalculateSmoothPosition is measured from a start time more than 100 seconds back.
        var movementTime = -100f;
        // Fetch valid space

        bool canBuild = false;

        // Skip a frame to avoid coming in here with some weird positioning
        yield return Wait.NextFrame;
        
        {
            // Outline color
            Entity? lastParticle = null;

            bool done = false;

            // The draw lives as long as the entity. The done flag is what stops it drawing once the
            // build succeeds.
            Entity.SetCustomDraw((render) =>
            {
                if (done)
                {
                    return;
                }

                // Recomputed on every draw from the loop's latest gridPosition.
                Vector2 actualPosition = CalculateSmoothPosition(gridPosition, previousPosition, movementTime, useGridUnits);

                int multiplier = useGridUnits ? Grid.CellSize : 1;
                float sin = 0f + 0.25f* MathF.Sin(Game.NowUnscaled * 10f);

                if (canBuild)
                {
                    // The buildable outline is inset 2 pixels and shrunk by 3, so a 32×24 area
                    // draws as 29×21 starting at (2,2).
                    RenderServices.DrawRectangleOutline(render.FloorBatch, new Rectangle(actualPosition + new Vector2(2), size * multiplier - new Point(3)), Palette.Colors[5] * 0.75f, 1, 0.1f);
                }
                else
                {
                    // As sin swings between -0.25 and 0.25, scale runs from 0.875 to 1.125.
                    float scale = 1 + sin * 0.5f;

                    Point scaledSize = size * multiplier + new Point(1);
                    // The offset keeps the pulsing box centred: a scaled width of 32 at scale
                    // 1.125 gives a box 36 wide that starts 2 further left.
                    RenderServices.DrawRectangleOutline(render.FloorBatch, 
                        new Rectangle(actualPosition - (Vector2)(scaledSize * scale / 2) + (Vector2)(scaledSize / 2), scaledSize * scale), 
                        Palette.Colors[8], 2);
                }

                // Moves the preview entity itself during drawing, placing it at the eased
                // footprint plus half a cell and minus the blueprint origin.
                Entity.SetGlobalPosition(actualPosition + Grid.HalfCellDimensions - origin * multiplier);

                // Reads the list CheckForCollisionsAt filled on the latest loop pass. Entries with
                // no AffectBuildings component are listed but not outlined here.
                foreach (var info in _currentlyColliding)
                {
                    if (info.EntityInfo.TryGetAffectBuildings() is AffectBuildingsComponent affectBuildings)
                    {
                        if (affectBuildings.Mode is AffectBuildingsMode.Block or AffectBuildingsMode.HarvestSelf)
                        {
                            // Can't destroy this entity, so highlight it in red
                            if (Calculator.Blink(5))
                            {
                                RenderServices.DrawRectangleOutline(render.GameUiBatch, info.BoundingBox, Palette.Colors[8], 1);
                            }
                        }
                        else
                        {
                            // Okay to build here
                            RenderServices.DrawRectangleOutline(render.GameUiBatch, info.BoundingBox, Palette.Colors[8] * 0.5f, 1);
                        }
                    }
                }
            });

            while (Entity.IsActive)
            {
                // Since we don't have the garden anymore, I'm making this sound global
                UiSoundDatabaseAsset sounds = LibraryServices.GetRoadLibrary().Sounds;

                var blueprint = Entity.GetBlueprint();
                origin = blueprint.Origin;

                // The freeze lives for one pass: it is disposed at the end of the loop body, after
                // the frame wait, and also when the routine exits.
                using var freeze = new FreezeForCutscene(World);

                // Constraint the valid positions to the bounding box of the plant building. Keep in mind it might be made of multiple colliders.
                (_, area) = GetBlueprintPropertiesAndArea(Entity);
                size = GetAreaSize(area);

                var position = Game.Input.GetMouseWorldPosition(World);
                Vector2 value;

                if (useGridUnits)
                {
                    // In grid units the area is centred on the mouse cell, with half a cell added
                    // on even axes; a 2×3 area subtracts (1, 1.5) and adds (0.5, 0).
                    gridPosition = value = position / Grid.CellSize - size / 2f + new Vector2(size.X % 2 == 0 ? 0.5f : 0, size.Y % 2 == 0 ? 0.5f : 0);
                }
                else
                {
                    // Centres the footprint on the mouse relative to one cell: a 32-wide area puts
                    // its left edge (32 − CellSize)/2 left of the mouse.
                    gridPosition = value = position - (size - Grid.CellSize) / 2;
                }

                // True when the player or a blocking entity overlaps; the call also refreshes
                // _currentlyColliding for the draw.
                bool collides = CheckForCollisionsAt(value, size, useGridUnits);

                // Requirements apply only when the recipe reference resolves to a
                // CraftingRecipeAsset; a missing or different asset counts as met.
                bool hasXp = blueprint.Recipe.TryAsset is not Road.Assets.Inventory.CraftingRecipeAsset recipe ||
                    ItemServices.HasRequirements(recipe, new ItemServices.InventoryInformation(World));

                canBuild = !collides && hasXp;

                if (Game.Input.Pressed(MurderInputButtons.LeftClick) && canBuild)
                {
                    // done is set before anything else so the draw callback stops, and the recipe
                    // is spent only after TryBuildWithSnapshot reports success.
                    if (Blueprint.TryBuildWithSnapshot(World.Source, blueprint.ResultBlueprint, value))
                    {
                        done = true;
                        if (blueprint.Recipe.TryAsset is Road.Assets.Inventory.CraftingRecipeAsset builtRecipe)
                        {
                            ItemServices.SpendRecipe(World, builtRecipe, new ItemServices.InventoryInformation(World));
                        }
                        Entity.Destroy();

                        System.Numerics.Vector2 buildPosition = Entity.GetGlobalPosition();

                        sounds.PlayBuild(Game.Random, buildPosition);

                        // Particles spawn only when BuildParticles has at least one entry.
                        // CreateParticles makes the entity with OnBuildParticle, and it is then
                        // given the first entry's system at a 90 degree angle.
                        if (LibraryServices.GetRoadLibrary().BuildParticles.AsSpan() is [var first, ..])
                        {
                            var particle = CreateParticles((Rectangle)new IntRectangle((int)value.X, (int)value.Y, (int)size.X, (int)size.Y));
                            particle.SetParticleSystemAngle(90f);
                            particle.SetParticleSystem(first.Guid);
                            lastParticle = particle;
                        }
                    }
                    else
                    {
                        // Nothing was built: the preview goes, as on a cancel.
                        Entity.Destroy();
                    }

                    // Waits one frame before leaving, so the particle entity exists for that frame
                    // only and is then removed.
                    yield return Wait.NextFrame;

                    if (lastParticle != null && lastParticle.IsActive)
                    {
                        lastParticle.RemoveParticleSystemComponent();
                        lastParticle.Destroy();
                    }

                    yield break;
                }

                // A right click destroys the preview with nothing built or spent.
                if (Game.Input.Pressed(MurderInputButtons.RightClick))
                {
                    Entity.Destroy();
                    yield break;
                }

                yield return Wait.NextFrame;
            }
        }

        // Returns the size of the union of all colliders: (0,0,16,16) and (16,8,16,16) give left
        // 0, top 0, right 32 and bottom 24, so 32×24. A null or empty array gives 0×0.
        static Point GetAreaSize(IntRectangle[] area)
        {
            if (area is null || area.Length == 0)
            {
                return new Point(0, 0);
            }

            int left = int.MaxValue;
            int top = int.MaxValue;
            int right = int.MinValue;
            int bottom = int.MinValue;

            foreach (IntRectangle rectangle in area)
            {
                left = Math.Min(left, rectangle.X);
                top = Math.Min(top, rectangle.Y);
                right = Math.Max(right, rectangle.X + rectangle.Width);
                bottom = Math.Max(bottom, rectangle.Y + rectangle.Height);
            }

            return new Point(right - left, bottom - top);
        }
    }

    public static (BlueprintAreaFlags, IntRectangle[]) GetBlueprintPropertiesAndArea(Entity target)
    {
        // A missing properties component gives default flags, and the bounding-box call receives
        // the negation of DoNotSnapToGrid.
        BlueprintAreaFlags flags = target.TryGetBlueprintAreaProperties()?.Flags ?? default;
        IntRectangle[] area = ColliderServices.GetCollidersBoundingBox(target, !flags.HasFlag(BlueprintAreaFlags.DoNotSnapToGrid));

        return (flags, area);
    }

    /// <summary>
    /// The first list is scratch space reused by every quadtree query; the second persists between
    /// calls because the draw callback reads it.
    /// </summary>
    private readonly List<NodeInfo<Entity>> _cachedCollisions = new();
    private readonly List<NodeInfo<Entity>> _currentlyColliding = new();
    private bool CheckForCollisionsAt(Vector2 position, Point size, bool useGridUnits)
    {
        _currentlyColliding.Clear();

        Rectangle bounds = new(position, size);
        
        if (useGridUnits)
        {
            bounds *= Grid.CellSize;
        }

        var quadtree = World.GetUniqueQuadtree().Quadtree;
        _cachedCollisions.Clear();
        bool includesPlayer = false;
        quadtree.GetCollisionEntitiesAt(bounds, _cachedCollisions);

        foreach (NodeInfo<Entity> info in _cachedCollisions)
        {
            // The preview's own collider is skipped so it does not block itself.
            if (info.EntityInfo.EntityId == Entity.EntityId)
            {
                continue;
            }

            Rectangle colliderBounds = info.BoundingBox;

            // Quadtree hits are filtered again with TouchesInside against the footprint.
            if (!colliderBounds.TouchesInside(bounds))
            {
                continue;
            }

            // Though named for the player, this is also raised for blocking entities below, and
            // either case makes collides true in Plan.
            if (info.EntityInfo.HasPlayer())
            {
                includesPlayer = true;
            }

            if (info.EntityInfo.TryGetAffectBuildings() is AffectBuildingsComponent component)
            {
                if (component.Mode is AffectBuildingsMode.Block || component.Mode == AffectBuildingsMode.HarvestSelf)
                {
                    includesPlayer = true;
                }

                // Every AffectBuildings entity is listed whatever its mode, so the draw can tell
                // blockers from removable ones.
                _currentlyColliding.Add(new NodeInfo<Entity>(info.EntityInfo.EntityId, info.EntityInfo, (IntRectangle)info.BoundingBox));
            }
            else if (BuildServices.CanDestroyEntityToBuild(info.EntityInfo))
            {
                _currentlyColliding.Add(new NodeInfo<Entity>(info.EntityInfo.EntityId, info.EntityInfo, (IntRectangle)info.BoundingBox));
            }
        }

        return includesPlayer;
    }

    private static Vector2 CalculateSmoothPosition(Vector2 gridPosition, Vector2 previousPosition, float movementTime, bool useGrid)
    {
        if (useGrid)
        {
            gridPosition *= Grid.CellSize;
        }
        // Eases from previousPosition to gridPosition over a 0.2 window starting at movementTime;
        // in grid mode gridPosition is first scaled to pixels.
        return Vector2.Lerp(previousPosition, gridPosition, Ease.CubeInOut(Calculator.ClampTime(Game.NowUnscaled - movementTime, 0.2f)));
    }
    private void SnapToGridPosition(Vector2 origin, Vector2 gridPosition)
    {
        // Places the entity at a cell centre: grid (3,2) with origin (1,1) gives (2.5, 1.5) ×
        // CellSize.
        Entity.SetGlobalPosition((gridPosition - origin + Vector2.One * 0.5f) * Grid.CellSize);
    }

    private Entity CreateParticles(Rectangle dimensions)
    {
        AssetRef<ParticleSystemAsset> upgradeParticle = LibraryServices.GetRoadLibrary().OnBuildParticle;

        // The offset is computed in the rectangle's units, then multiplied by CellSize before it
        // is added to the preview's position.
        var offset = new Vector2(-dimensions.Width / 2 - dimensions.X, dimensions.Center.Y + dimensions.Size.Y / 4) * Grid.CellSize;
        
        return World.AddEntity(
            new PositionComponent(Entity.GetGlobalPosition() + offset),
            new ParticleSystemComponent(upgradeParticle.Guid),
            new DoNotPersistEntityOnSaveComponent());
    }
}
