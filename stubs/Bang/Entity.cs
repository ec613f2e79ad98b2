// Stand-in for the ECS's entity (Bang.Entities.Entity), written from this game's calls.
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using Bang.Components;
using Bang.StateMachines;

namespace Bang.Entities
{
    /// <summary>
    /// An entity of a world: components stored under their lookup ids, messages of the current
    /// frame, a parent and named children.
    /// </summary>
    public class Entity
    {
        private readonly World _world;
        /// <summary>The world the entity lives in.</summary>
        internal World OwnerWorld => _world;
        private readonly Dictionary<int, IComponent> _components = new();
        private readonly Dictionary<int, IMessage> _messages = new();
        private readonly List<int> _children = new();
        private readonly Dictionary<int, string?> _childNames = new();
        private readonly Dictionary<int, Action> _watchers = new();
        private readonly Dictionary<Type, object> _contexts = new();
        private bool _deactivatedByParent;

        /// <summary>Called with (entity, message id, message) for each message this entity receives.</summary>
        internal event Action<Entity, int, IMessage>? MessageReceived;

        public int EntityId { get; }
        public int? Parent { get; private set; }
        public bool IsDestroyed { get; private set; }
        public bool IsDeactivated { get; private set; }
        public bool IsActive => !IsDestroyed && !IsDeactivated;

        public ImmutableArray<int> Children => [.. _children];
        public ImmutableDictionary<int, string?> FetchChildrenWithNames => _childNames.ToImmutableDictionary();
        public ImmutableArray<IComponent> Components => [.. _components.Values];

        internal Entity(World world, int id, IEnumerable<IComponent> components)
        {
            _world = world;
            EntityId = id;
            foreach (IComponent c in components) Set(_world.Lookup.Id(c.GetType()), c, notify: false);
        }

        public bool HasComponent(int index) => _components.ContainsKey(index);
        public bool HasComponent(Type t) => HasComponent(_world.Lookup.Id(t));
        public bool HasComponent<T>() where T : IComponent => HasComponent(typeof(T));

        public T GetComponent<T>(int index) where T : IComponent => (T)_components[index];
        public T GetComponent<T>() where T : IComponent => GetComponent<T>(_world.Lookup.Id(typeof(T)));
        public T Get<T>() where T : IComponent => GetComponent<T>();

        public bool TryGetComponent<T>([NotNullWhen(true)] out T? component) where T : IComponent
        {
            bool found = _components.TryGetValue(_world.Lookup.Id(typeof(T)), out IComponent? c);
            component = found ? (T)c! : default;
            return found;
        }

        public void AddOrReplaceComponent<T>(T component, int index) where T : IComponent => Set(index, component, notify: true);
        public void AddOrReplaceComponent<T>(T component) where T : IComponent => Set(_world.Lookup.Id(component.GetType()), component, notify: true);
        public void AddOrReplaceComponent(IComponent component, Type t) => Set(_world.Lookup.Id(t), component, notify: true);

        /// <summary>Adds a component and returns this entity, so that calls can be chained.</summary>
        public Entity AddComponent<T>(T component) where T : IComponent { AddOrReplaceComponent(component); return this; }

        private void Set(int index, IComponent component, bool notify)
        {
            if (IsDestroyed) return;
            bool existed = _components.TryGetValue(index, out IComponent? old);
            _components[index] = component;
            if (old is IStateMachineComponent { Machine: not null } oldMachine && !ReferenceEquals(oldMachine.Machine, (component as IStateMachineComponent)?.Machine))
                oldMachine.Machine.OnDestroyed();
            if (component is IStateMachineComponent { Machine: not null } machine && !ReferenceEquals((old as IStateMachineComponent)?.Machine, machine.Machine))
                machine.Machine.Initialize(_world, this);
            Unwatch(index, old);
            if (component is IModifiableComponent m)
            {
                Action a = () => _world.OnComponentChanged(this, index, World.Change.Modified);
                _watchers[index] = a;
                m.Subscribe(a);
            }
            if (notify) _world.OnComponentChanged(this, index, existed ? World.Change.Modified : World.Change.Added);
        }

        private void Unwatch(int index, IComponent? old)
        {
            if (old is IModifiableComponent m && _watchers.Remove(index, out Action? a)) m.Unsubscribe(a);
        }

        public bool RemoveComponent(int index)
        {
            if (IsDestroyed || !_components.Remove(index, out IComponent? old)) return false;
            if (old is IStateMachineComponent { Machine: not null } machine) machine.Machine.OnDestroyed();
            Unwatch(index, old);
            _world.OnComponentChanged(this, index, World.Change.Removed);
            return true;
        }

        public bool RemoveComponent(Type t) => RemoveComponent(_world.Lookup.Id(t));
        public bool RemoveComponent<T>() where T : IComponent => RemoveComponent(typeof(T));

