// Stand-in for the engine's movement and collision systems (Murder.Systems), written from this game's calls.
// Colliders are tested shape by shape: circles as circles, every other shape by its bounds.
using System.Collections.Immutable;
using System.Numerics;
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder.Components;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Physics;
using Murder.Helpers;
using Murder.Services;
using Murder.Utilities;

namespace Murder.Systems
{
    /// <summary>
    /// Walks agents. A move-to target (<see cref="MoveToComponent"/>, or the entity of <see cref="MoveToTargetComponent"/>)
    /// becomes an impulse towards it, slower inside its slow-down distance, until the agent is within its minimum distance
    /// (then the target and a pathfind to it are removed) or its <see cref="MoveToMaxTimeComponent"/> time comes. An impulse
    /// set on the agent wins over a target. The impulse turns the velocity towards impulse × speed (speed from
    /// <see cref="AgentComponent"/> or <see cref="OverrideAgentSpeedComponent"/>, times the speed multipliers) at the agent's
    /// acceleration (units per second², none: at once), turns its facing (unless strafing or told not to), and is used up:
    /// it lasts one frame. With no impulse, or while the agent is paused or disabled, friction
    /// (<see cref="FrictionComponent"/>, else the agent's) takes that share of the velocity away each 1/60 s.
    /// </summary>
    [Filter(typeof(AgentComponent), typeof(PositionComponent))]
    public class AgentMoverSystem : IFixedUpdateSystem
    {
        public void FixedUpdate(Context context)
        {
            float dt = Game.DeltaTime;
            foreach (Entity e in context.Entities)
            {
                bool stopped = e.HasAgentPause() || e.HasAgentPauseRuntime() || e.HasDisableAgent();
                AgentImpulseComponent? given = e.TryGetAgentImpulse();
                if (given is not null)
                {
                    e.RemoveAgentImpulse();
                }

                Vector2? impulse = null;
                Direction? facing = null;
                if (!stopped && given is AgentImpulseComponent agentImpulse && agentImpulse.Impulse != Vector2.Zero)
                {
                    impulse = agentImpulse.Impulse;
                    if (!agentImpulse.Flags.HasFlag(AgentImpulseFlags.IgnoreFacing))
                    {
                        facing = agentImpulse.Direction ?? DirectionHelper.FromVector(agentImpulse.Impulse);
                    }
                }
                else if (!stopped && WalkTowardsTarget(context.World, e) is Vector2 towards)
                {
                    impulse = towards;
                    facing = DirectionHelper.FromVector(towards);
                }

                AgentComponent agent = e.GetAgent();
                Vector2 velocity = e.TryGetVelocity()?.Velocity ?? Vector2.Zero;
                if (impulse is Vector2 direction)
                {
                    if (direction.LengthSquared() > 1)
                    {
                        direction = Vector2.Normalize(direction);
                    }

                    float speed = agent.Speed, acceleration = agent.Acceleration;
                    if (e.TryGetOverrideAgentSpeed() is OverrideAgentSpeedComponent overrideSpeed)
                    {
                        speed = overrideSpeed.MaxSpeed;
                        if (overrideSpeed.Acceleration >= 0) acceleration = overrideSpeed.Acceleration;
                    }

                    Vector2 target = direction * speed * SpeedMultiplier(e);
                    e.SetVelocity(acceleration > 0 ? MoveTowards(velocity, target, acceleration * dt) : target);

                    if (facing is Direction turn && !e.HasComponent<StrafingComponent>() && e.TryGetFacing()?.Direction != turn)
                    {
                        e.SetFacing(turn);
                    }
                }
                else if (e.HasVelocity())
                {
                    float friction = e.TryGetComponent(out FrictionComponent f) ? f.Amount : agent.Friction;
                    Colliders.SlowDown(e, velocity, friction, dt);
                }
            }
        }

