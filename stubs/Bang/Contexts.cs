// Stand-in for the ECS's contexts (Bang.Contexts), written from this game's calls.
using System.Collections.Immutable;
using Bang.Entities;
using Bang.Systems;

namespace Bang.Contexts
{
    /// <summary>How a filter's component types must appear on an entity; None asks for no entities.</summary>
    public enum ContextAccessorFilter { None, AllOf, AnyOf, NoneOf }

    /// <summary>Whether a system reads or writes the components it filters.</summary>
    public enum ContextAccessorKind { Read, Write }

    /// <summary>A system marked so keeps running while its world is paused.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DoNotPauseAttribute : Attribute { }

    /// <summary>A system marked so also runs while its world is paused.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class IncludeOnPauseAttribute : Attribute { }

    /// <summary>The active entities of a world that match a system's filters.</summary>
    public class Context
    {
        private readonly ImmutableArray<int> _allOf, _anyOf, _noneOf;
        private readonly bool _none;
        private ImmutableArray<Entity> _cache = [];
        private int _version = -1;

        public World World { get; }

        internal Context(World world, IEnumerable<FilterAttribute> filters)
        {
            World = world;
            List<int> all = new(), any = new(), none = new();
            foreach (FilterAttribute f in filters)
            {
                IEnumerable<int> ids = f.Types.Select(world.Lookup.Id);
                switch (f.Filter)
                {
                    case ContextAccessorFilter.None: _none = true; break;
                    case ContextAccessorFilter.AllOf: all.AddRange(ids); break;
                    case ContextAccessorFilter.AnyOf: any.AddRange(ids); break;
                    case ContextAccessorFilter.NoneOf: none.AddRange(ids); break;
                }
            }
            (_allOf, _anyOf, _noneOf) = ([.. all], [.. any], [.. none]);
        }

        internal bool HasFilters => _allOf.Length + _anyOf.Length + _noneOf.Length > 0;

        /// <summary>Whether an entity meets the filters; a component just removed counts as present.</summary>
        internal bool Matches(Entity e, int? removed) =>
            _allOf.All(i => i == removed || e.HasComponent(i))
            && (_anyOf.IsEmpty || _anyOf.Any(i => i == removed || e.HasComponent(i)))
            && !_noneOf.Any(i => i == removed || e.HasComponent(i));

        /// <summary>The matching active entities (and those destroyed since the systems were last told), in the order they were created.</summary>
        public ImmutableArray<Entity> Entities
        {
            get
            {
                if (_version != World.Version)
                {
                    _version = World.Version;
                    // An entity destroyed this frame stays in the context until the systems are told of its removal.
                    _cache = _none || !HasFilters ? [] : [.. World.AllEntities.Where(e => e.IsActive && Matches(e, null))
                        .Concat(World.PendingDestroyed.Where(e => !e.IsDeactivated && Matches(e, null))).OrderBy(e => e.EntityId)];
                }
                return _cache;
            }
        }

        public bool HasAnyEntity => !Entities.IsEmpty;

        /// <summary>The context's single entity; null when it has none.</summary>
        public Entity? TryGetUniqueEntity() => Entities.IsEmpty ? null : Entities[0];

        /// <summary>The first matching entity; there must be one.</summary>
        public Entity Entity => Entities.IsEmpty ? throw new InvalidOperationException("The context has no entity.") : Entities[0];
    }
}
