// Stand-in for the engine's physics queries (Murder.Services.PhysicsServices), written from this game's calls.
// Colliders are tested by the bounds of their shapes; tiles by the world's map grid.
using System.Numerics;
using Bang;
using Bang.Entities;
using Murder.Components;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Physics;
using Murder.Utilities;

namespace Murder.Services;

/// <summary>
/// Answers physics queries from two sources: the map of the world's unique MapComponent, whose
/// cells are checked with HasCollision, and each entity with a ColliderComponent whose layer
/// matches the mask, turned by Colliders into one world-space box at its global position (entities
/// without a valid position are skipped). Raycast keeps the nearer of the first tile hit, found by
/// sampling the segment every quarter cell, and the closest box entry from a slab test, and the
/// line-of-sight and visibility checks are built on it. The overlap, range and cone queries compare
/// those boxes, or their centers, with a box or a point. FindNextAvailablePosition tries the target
/// first, then points on rings one cell wider every eight tries, checking each with CollidesAt
/// against the SOLID layer.
/// </summary>
public static class PhysicsServices
{
    public readonly struct RaycastHit
    {
        public readonly Entity? Entity;
        public readonly Vector2 Point;
        public readonly Point? Tile;

        public RaycastHit(Entity entity, Vector2 point)
        {
            Entity = entity;
            Point = point;
        }

        public RaycastHit(Point tile, Vector2 point)
        {
            Tile = tile;
            Point = point;
        }
    }

    [Flags]
    public enum NextAvailablePositionFlags
    {
        None = 0,
        RevertToParent = 1,
        RandomizePositions = 1 << 1,
        CheckInsideWalls = 1 << 2,
        GoBackwardsWhenStuck = 1 << 3,
        CheckInOriginalPosition = 1 << 4,
        CheckOverlap = 1 << 5,
        AvoidCollisionWithAgents = 1 << 6,
        AvoidCollisionWithColliders = 1 << 7,
        AvoidCollisionWithTiles = 1 << 8
    }

    // Bounds.

    /// <summary>Bounds of all the collider's shapes at <paramref name="position"/>, scaled by <paramref name="scale"/>.</summary>
    public static Rectangle GetBoundingBox(ColliderComponent collider, Vector2 position, Vector2 scale)
    {
        if (collider.Shapes.IsDefaultOrEmpty)
        {
            return new Rectangle(position.X, position.Y, 0, 0);
        }

        float left = float.MaxValue, top = float.MaxValue, right = float.MinValue, bottom = float.MinValue;
        foreach (IShape shape in collider.Shapes)
        {
            IntRectangle box = shape.GetBoundingBox();
            left = MathF.Min(left, box.Left * scale.X);
            top = MathF.Min(top, box.Top * scale.Y);
            right = MathF.Max(right, box.Right * scale.X);
            bottom = MathF.Max(bottom, box.Bottom * scale.Y);
        }

        return new Rectangle(position.X + left, position.Y + top, right - left, bottom - top);
    }

    /// <summary>Bounds of the entity's collider where the entity is; empty when it has none.</summary>
    public static IntRectangle GetColliderBoundingBox(this Entity e) =>
        e.TryGetCollider() is ColliderComponent collider && e.GetGlobalPositionIfValid() is Vector2 position
            ? GetBoundingBox(collider, position, Vector2.One) : IntRectangle.Empty;

    private static IEnumerable<(Entity entity, Rectangle box)> Colliders(World world, int mask)
    {
        foreach (Entity e in world.GetEntitiesWith(typeof(ColliderComponent)))
        {
            ColliderComponent collider = e.GetCollider();
            if ((collider.Layer & mask) != 0 && e.GetGlobalPositionIfValid() is Vector2 position)
            {
                yield return (e, GetBoundingBox(collider, position, Vector2.One));
            }
        }
    }

    private static Map? GetMap(World world) => world.TryGetUnique<MapComponent>()?.Map;

    // Rays.

    /// <summary>First collider (of <paramref name="layerMask"/>, not ignored) or tile the segment meets.</summary>
    public static bool Raycast(this World world, Vector2 start, Vector2 end, int layerMask, IEnumerable<int> ignoreEntities, out RaycastHit hit)
    {
        HashSet<int> ignore = [.. ignoreEntities];
        bool found = RaycastTiles(world, start, end, layerMask, out hit);
        float best = found ? Vector2.DistanceSquared(start, hit.Point) : float.MaxValue;

        foreach ((Entity e, Rectangle box) in Colliders(world, layerMask))
        {
            if (ignore.Contains(e.EntityId) || SegmentEntersBox(start, end, box) is not float t)
            {
                continue;
            }

            Vector2 point = Vector2.Lerp(start, end, t);
            float distance = Vector2.DistanceSquared(start, point);
            if (distance < best)
            {
                best = distance;
                hit = new RaycastHit(e, point);
                found = true;
            }
        }

        return found;
    }