        /// <summary>A unit direction (shorter inside the slow-down distance) towards the agent's move-to target, if it has one to walk to.</summary>
        private static Vector2? WalkTowardsTarget(World world, Entity e)
        {
            if (e.TryGetComponent(out MoveToMaxTimeComponent maxTime) && Game.Now >= maxTime.RemoveAt)
            {
                e.RemoveMoveTo();
                e.RemoveMoveToTarget();
                e.RemoveComponent<MoveToMaxTimeComponent>();
                return null;
            }

            Vector2 target;
            float minDistance, slowDownDistance;
            if (e.TryGetMoveTo() is MoveToComponent moveTo)
            {
                (target, minDistance, slowDownDistance) = (moveTo.Target, moveTo.MinDistance, moveTo.SlowDownDistance);
            }
            else if (e.TryGetComponent(out MoveToTargetComponent moveToTarget))
            {
                if (world.TryGetEntity(moveToTarget.Target).GetGlobalPositionIfValid() is not Vector2 targetPosition)
                {
                    e.RemoveMoveToTarget();
                    return null;
                }

                (target, minDistance, slowDownDistance) = (targetPosition + moveToTarget.Offset, moveToTarget.MinDistance, moveToTarget.SlowDownDistance);
            }
            else
            {
                return null;
            }

            Vector2 delta = target - e.GetGlobalPosition();
            float distance = delta.Length();
            if (distance <= MathF.Max(minDistance, 1))
            {
                e.RemoveMoveTo();
                e.RemoveMoveToTarget();
                e.RemoveComponent<MoveToMaxTimeComponent>();
                if (e.TryGetPathfind() is PathfindComponent pathfind && Vector2.Distance(pathfind.Target, target) <= MathF.Max(minDistance, 1))
                {
                    e.RemovePathfind();
                }

                return null;
            }

            float pace = slowDownDistance > 0 && distance < slowDownDistance ? MathF.Max(distance / slowDownDistance, 0.2f) : 1;
            return delta / distance * pace;
        }

        private static float SpeedMultiplier(Entity e)
        {
            float multiplier = 1;
            if (e.TryGetComponent(out AgentSpeedMultiplierComponent multipliers) && multipliers.SpeedMultipliers is not null)
            {
                foreach (float m in multipliers.SpeedMultipliers.Values) multiplier *= m;
            }

            if (e.TryGetInsideMovementModArea() is InsideMovementModAreaComponent inside && !inside.Areas.IsDefault)
            {
                foreach (AreaInfo area in inside.Areas) multiplier *= area.SpeedMultiplier;
            }

            return multiplier;
        }

        private static Vector2 MoveTowards(Vector2 from, Vector2 to, float maxStep)
        {
            Vector2 delta = to - from;
            float length = delta.Length();
            return length <= maxStep || length == 0 ? to : from + delta / length * maxStep;
        }
    }

    /// <summary>Moves entities along their <see cref="MoveToPerfectComponent"/>: from where they were to the target over its duration, along its ease; then removes it.</summary>
    [Filter(typeof(MoveToPerfectComponent), typeof(PositionComponent))]
    public class MoveToPerfectSystem : IFixedUpdateSystem
    {
        public void FixedUpdate(Context context)
        {
            foreach (Entity e in context.Entities)
            {
                MoveToPerfectComponent move = e.GetMoveToPerfect();
                if (move.StartPosition is not Vector2 start)
                {
                    start = e.GetPosition().ToVector2();
                    e.SetMoveToPerfect(move.Target, start, move.StartTime, move.Duration, move.EaseKind, move.Settings);
                }

                float t = move.Duration <= 0 || move.Settings.HasFlag(MoveToPerfectSettings.JustInstant)
                    ? 1 : Math.Clamp((Game.Now - move.StartTime) / move.Duration, 0, 1);
                e.SetPosition(Vector2.Lerp(start, move.Target, t.Evaluate(move.EaseKind)));
                if (t >= 1)
                {
                    e.RemoveMoveToPerfect();
                }
            }
        }
    }

    /// <summary>
    /// Lets entities with gravity (<see cref="VerticalPositionComponent.HasGravity"/>) fall: their height above the ground
    /// (Z) moves by their vertical velocity, which gravity lowers, until they land at 0 with no vertical velocity.
    /// </summary>
    [Filter(typeof(VerticalPositionComponent))]
    public class VerticalPositionSystem : IFixedUpdateSystem
    {
        /// <summary>Units per second squared.</summary>
        public const float Gravity = 400;

