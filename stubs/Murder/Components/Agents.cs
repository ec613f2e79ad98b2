// Stand-in for the engine's movement, agent and physics components (Murder.Components), written from this game's calls.
using System.Collections.Immutable;
using System.Numerics;
using Bang.Components;
using Murder.Core.Geometry;
using Murder.Helpers;
using Murder.Utilities;

namespace Murder.Components
{
    public readonly struct AgentComponent : IComponent
    {
        public readonly float Speed;
        public readonly float Acceleration;
        public readonly float Friction;

        public AgentComponent(float speed, float acceleration, float friction = 0.1f)
        {
            Speed = speed; Acceleration = acceleration; Friction = friction;
        }
    }

    public readonly struct AgentImpulseComponent : IComponent
    {
        public readonly Vector2 Impulse;
        public readonly Direction? Direction;
        public readonly AgentImpulseFlags Flags;

        public AgentImpulseComponent(Vector2 impulse) : this(impulse, null) { }

        public AgentImpulseComponent(Vector2 impulse, Direction? direction, AgentImpulseFlags flags = AgentImpulseFlags.None)
        {
            Impulse = impulse; Direction = direction; Flags = flags;
        }

        public AgentImpulseComponent(Direction direction, AgentImpulseFlags flags = AgentImpulseFlags.None)
            : this(direction.ToVector(), direction, flags) { }
    }

    public readonly struct AgentPauseComponent : IComponent { }

    public readonly struct AgentPauseRuntimeComponent : IComponent { }

    public readonly struct AgentSpeedMultiplierComponent : IComponent
    {
        public readonly ImmutableDictionary<int, float> SpeedMultipliers;

        public AgentSpeedMultiplierComponent(ImmutableDictionary<int, float> speedMultipliers) => SpeedMultipliers = speedMultipliers;
    }

    public readonly struct OverrideAgentSpeedComponent : IComponent
    {
        public readonly float MaxSpeed;
        public readonly float Acceleration;

        public OverrideAgentSpeedComponent(float maxSpeed) : this(maxSpeed, -1) { }
        public OverrideAgentSpeedComponent(float maxSpeed, float acceleration) { MaxSpeed = maxSpeed; Acceleration = acceleration; }
    }

    public readonly struct DisableAgentComponent : IComponent { }

    public readonly struct StrafingComponent : IComponent { }

    public readonly struct FacingComponent : IComponent
    {
        public readonly Direction Direction;
        public readonly float Angle;

        public FacingComponent(Direction direction) { Direction = direction; Angle = direction.ToAngle(); }
        public FacingComponent(float angle) { Angle = angle; Direction = DirectionHelper.FromAngle(angle); }
    }

    public readonly struct FacingTurnComponent : IComponent
    {
        public readonly Direction From;
        public readonly Direction To;
        public readonly float Duration;

        public FacingTurnComponent(Direction from, Direction to, float duration) { From = from; To = to; Duration = duration; }
    }


    public readonly struct FreeMovementComponent : IComponent
    {
        public readonly FreeMovementFlags Flags;

        public FreeMovementComponent() { }
        public FreeMovementComponent(FreeMovementFlags flags) => Flags = flags;
    }

    public readonly struct VelocityComponent : IComponent
    {
        public readonly Vector2 Velocity;

        public VelocityComponent() { }
        public VelocityComponent(Vector2 velocity) => Velocity = velocity;
        public VelocityComponent(float x, float y) : this(new Vector2(x, y)) { }

        public static Vector2 operator *(VelocityComponent v, float f) => v.Velocity * f;
    }

    public readonly struct FrictionComponent : IComponent
    {
        public readonly float Amount;

        public FrictionComponent(float amount) => Amount = amount;
    }

    public readonly struct GravityMultiplierComponent : IComponent
    {
        public readonly float Multiply;

        public GravityMultiplierComponent(float multiply) => Multiply = multiply;
    }

    public readonly struct BounceAmountComponent : IComponent
    {
        public readonly float Bounciness;
        public readonly float GravityMod;

        public BounceAmountComponent(float bounciness, float gravityMod) { Bounciness = bounciness; GravityMod = gravityMod; }
    }

    /// <summary>Height of an entity above the ground and its speed along that axis.</summary>
    public readonly struct VerticalPositionComponent : IComponent
    {
        public readonly float Z;
        public readonly float ZVelocity;
        public readonly bool HasGravity;

        public VerticalPositionComponent(float z, float zVelocity = 0, bool hasGravity = true) { Z = z; ZVelocity = zVelocity; HasGravity = hasGravity; }
    }