    /// <summary>First map cell with any of <paramref name="layerMask"/> the segment passes through.</summary>
    public static bool RaycastTiles(World world, Vector2 start, Vector2 end, int layerMask, out RaycastHit hit)
    {
        hit = default;
        if (GetMap(world) is not Map map)
        {
            return false;
        }

        float length = Vector2.Distance(start, end);
        int steps = System.Math.Max(1, (int)MathF.Ceiling(length / (Grid.CellSize / 4f)));
        for (int i = 0; i <= steps; i++)
        {
            Vector2 point = Vector2.Lerp(start, end, i / (float)steps);
            Point cell = point.ToGrid();
            if (map.HasCollision(cell.X, cell.Y, layerMask))
            {
                hit = new RaycastHit(cell, point);
                return true;
            }
        }

        return false;
    }

    public static bool HasLineOfSight(World world, Vector2 from, Vector2 to, int layerMask = CollisionLayersBase.SOLID) =>
        !Raycast(world, from, to, layerMask, [], out _);

    public static bool HasLineOfSight(World world, Entity from, Entity to, int layerMask = CollisionLayersBase.SOLID) =>
        from.GetGlobalPositionIfValid() is Vector2 a && to.GetGlobalPositionIfValid() is Vector2 b &&
        !Raycast(world, a, b, layerMask, [from.EntityId, to.EntityId], out _);

    /// <summary>Whether nothing solid (but the target) stands between the points.</summary>
    public static bool CanSeeEntity(World world, Vector2 from, Vector2 to, int ignoreEntityId, int targetEntityId) =>
        !Raycast(world, from, to, CollisionLayersBase.SOLID, [ignoreEntityId], out RaycastHit hit) || hit.Entity?.EntityId == targetEntityId;

    // Overlaps.

    /// <summary>Whether the entity's collider at <paramref name="position"/> meets colliders or tiles of <paramref name="layerMask"/>.</summary>
    public static bool CollidesAt(World world, Entity e, Vector2 position, int layerMask)
    {
        Rectangle box = e.TryGetCollider() is ColliderComponent collider
            ? GetBoundingBox(collider, position, Vector2.One) : new Rectangle(position.X, position.Y, 1, 1);

        if (TilesTouch(world, box, layerMask))
        {
            return true;
        }

        foreach ((Entity other, Rectangle otherBox) in Colliders(world, layerMask))
        {
            if (other.EntityId != e.EntityId && otherBox.Touches(box)) return true;
        }

        return false;
    }

    public static IEnumerable<Entity> GetAllCollisionsAt(World world, Vector2 position, Vector2 scale, ColliderComponent collider, int ignoreId, int layerMask = ~0)
    {
        Rectangle box = GetBoundingBox(collider, position, scale);
        foreach ((Entity other, Rectangle otherBox) in Colliders(world, layerMask))
        {
            if (other.EntityId != ignoreId && otherBox.Touches(box)) yield return other;
        }
    }

    /// <summary>Adds to <paramref name="result"/> the colliders that touch the cell <paramref name="cell"/>.</summary>
    public static void GetAllCollisionsAtGrid(World world, Point cell, ref List<NodeInfo<Entity>> result)
    {
        Rectangle box = new(cell.X * Grid.CellSize, cell.Y * Grid.CellSize, Grid.CellSize, Grid.CellSize);
        foreach ((Entity other, Rectangle otherBox) in Colliders(world, ~0))
        {
            if (otherBox.Touches(box)) result.Add(new NodeInfo<Entity>(other.EntityId, other, otherBox));
        }
    }

    /// <summary>The nearest collider (of <paramref name="layerMask"/>, not excluded) within <paramref name="range"/>.</summary>
    public static bool FindClosestEntityOnRange(World world, Vector2 from, float range, int layerMask, HashSet<int> exclude,
        out Entity? entity, out Vector2? location)
    {
        entity = null;
        location = null;
        float best = range * range;
        foreach ((Entity other, Rectangle box) in Colliders(world, layerMask))
        {
            float distance = Vector2.DistanceSquared(from, box.Center);
            if (!exclude.Contains(other.EntityId) && distance <= best)
            {
                best = distance;
                entity = other;
                location = box.Center;
            }
        }

        return entity is not null;
    }

    /// <summary>Colliders within <paramref name="range"/> whose center is less than <paramref name="angleRange"/> (radians) from <paramref name="angle"/>.</summary>
    public static IEnumerable<Entity> ConeCheck(World world, Vector2 origin, float range, float angle, float angleRange, int layerMask)
    {
        foreach ((Entity other, Rectangle box) in Colliders(world, layerMask))
        {
            Vector2 delta = box.Center - origin;
            if (delta.LengthSquared() > range * range) continue;

            float difference = MathF.Abs(MathF.IEEERemainder(MathF.Atan2(delta.Y, delta.X) - angle, MathF.Tau));
            if (delta == Vector2.Zero || difference <= angleRange) yield return other;
        }
    }