        public void FixedUpdate(Context context)
        {
            foreach (Entity e in context.Entities)
            {
                VerticalPositionComponent v = e.GetVerticalPosition();
                if (!v.HasGravity || (v.Z == 0 && v.ZVelocity == 0)) continue;
                float zVelocity = v.ZVelocity - Gravity * Game.FixedDeltaTime;
                float z = v.Z + zVelocity * Game.FixedDeltaTime;
                e.SetVerticalPosition(z <= 0 ? new VerticalPositionComponent(0, 0, true) : new VerticalPositionComponent(z, zVelocity, true));
            }
        }
    }

    /// <summary>
    /// Moves entities by their <see cref="VelocityComponent"/> (units per second). An entity with a collider (of any layer) is
    /// stopped, axis by axis, by colliders and map tiles of its mask (<see cref="CustomCollisionMaskComponent"/>, else
    /// <see cref="CollisionLayersBase.SOLID"/>) that it was not already touching; its own family's colliders don't stop it.
    /// Non-agents lose their <see cref="FrictionComponent"/> share of the velocity each 1/60 s; a velocity that has all but
    /// stopped is removed.
    /// </summary>
    [Filter(typeof(VelocityComponent), typeof(PositionComponent))]
    [Filter(ContextAccessorFilter.NoneOf, typeof(MoveToPerfectComponent))]
    public class VelocitySystem : IFixedUpdateSystem
    {
        public void FixedUpdate(Context context)
        {
            float dt = Game.DeltaTime;
            Map? map = context.World.TryGetUnique<MapComponent>()?.Map;
            List<Colliders.Body>? obstacles = null;
            foreach (Entity e in context.Entities)
            {
                Vector2 velocity = e.GetVelocity().Velocity;
                if (!e.HasAgent() && e.TryGetComponent(out FrictionComponent friction))
                {
                    velocity = Colliders.SlowDown(e, velocity, friction.Amount, dt);
                }

                if (!e.HasVelocity() || velocity == Vector2.Zero || dt <= 0)
                {
                    continue;
                }

                Vector2 step = velocity * dt;
                if (e.TryGetCollider() is ColliderComponent collider && collider.Layer != 0)
                {
                    obstacles ??= Colliders.Bodies(context.World);
                    int mask = e.TryGetComponent(out CustomCollisionMaskComponent custom) ? custom.CollisionMask : CollisionLayersBase.SOLID;
                    Vector2 position = e.GetGlobalPosition();
                    int root = Colliders.RootId(e);

                    if (step.X != 0 && Colliders.Blocked(e, root, mask, obstacles, map, position, position + new Vector2(step.X, 0)))
                    {
                        step.X = 0;
                        velocity.X = 0;
                    }

                    if (step.Y != 0 && Colliders.Blocked(e, root, mask, obstacles, map, position + new Vector2(step.X, 0), position + step))
                    {
                        step.Y = 0;
                        velocity.Y = 0;
                    }

                    if (velocity == Vector2.Zero)
                    {
                        e.RemoveVelocity();
                    }
                    else if (velocity != e.GetVelocity().Velocity)
                    {
                        e.SetVelocity(velocity);
                    }
                }

                if (step != Vector2.Zero)
                {
                    e.SetPosition(e.GetPosition().ToVector2() + step);
                }
            }
        }
    }

