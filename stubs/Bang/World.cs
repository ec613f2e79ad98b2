// Stand-in for the ECS's world (Bang.World), written from this game's calls.
using System.Collections.Immutable;
using System.Diagnostics;
using System.Reflection;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.StateMachines;
using Bang.Systems;

namespace Bang
{
    /// <summary>
    /// Holds the entities and runs the systems: startup, update, fixed update, reactive (batched
    /// once per update), messager (at once) and exit. Render systems are kept but never drawn.
    /// State machines of active entities run on each update.
    /// </summary>
    public class World : IDisposable
    {
        internal enum Change { Added, Removed, Modified, Activated, Deactivated }

        private sealed class SystemInfo
        {
            public required ISystem System;
            public required Context Context;
            public bool Active, Started, RunsWhilePaused, FiltersStateMachines;
            public ImmutableHashSet<int> Watching = [];
            public Type[] Messages = [];
            public readonly List<Entity>[] Pending = [new(), new(), new(), new(), new()];
        }

        private readonly SortedDictionary<int, Entity> _entities = new();
        private readonly List<SystemInfo> _systems = new();
        private readonly Dictionary<int, Context> _contexts = new();
        private readonly HashSet<Entity> _withMessages = new();
        private readonly List<Entity> _destroyed = new();
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        private int _nextEntityId = 1;
        private bool _started;

        /// <summary>Bumped on every change that can alter which entities a context holds.</summary>
        internal int Version { get; private set; }

        public ComponentsLookup Lookup { get; }
        public bool IsPaused { get; private set; }

        /// <summary>Seconds that pace the state machines' waits; an engine world supplies its game clock.</summary>
        protected internal virtual float Now => (float)_clock.Elapsed.TotalSeconds;
        protected internal virtual float NowUnscaled => (float)_clock.Elapsed.TotalSeconds;

        /// <summary>Whether an entity's state machine keeps running while the world is paused.</summary>
        protected virtual bool RunsWhilePaused(Entity e) => false;

        public World(IList<(ISystem system, bool isActive)> systems, ComponentsLookup? lookup = null)
        {
            Lookup = lookup ?? ComponentsLookup.FindDefault();
            foreach (var (system, isActive) in systems)
            {
                Type t = system.GetType();
                var info = new SystemInfo
                {
                    System = system,
                    Active = isActive,
                    Context = new Context(this, t.GetCustomAttributes<FilterAttribute>(true)),
                    RunsWhilePaused = t.IsDefined(typeof(DoNotPauseAttribute), true) || t.IsDefined(typeof(IncludeOnPauseAttribute), true),
                    Watching = t.GetCustomAttributes<WatchAttribute>(true).SelectMany(a => a.Types).Select(Lookup.Id).ToImmutableHashSet(),
                    Messages = [.. t.GetCustomAttributes<MessagerAttribute>(true).SelectMany(a => a.Types)],
                    FiltersStateMachines = t.GetCustomAttributes<FilterAttribute>(true).Any(f =>
                        f.Filter is ContextAccessorFilter.AllOf or ContextAccessorFilter.AnyOf && f.Types.Contains(typeof(IStateMachineComponent))),
                };
                _systems.Add(info);
            }
        }

        // ---- entities

        public Entity AddEntity() => AddEntity(Array.Empty<IComponent>());

        public Entity AddEntity(params IComponent[] components)
        {
            var e = new Entity(this, _nextEntityId++, components);
            _entities[e.EntityId] = e;
            Version++;
            foreach (IComponent c in components) OnComponentChanged(e, Lookup.Id(c.GetType()), Change.Added);
            return e;
        }

        internal IEnumerable<Entity> AllEntities => _entities.Values;

        /// <summary>Entities destroyed since the systems were last told of changes: contexts still hold them until then.</summary>
        internal IEnumerable<Entity> PendingDestroyed => _destroyed;
        public int EntityCount => _entities.Count;

        public Entity? TryGetEntity(int id) => _entities.TryGetValue(id, out Entity? e) ? e : null;
        public Entity GetEntity(int id) => _entities[id];

        /// <summary>Active entities that have all the given components.</summary>
        public ImmutableArray<Entity> GetEntitiesWith(params Type[] components) => [.. GetActivatedAndDeactivatedEntitiesWith(components).Where(e => e.IsActive)];
        public ImmutableArray<Entity> GetEntitiesWith<T>() where T : IComponent => GetEntitiesWith(typeof(T));
        public ImmutableArray<Entity> GetEntitiesWith<T1, T2>() where T1 : IComponent where T2 : IComponent => GetEntitiesWith(typeof(T1), typeof(T2));