        /// <summary>Sends a message: messager systems, the entity's state machine and any routine waiting for it receive it.</summary>
        public void SendMessage<T>(int index, T message) where T : IMessage
        {
            if (IsDestroyed) return;
            IMessage boxed = message; // one object, so a routine can tell a message it already had
            _messages[index] = boxed;
            _world.OnMessageSent(this, boxed);
            if (IsActive && _components.TryGetValue(0, out IComponent? c) && c is IStateMachineComponent { Machine: not null } machine) machine.Machine.ReceiveMessage(boxed);
            MessageReceived?.Invoke(this, index, boxed);
        }

        public void SendMessage<T>(T message) where T : IMessage => SendMessage(_world.Lookup.MessageId(message.GetType()), message);
        public void SendMessage<T>() where T : IMessage, new() => SendMessage(new T());

        public bool HasMessage(int index) => _messages.ContainsKey(index);
        public bool HasMessage<T>() where T : IMessage => HasMessage(_world.Lookup.MessageId(typeof(T)));
        public bool RemoveMessage(int index) => _messages.Remove(index);
        internal void ClearMessages() => _messages.Clear();
        internal void DropComponents() => _components.Clear();
        internal IMessage? TryGetMessage(int index) => _messages.TryGetValue(index, out IMessage? m) ? m : null;

        /// <summary>Keeps <paramref name="context"/> on the entity, one of each type, until it is removed.</summary>
        public void AddContext<T>(T context) where T : class => _contexts[typeof(T)] = context;
        public bool HasContext<T>() where T : class => _contexts.ContainsKey(typeof(T));
        public bool RemoveContext<T>() where T : class => _contexts.Remove(typeof(T));

        public void Activate()
        {
            if (IsDestroyed || !IsDeactivated) return;
            IsDeactivated = false;
            _deactivatedByParent = false;
            _world.OnActivationChanged(this, active: true);
            foreach (int id in _children.ToArray())
                if (_world.TryGetEntity(id) is Entity c && c._deactivatedByParent) c.Activate();
        }

        public void Deactivate()
        {
            if (IsDestroyed || IsDeactivated) return;
            IsDeactivated = true;
            _world.OnActivationChanged(this, active: false);
            foreach (int id in _children.ToArray())
                if (_world.TryGetEntity(id) is Entity c && c.IsActive) { c.Deactivate(); c._deactivatedByParent = true; }
        }

        /// <summary>Destroys this entity and its children. Its components stay readable for the systems told of the removal, then the world drops them.</summary>
        public void Destroy()
        {
            if (IsDestroyed) return;
            foreach (int id in _children.ToArray()) _world.TryGetEntity(id)?.Destroy();
            TryFetchParent()?.RemoveChild(EntityId);
            foreach (int index in _components.Keys.ToArray()) _world.OnComponentChanged(this, index, World.Change.Removed);
            IsDestroyed = true;
            foreach (var (index, c0) in _components) Unwatch(index, c0);
            if (_components.TryGetValue(0, out IComponent? c) && c is IStateMachineComponent { Machine: not null } machine) machine.Machine.OnDestroyed();
            _world.OnDestroyed(this);
        }

        public void AddChild(int id, string? name = null)
        {
            if (!_childNames.ContainsKey(id)) _children.Add(id);
            _childNames[id] = name;
            if (_world.TryGetEntity(id) is Entity child && child.Parent != EntityId)
            {
                child.TryFetchParent()?.RemoveChild(id);
                child.Parent = EntityId;
            }
        }

        public bool RemoveChild(int id)
        {
            if (!_childNames.Remove(id)) return false;
            _children.Remove(id);
            if (_world.TryGetEntity(id) is Entity child && child.Parent == EntityId) child.Parent = null;
            return true;
        }

        public bool RemoveChild(string name) => ChildId(name) is int id && RemoveChild(id);

        /// <summary>Gives the child named <paramref name="name"/> a new name; false when there is no such child.</summary>
        public bool RenameChild(string name, string newName)
        {
            if (ChildId(name) is not int id) return false;
            _childNames[id] = newName;
            return true;
        }

        public bool HasChild(int id) => _childNames.ContainsKey(id);
        public bool HasChild(string name) => ChildId(name) is not null;

        public Entity? TryFetchChild(int id) => HasChild(id) ? _world.TryGetEntity(id) : null;
        public Entity? TryFetchChild(string name) => ChildId(name) is int id ? _world.TryGetEntity(id) : null;

        public Entity? TryFetchChildWithComponent<T>() where T : IComponent
        {
            foreach (int id in _children)
                if (_world.TryGetEntity(id) is Entity c && c.HasComponent<T>()) return c;
            return null;
        }

        public Entity? TryFetchParent() => Parent is int p ? _world.TryGetEntity(p) : null;

        /// <summary>Moves this entity under another parent, keeping the name it had as a child.</summary>
        public void Reparent(Entity? parent)
        {
            Entity? old = TryFetchParent();
            string? name = old is not null && old._childNames.TryGetValue(EntityId, out string? n) ? n : null;
            old?.RemoveChild(EntityId);
            parent?.AddChild(EntityId, name);
        }

        public void Unparent() => Reparent(null);

        private int? ChildId(string name)
        {
            foreach (int id in _children)
                if (_childNames[id] == name) return id;
            return null;
        }
    }
}