    /// <summary>
    /// Finds which colliders overlap, keeps each one's list in its <see cref="CollisionCacheComponent"/> and sends it an
    /// <see cref="Messages.Physics.OnCollisionMessage"/> for each entity that came in (Enter) or went away (Exit) since
    /// that list, which is how triggers know who is inside, then an <see cref="Messages.AfterMessage"/>. Colliders on layer none and pairs of two solid colliders never
    /// collide, nor do an entity and its children.
    /// </summary>
    [Filter(typeof(ColliderComponent), typeof(PositionComponent))]
    public class CollisionSystem : IFixedUpdateSystem
    {
        public void FixedUpdate(Context context)
        {
            List<Colliders.Body> bodies = Colliders.Bodies(context.World);
            bodies.Sort((a, b) => a.Bounds.Left.CompareTo(b.Bounds.Left));

            // The world's quadtree holds where each collider is now.
            Quadtree quadtree = Quadtree.GetOrCreateUnique(context.World);
            quadtree.Collision.Clear();
            foreach (Colliders.Body body in bodies) quadtree.Collision.Insert(body.Entity.EntityId, body.Entity, body.Bounds);

            Dictionary<int, HashSet<int>> touching = new();
            for (int i = 0; i < bodies.Count; i++)
            {
                Colliders.Body a = bodies[i];
                for (int j = i + 1; j < bodies.Count && bodies[j].Bounds.Left < a.Bounds.Right; j++)
                {
                    Colliders.Body b = bodies[j];
                    if ((a.Solid && b.Solid) || a.Root == b.Root || !Colliders.Overlap(a.Areas, b.Areas))
                    {
                        continue;
                    }

                    (touching.TryGetValue(a.Entity.EntityId, out var ofA) ? ofA : touching[a.Entity.EntityId] = new()).Add(b.Entity.EntityId);
                    (touching.TryGetValue(b.Entity.EntityId, out var ofB) ? ofB : touching[b.Entity.EntityId] = new()).Add(a.Entity.EntityId);
                }
            }

            // Each entity's cache says whom it touched: it hears who left and who came.
            HashSet<Entity> tracked = [.. context.Entities, .. context.World.GetEntitiesWith(typeof(CollisionCacheComponent))];
            foreach (Entity e in tracked)
            {
                if (e.IsDestroyed)
                {
                    continue;
                }

                ImmutableHashSet<int> before = e.TryGetCollisionCache()?.CollidingWith ?? [];
                ImmutableHashSet<int> now = touching.TryGetValue(e.EntityId, out HashSet<int>? set) ? [.. set] : [];
                if (before.SetEquals(now))
                {
                    continue;
                }

                e.AddOrReplaceComponent(new CollisionCacheComponent(now));
                foreach (int id in before.Except(now)) e.SendOnCollisionMessage(id, CollisionDirection.Exit);
                foreach (int id in now.Except(before)) e.SendOnCollisionMessage(id, CollisionDirection.Enter);

                // Once it has heard all of this frame's collisions (e.g. a hit box that picks whom to hurt among them).
                e.SendMessage(new Messages.AfterMessage());
            }
        }
    }

    /// <summary>Collider shapes placed in the world, and the tests the movement and collision systems share.</summary>
    internal static class Colliders
    {
        /// <summary>One shape where its entity stands: a circle when <see cref="Radius"/> is above zero, else its bounds.</summary>
        internal readonly record struct Area(Rectangle Box, Vector2 Center, float Radius);

        internal sealed record Body(Entity Entity, ImmutableArray<Area> Areas, Rectangle Bounds, int Layer, bool Solid, int Root);

        /// <summary>Every active entity with a collider on some layer and a position.</summary>
        internal static List<Body> Bodies(World world)
        {
            List<Body> bodies = new();
            foreach (Entity e in world.GetEntitiesWith(typeof(ColliderComponent), typeof(PositionComponent)))
            {
                ColliderComponent collider = e.GetCollider();
                if (collider.Layer == 0 || collider.Shapes.IsDefaultOrEmpty)
                {
                    continue;
                }

                Vector2 position = e.GetGlobalPosition();
                bodies.Add(new Body(e, AreasAt(collider, position), PhysicsServices.GetBoundingBox(collider, position, Vector2.One), collider.Layer,
                    (collider.Layer & CollisionLayersBase.SOLID) != 0, RootId(e)));
            }

            return bodies;
        }

        internal static ImmutableArray<Area> AreasAt(ColliderComponent collider, Vector2 position) =>
            [.. collider.Shapes.Select(shape => shape switch
            {
                CircleShape circle => new Area(Box(shape, position), position + circle.Offset.ToVector2(), circle.Radius),
                LazyShape lazy => new Area(Box(shape, position), position + lazy.Offset.ToVector2(), lazy.Radius),
                _ => new Area(Box(shape, position), Vector2.Zero, 0),
            })];

