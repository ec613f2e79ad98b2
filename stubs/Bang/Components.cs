// Stand-in for the ECS's component and message types (Bang.Components), written from this game's calls.
using System.Numerics;
using Murder.Core.Geometry;
using Murder.Utilities;

namespace Bang.Components
{
    /// <summary>Data held by an entity under the id that the lookup gives its type.</summary>
    public interface IComponent { }

    /// <summary>A component whose value changes outside the entity; the entity reports each change as a modification.</summary>
    public interface IModifiableComponent : IComponent
    {
        void Subscribe(Action notification);
        void Unsubscribe(Action notification);
    }

    /// <summary>A notice sent to an entity; it lasts until the end of the frame.</summary>
    public interface IMessage { }

    /// <summary>A component that at most one entity of a world holds.</summary>
    [AttributeUsage(AttributeTargets.Struct | AttributeTargets.Class)]
    public sealed class UniqueAttribute : Attribute { }

    /// <summary>Other components that a component or state machine needs on its entity.</summary>
    [AttributeUsage(AttributeTargets.Struct | AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequiresAttribute : Attribute
    {
        public readonly Type[] Types;
        public RequiresAttribute(params Type[] types) => Types = types;
    }

    /// <summary>Position of an entity, relative to its parent when it has one.</summary>
    public readonly struct PositionComponent : IComponent
    {
        public readonly float X;
        public readonly float Y;

        public PositionComponent(float x, float y) { X = x; Y = y; }
        public PositionComponent(Vector2 v) : this(v.X, v.Y) { }

        public Vector2 ToVector2() => new(X, Y);
        public Point ToPoint() => ToVector2().ToPoint();

        /// <summary>The position itself: a component alone knows no parent.</summary>
        public Vector2 GetGlobal() => ToVector2();

        /// <summary>A position component at the given local position.</summary>
        public PositionComponent WithLocal(Vector2 local) => new(local);
    }
}