    /// <summary>
    /// A free position for <paramref name="e"/> near <paramref name="target"/>: the target itself, then points
    /// on rings of one cell more each try (in random order with <see cref="NextAvailablePositionFlags.RandomizePositions"/>).
    /// With <see cref="NextAvailablePositionFlags.RevertToParent"/>, <paramref name="center"/> when nothing is free.
    /// </summary>
    public static Vector2? FindNextAvailablePosition(World world, Entity e, Vector2 center, Vector2 target, int maxTries,
        NextAvailablePositionFlags flags = NextAvailablePositionFlags.None)
    {
        int mask = CollisionLayersBase.SOLID;
        if (!CollidesAt(world, e, target, mask))
        {
            return target;
        }

        for (int i = 1; i <= maxTries; i++)
        {
            float angle = flags.HasFlag(NextAvailablePositionFlags.RandomizePositions)
                ? Game.Random.NextFloat(MathF.Tau) : i * MathF.PI / 4;
            Vector2 candidate = target + new Vector2(MathF.Cos(angle), MathF.Sin(angle)) * Grid.CellSize * ((i + 7) / 8);
            if (!CollidesAt(world, e, candidate, mask))
            {
                return candidate;
            }
        }

        return flags.HasFlag(NextAvailablePositionFlags.RevertToParent) ? center : null;
    }

    /// <summary>Center of the entity's collider bounds (its position when it has no collider).</summary>
    public static Vector2 FindCenter(this Entity e) =>
        e.HasCollider() ? ((Rectangle)e.GetColliderBoundingBox()).Center : e.GetGlobalPositionIfValid() ?? Vector2.Zero;

    /// <summary>Whether <paramref name="point"/> is inside the entity's collider bounds.</summary>
    public static bool ContainsPoint(this Entity e, Vector2 point) =>
        e.HasCollider() && ((Rectangle)e.GetColliderBoundingBox()).Contains(point);

    public static void AddVelocity(Entity e, Vector2 delta) =>
        e.SetVelocity((e.TryGetVelocity()?.Velocity ?? Vector2.Zero) + delta);

    private static bool TilesTouch(World world, Rectangle box, int layerMask)
    {
        if (GetMap(world) is not Map map) return false;

        int left = (int)MathF.Floor(box.Left / Grid.CellSize), right = (int)MathF.Floor((box.Right - 0.001f) / Grid.CellSize);
        int top = (int)MathF.Floor(box.Top / Grid.CellSize), bottom = (int)MathF.Floor((box.Bottom - 0.001f) / Grid.CellSize);
        for (int x = left; x <= right; x++)
            for (int y = top; y <= bottom; y++)
                if (map.HasCollision(x, y, layerMask)) return true;

        return false;
    }

    /// <summary>Where (0 to 1) the segment first enters the box, if it does.</summary>
    private static float? SegmentEntersBox(Vector2 start, Vector2 end, Rectangle box)
    {
        Vector2 d = end - start;
        float tMin = 0, tMax = 1;

        if (!Slab(start.X, d.X, box.Left, box.Right, ref tMin, ref tMax)) return null;
        if (!Slab(start.Y, d.Y, box.Top, box.Bottom, ref tMin, ref tMax)) return null;
        return tMin;

        static bool Slab(float s, float d, float min, float max, ref float tMin, ref float tMax)
        {
            if (MathF.Abs(d) < 1e-6f) return s >= min && s <= max;
            float t1 = (min - s) / d, t2 = (max - s) / d;
            if (t1 > t2) (t1, t2) = (t2, t1);
            tMin = MathF.Max(tMin, t1);
            tMax = MathF.Min(tMax, t2);
            return tMin <= tMax;
        }
    }
}

/// <summary>Collider helpers on the grid.</summary>
public static class ColliderServices
{
    public static Vector2 GetCenterOf(Entity e) => e.FindCenter();

    /// <summary>The bounds of each of the entity's collider shapes where the entity is; grown to whole cells when <paramref name="snapToGrid"/>.</summary>
    public static IntRectangle[] GetCollidersBoundingBox(Entity e, bool snapToGrid)
    {
        if (e.TryGetCollider() is not ColliderComponent collider || collider.Shapes.IsDefaultOrEmpty ||
            e.GetGlobalPositionIfValid() is not Vector2 position)
        {
            return [];
        }

        return collider.Shapes.Select(shape =>
        {
            Rectangle box = ((Rectangle)shape.GetBoundingBox()).AddPosition(position);
            if (!snapToGrid) return (IntRectangle)box;

            Vector2 topLeft = SnapToGrid(box.TopLeft);
            Vector2 bottomRight = SnapToGrid(box.BottomRight + new Vector2(Grid.CellSize - 0.001f));
            return new IntRectangle(topLeft, bottomRight - topLeft);
        }).ToArray();
    }

    /// <summary>The top-left corner of the grid cell holding <paramref name="position"/>.</summary>
    public static Vector2 SnapToGrid(Vector2 position) =>
        new(MathF.Floor(position.X / Grid.CellSize) * Grid.CellSize, MathF.Floor(position.Y / Grid.CellSize) * Grid.CellSize);
}