        private static Rectangle Box(IShape shape, Vector2 position) => ((Rectangle)shape.GetBoundingBox()).AddPosition(position);

        internal static bool Overlap(ImmutableArray<Area> a, ImmutableArray<Area> b)
        {
            foreach (Area x in a)
                foreach (Area y in b)
                    if (Overlap(x, y)) return true;

            return false;
        }

        private static bool Overlap(Area a, Area b)
        {
            if (!a.Box.Touches(b.Box)) return false;
            if (a.Radius > 0 && b.Radius > 0) return Vector2.DistanceSquared(a.Center, b.Center) < (a.Radius + b.Radius) * (a.Radius + b.Radius);
            if (a.Radius > 0) return CircleTouchesBox(a, b.Box);
            if (b.Radius > 0) return CircleTouchesBox(b, a.Box);
            return true;
        }

        private static bool CircleTouchesBox(Area circle, Rectangle box)
        {
            Vector2 closest = new(Math.Clamp(circle.Center.X, box.Left, box.Right), Math.Clamp(circle.Center.Y, box.Top, box.Bottom));
            return Vector2.DistanceSquared(closest, circle.Center) < circle.Radius * circle.Radius;
        }

        /// <summary>The id of the topmost parent of <paramref name="e"/> (its own when it has none).</summary>
        internal static int RootId(Entity e)
        {
            Entity root = e;
            while (root.TryFetchParent() is Entity parent) root = parent;
            return root.EntityId;
        }

        /// <summary>Whether moving <paramref name="e"/>'s collider from <paramref name="from"/> to <paramref name="to"/> runs into an obstacle or tile of <paramref name="mask"/> it did not touch at <paramref name="from"/>.</summary>
        internal static bool Blocked(Entity e, int root, int mask, List<Body> obstacles, Map? map, Vector2 from, Vector2 to)
        {
            ColliderComponent collider = e.GetCollider();
            ImmutableArray<Area> before = AreasAt(collider, from), after = AreasAt(collider, to);
            Rectangle bounds = PhysicsServices.GetBoundingBox(collider, to, Vector2.One);
            foreach (Body other in obstacles)
            {
                if ((other.Layer & mask) == 0 || other.Root == root || !other.Bounds.Touches(bounds)) continue;
                if (Overlap(after, other.Areas) && !Overlap(before, other.Areas)) return true;
            }

            if (map is null) return false;

            foreach (Area area in after)
            {
                int left = (int)MathF.Floor(area.Box.Left / Grid.CellSize), right = (int)MathF.Floor((area.Box.Right - 0.001f) / Grid.CellSize);
                int top = (int)MathF.Floor(area.Box.Top / Grid.CellSize), bottom = (int)MathF.Floor((area.Box.Bottom - 0.001f) / Grid.CellSize);
                for (int x = left; x <= right; x++)
                    for (int y = top; y <= bottom; y++)
                        if (map.HasCollision(x, y, mask) && !before.Any(b => CellTouches(b.Box, x, y))) return true;
            }

            return false;
        }

        private static bool CellTouches(Rectangle box, int x, int y) =>
            box.Touches(new Rectangle(x * Grid.CellSize, y * Grid.CellSize, Grid.CellSize, Grid.CellSize));

        /// <summary>Takes <paramref name="friction"/> (0 to 1) of the velocity away per 1/60 s; removes it once all but stopped. Returns what is left.</summary>
        internal static Vector2 SlowDown(Entity e, Vector2 velocity, float friction, float dt)
        {
            velocity *= MathF.Pow(1 - Math.Clamp(friction, 0, 1), dt * Game.FixedFramesPerSecond);
            if (velocity.LengthSquared() < 0.01f)
            {
                e.RemoveVelocity();
                return Vector2.Zero;
            }

            e.SetVelocity(velocity);
            return velocity;
        }
    }
}
