// Stand-in for the engine's entity position helpers (Murder.Utilities.PositionExtensions), written from this game's calls.
using System.Numerics;
using Bang.Components;
using Bang.Entities;
using Murder.Core.Geometry;

namespace Murder.Utilities;

public static class PositionExtensions
{
    /// <summary>Collision layers that block sight and movement.</summary>
    public const int BLOCKING = Murder.Core.Physics.CollisionLayersBase.SOLID;

    /// <summary>The entity's position plus its parents': where it is in the world.</summary>
    public static Vector2 GetGlobalPosition(this Entity e)
    {
        Vector2 position = e.TryGetPosition()?.ToVector2() ?? Vector2.Zero;
        for (Entity? parent = e.TryFetchParent(); parent is not null; parent = parent.TryFetchParent())
        {
            if (parent.TryGetPosition() is PositionComponent p) position += p.ToVector2();
        }
        return position;
    }

    /// <summary>Places the entity at a world position: its own position becomes relative to its parent's.</summary>
    public static void SetGlobalPosition(this Entity e, Vector2 position)
    {
        Vector2 parent = e.TryFetchParent() is Entity p ? p.GetGlobalPosition() : Vector2.Zero;
        e.SetPosition(new PositionComponent(position - parent));
    }

    public static void SetGlobalPosition(this Entity e, Point position) => e.SetGlobalPosition(position.ToVector2());
}