        /// <summary>Entities, active or not, that have all the given components.</summary>
        public ImmutableArray<Entity> GetActivatedAndDeactivatedEntitiesWith(params Type[] components) =>
            [.. _entities.Values.Where(e => components.All(e.HasComponent))];

        /// <summary>Entities that are deactivated (and not destroyed).</summary>
        public ImmutableArray<Entity> GetAllDeactivatedEntities() => [.. _entities.Values.Where(e => e.IsDeactivated)];

        public int GetOrCreateContextIdFrom(ContextAccessorFilter filter, params Type[] components)
        {
            int id = HashCode.Combine(filter, string.Join(",", components.Select(Lookup.Id).Order()));
            if (!_contexts.ContainsKey(id)) _contexts[id] = new Context(this, [new FilterAttribute(filter, components)]);
            return id;
        }

        public ImmutableArray<Entity> GetEntitiesFrom(int contextId) => _contexts[contextId].Entities;

        /// <summary>The first active entity whose T component meets the condition; throws when there is none.</summary>
        public Entity GetEntityWith<T>(Func<T, bool> condition) where T : IComponent =>
            _entities.Values.First(e => e.IsActive && e.TryGetComponent(out T? c) && condition(c));

        // ---- unique components

        public Entity? TryGetUniqueEntity<T>(int index) where T : IComponent => _entities.Values.FirstOrDefault(e => e.IsActive && e.HasComponent(index));
        public Entity? TryGetUniqueEntity<T>() where T : IComponent => TryGetUniqueEntity<T>(Lookup.Id(typeof(T)));
        public Entity GetUniqueEntity<T>(int index) where T : IComponent =>
            TryGetUniqueEntity<T>(index) ?? throw new InvalidOperationException($"No entity with unique component {typeof(T).Name}.");
        public Entity GetUniqueEntity<T>() where T : IComponent => GetUniqueEntity<T>(Lookup.Id(typeof(T)));

        public T? TryGetUnique<T>(int index) where T : struct, IComponent => TryGetUniqueEntity<T>(index)?.GetComponent<T>(index);
        public T? TryGetUnique<T>() where T : struct, IComponent => TryGetUnique<T>(Lookup.Id(typeof(T)));
        public T GetUnique<T>(int index) where T : IComponent => GetUniqueEntity<T>(index).GetComponent<T>(index);
        public T GetUnique<T>() where T : IComponent => GetUnique<T>(Lookup.Id(typeof(T)));

        // ---- systems

        public bool ActivateSystem<T>() => ActivateSystem(typeof(T));
        /// <remarks>Activation takes effect at once here, so there is never a pending one for the flag to include.</remarks>
        public bool DeactivateSystem<T>(bool includeSystemsThatHaventActivatedThisFrameYet = false) => DeactivateSystem(typeof(T));

        public bool ActivateSystem(Type t)
        {
            SystemInfo? s = Find(t);
            if (s is null || s.Active) return false;
            s.Active = true;
            (s.System as IActivateAndDeactivateListenerSystem)?.OnActivated(s.Context);
            if (_started && !s.Started && s.System is IStartupSystem startup) { s.Started = true; startup.Start(s.Context); }
            return true;
        }

        public bool DeactivateSystem(Type t)
        {
            SystemInfo? s = Find(t);
            if (s is null || !s.Active) return false;
            s.Active = false;
            (s.System as IActivateAndDeactivateListenerSystem)?.OnDeactivated(s.Context);
            return true;
        }

        public bool IsSystemActive(Type t) => Find(t)?.Active ?? false;

        private SystemInfo? Find(Type t) => _systems.FirstOrDefault(s => s.System.GetType() == t) ?? _systems.FirstOrDefault(s => t.IsInstanceOfType(s.System));

        public void Pause() => IsPaused = true;
        public void Resume() => IsPaused = false;

        private IEnumerable<SystemInfo> Running => _systems.Where(s => s.Active && (!IsPaused || s.RunsWhilePaused)).ToArray();

        public virtual void Start()
        {
            _started = true;
            foreach (SystemInfo s in _systems.Where(s => s.Active).ToArray())
            {
                if (s.System is IStartupSystem startup && !s.Started) { s.Started = true; startup.Start(s.Context); }
            }
            Flush();
        }

