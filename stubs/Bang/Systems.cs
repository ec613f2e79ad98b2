// Stand-in for the ECS's systems and their attributes (Bang.Systems), written from this game's calls.
using System.Collections.Immutable;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;

namespace Bang.Systems
{
    public interface ISystem { }

    public interface IStartupSystem : ISystem { void Start(Context context); }
    public interface IUpdateSystem : ISystem { void Update(Context context); }
    public interface IFixedUpdateSystem : ISystem { void FixedUpdate(Context context); }
    public interface IExitSystem : ISystem { void Exit(Context context); }

    /// <summary>Told when the world activates or deactivates this system.</summary>
    public interface IActivateAndDeactivateListenerSystem : ISystem
    {
        void OnActivated(Context context);
        void OnDeactivated(Context context);
    }

    /// <summary>A system that ticks the state machines itself: while one runs, the world doesn't tick them.</summary>
    public interface IStateMachineRunnerSystem : ISystem { }

    /// <summary>Registered with a world but never drawn: there is no graphics device.</summary>
    public interface IRenderSystem : ISystem { }

    /// <summary>Told of its context's entities whose watched components were added, removed or modified.</summary>
    public interface IReactiveSystem : ISystem
    {
        void OnAdded(World world, ImmutableArray<Entity> entities);
        void OnRemoved(World world, ImmutableArray<Entity> entities);
        void OnModified(World world, ImmutableArray<Entity> entities);
        void OnActivated(World world, ImmutableArray<Entity> entities) { }
        void OnDeactivated(World world, ImmutableArray<Entity> entities) { }
    }

    /// <summary>Receives the messages it lists, sent to entities of its context.</summary>
    public interface IMessagerSystem : ISystem
    {
        void OnMessage(World world, Entity entity, IMessage message);
    }

    /// <summary>The components an entity needs to be in a system's context.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class FilterAttribute : Attribute
    {
        public readonly ContextAccessorFilter Filter = ContextAccessorFilter.AllOf;
        public readonly ContextAccessorKind Kind = ContextAccessorKind.Read;
        public readonly Type[] Types;

        public FilterAttribute(params Type[] types) => Types = types;
        public FilterAttribute(ContextAccessorFilter filter, params Type[] types) : this(types) => Filter = filter;
        public FilterAttribute(ContextAccessorKind kind, params Type[] types) : this(types) => Kind = kind;
        public FilterAttribute(ContextAccessorKind kind, ContextAccessorFilter filter, params Type[] types) : this(filter, types) => Kind = kind;
    }

    public class FilterAttribute<T> : FilterAttribute where T : IComponent { public FilterAttribute() : base(typeof(T)) { } }
    public class FilterAttribute<T1, T2> : FilterAttribute where T1 : IComponent where T2 : IComponent { public FilterAttribute() : base(typeof(T1), typeof(T2)) { } }

    /// <summary>The components whose changes a reactive system is told of.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class WatchAttribute : Attribute
    {
        public readonly Type[] Types;
        public WatchAttribute(params Type[] types) => Types = types;
    }

    public class WatchAttribute<T> : WatchAttribute where T : IComponent { public WatchAttribute() : base(typeof(T)) { } }

    /// <summary>The messages a messager system receives.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class MessagerAttribute : Attribute
    {
        public readonly Type[] Types;
        public MessagerAttribute(params Type[] types) => Types = types;
    }

    public class MessagerAttribute<T> : MessagerAttribute where T : IMessage { public MessagerAttribute() : base(typeof(T)) { } }
}