    public readonly struct MoveToComponent : IComponent
    {
        public readonly Vector2 Target;
        public readonly float MinDistance;
        public readonly float SlowDownDistance;

        public MoveToComponent(Vector2 target, float minDistance = 4, float slowDownDistance = 12)
        {
            Target = target; MinDistance = minDistance; SlowDownDistance = slowDownDistance;
        }
    }

    [Flags] public enum MoveToPerfectSettings { None = 0, Constant = 1, JustFast = 2, JustInstant = 4 }

    /// <summary>Moves an entity to a point in a fixed time, along an ease.</summary>
    public readonly struct MoveToPerfectComponent : IComponent
    {
        public readonly Vector2 Target;
        public readonly Vector2? StartPosition;
        public readonly float StartTime;
        public readonly float Duration;
        public readonly EaseKind EaseKind;
        public readonly MoveToPerfectSettings Settings;

        public MoveToPerfectComponent(Vector2 target, float time, EaseKind ease = EaseKind.Linear, MoveToPerfectSettings settings = MoveToPerfectSettings.None)
            : this(target, null, Game.Now, time, ease, settings) { }

        public MoveToPerfectComponent(Vector2 target, Vector2? startPosition, float startTime, float duration, EaseKind ease, MoveToPerfectSettings settings = MoveToPerfectSettings.None)
        {
            Target = target; StartPosition = startPosition; StartTime = startTime; Duration = duration; EaseKind = ease; Settings = settings;
        }
    }

    public readonly struct MoveToTargetComponent : IComponent
    {
        public readonly int Target;
        public readonly float MinDistance;
        public readonly float SlowDownDistance;
        public readonly Vector2 Offset;

        public MoveToTargetComponent(int target, float minDistance, float slowDownDistance) : this(target, minDistance, slowDownDistance, Vector2.Zero) { }

        public MoveToTargetComponent(int target, float minDistance, float slowDownDistance, Vector2 offset)
        {
            Target = target; MinDistance = minDistance; SlowDownDistance = slowDownDistance; Offset = offset;
        }
    }

    public readonly struct MoveToMaxTimeComponent : IComponent
    {
        public readonly float RemoveAt;

        public MoveToMaxTimeComponent(float removeAt) => RemoveAt = removeAt;
    }

    public readonly struct RouteComponent : IComponent
    {
        public readonly ImmutableDictionary<Point, Point> Nodes;
        public readonly Point Initial;
        public readonly Point Target;

        public RouteComponent(ImmutableDictionary<Point, Point> nodes, Point initial, Point target) { Nodes = nodes; Initial = initial; Target = target; }
    }

    public readonly struct PathfindStatusComponent : IComponent { }

    public enum FollowPositionFacingProperties { None, Follow, InitialDifference }

    public readonly struct FollowPositionComponent : IComponent
    {
        public readonly int EntityId;
        public readonly Vector2 InitialPosition;
        public readonly FollowPositionFacingProperties Facing;

        public FollowPositionComponent(int entityId, Vector2 initialPosition, FollowPositionFacingProperties facing = FollowPositionFacingProperties.None)
        {
            EntityId = entityId; InitialPosition = initialPosition; Facing = facing;
        }
    }

    public readonly struct PushAwayComponent : IComponent
    {
        public readonly int Size;
        public readonly int Strength;

        public PushAwayComponent(int size, int strength) { Size = size; Strength = strength; }

        /// <summary>The square of side <see cref="Size"/> centred on <paramref name="position"/>.</summary>
        public Rectangle GetBoundingBox(Vector2 position) => new(position.X - Size / 2f, position.Y - Size / 2f, Size, Size);
    }

    public readonly struct AreaInfo
    {
        public readonly float SpeedMultiplier;

        public AreaInfo(float speedMultiplier) => SpeedMultiplier = speedMultiplier;
    }

    /// <summary>The movement modifier areas that an entity stands in, as a stack.</summary>
    public readonly struct InsideMovementModAreaComponent : IComponent
    {
        public readonly ImmutableArray<AreaInfo> Areas;

        public InsideMovementModAreaComponent(AreaInfo area) => Areas = [area];
        public InsideMovementModAreaComponent(ImmutableArray<AreaInfo> areas) => Areas = areas;

        public InsideMovementModAreaComponent AddArea(AreaInfo area) => new(Areas.IsDefault ? [area] : Areas.Add(area));

        public InsideMovementModAreaComponent? RemoveArea(AreaInfo area)
        {
            if (Areas.IsDefaultOrEmpty) return null;
            var left = Areas.Remove(area);
            return left.IsEmpty ? null : new InsideMovementModAreaComponent(left);
        }
    }
}