        public virtual void Update()
        {
            foreach (SystemInfo s in Running)
                if (s.System is IUpdateSystem u) u.Update(s.Context);

            // A running system that ticks state machines (a runner, or one that filters on them) takes the world's place.
            bool runnerRan = Running.Any(s => s.System is IStateMachineRunnerSystem || s.FiltersStateMachines);
            // Bang's own world never ticks state machines and leaves that to the systems that run
            // them. This stub ticks them itself, but only when no such system ran this update.
            foreach (Entity e in runnerRan ? Array.Empty<Entity>() : _entities.Values.ToArray())
            {
                if (!e.IsActive || !e.HasComponent(0) || e.GetComponent<IComponent>(0) is not IStateMachineComponent { Machine: not null } sm) continue;
                if (IsPaused && !RunsWhilePaused(e) && !sm.Machine.GetType().IsDefined(typeof(DoNotPauseAttribute), true)) continue;
                sm.Machine.Tick();
            }

            Flush();
            foreach (Entity e in _withMessages) e.ClearMessages();
            _withMessages.Clear();
        }

        public virtual void FixedUpdate()
        {
            foreach (SystemInfo s in Running)
                if (s.System is IFixedUpdateSystem f) f.FixedUpdate(s.Context);
            Flush();
        }

        /// <summary>Whether the world has begun to exit.</summary>
        public bool IsExiting { get; private set; }

        public virtual void Exit()
        {
            if (IsExiting) return;
            IsExiting = true;
            foreach (SystemInfo s in _systems.Where(s => s.Active).ToArray())
                if (s.System is IExitSystem x) x.Exit(s.Context);
        }

        public virtual void Dispose() => Exit();

        /// <summary>Sends the batched reactive notifications, repeating while handlers cause new ones; then destroyed entities lose their components.</summary>
        private void Flush()
        {
            for (int round = 0; round < 16 && _systems.Any(s => s.Pending.Any(p => p.Count > 0)); round++)
            {
                foreach (SystemInfo s in _systems)
                {
                    for (int k = 0; k < s.Pending.Length; k++)
                    {
                        if (s.Pending[k].Count == 0) continue;
                        // Only removals reach systems for entities destroyed since the change.
                        ImmutableArray<Entity> batch = [.. s.Pending[k].Where(e => k == (int)Change.Removed || !e.IsDestroyed)];
                        s.Pending[k].Clear();
                        if (!s.Active || s.System is not IReactiveSystem r || batch.IsEmpty) continue;
                        switch ((Change)k)
                        {
                            case Change.Added: r.OnAdded(this, batch); break;
                            case Change.Removed: r.OnRemoved(this, batch); break;
                            case Change.Modified: r.OnModified(this, batch); break;
                            case Change.Activated: r.OnActivated(this, batch); break;
                            case Change.Deactivated: r.OnDeactivated(this, batch); break;
                        }
                    }
                }
            }
            if (_destroyed.Count > 0) Version++;
            foreach (Entity e in _destroyed) e.DropComponents();
            _destroyed.Clear();
        }

        // ---- notifications from entities

        private void Queue(SystemInfo s, Change change, Entity e)
        {
            List<Entity> list = s.Pending[(int)change];
            if (!list.Contains(e)) list.Add(e);
        }

        internal void OnComponentChanged(Entity e, int index, Change change)
        {
            if (change != Change.Modified) Version++;
            if (e.IsDeactivated || e.IsDestroyed) return;
            foreach (SystemInfo s in _systems)
            {
                if (s.Active && s.System is IReactiveSystem && s.Watching.Contains(index)
                    && s.Context.Matches(e, change == Change.Removed ? index : null))
                    Queue(s, change, e);
            }
        }

        internal void OnActivationChanged(Entity e, bool active)
        {
            Version++;
            foreach (SystemInfo s in _systems)
            {
                if (s.Active && s.System is IReactiveSystem && s.Watching.Any(e.HasComponent) && s.Context.Matches(e, null))
                    Queue(s, active ? Change.Activated : Change.Deactivated, e);
            }
        }

        internal void OnMessageSent(Entity e, IMessage message)
        {
            _withMessages.Add(e);
            if (!e.IsActive) return;
            foreach (SystemInfo s in _systems.ToArray())
            {
                if (s.Active && s.System is IMessagerSystem m && s.Messages.Any(t => t.IsInstanceOfType(message)) && (!s.Context.HasFilters || s.Context.Matches(e, null)))
                    m.OnMessage(this, e, message);
            }
        }

        internal void OnDestroyed(Entity e)
        {
            _entities.Remove(e.EntityId);
            _destroyed.Add(e);
            Version++;
        }
    }
}
