// Stand-in for the ECS's lookup tables and serialization attribute (namespace Bang), written from this game's calls.
using System.Collections.Concurrent;
using System.Collections.Immutable;
using Bang.Interactions;
using Bang.StateMachines;

namespace Bang
{
    /// <summary>Marks a field or property that is saved with its owner.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class SerializeAttribute : Attribute { }

    /// <summary>
    /// Gives each component and message type its id. Every state machine component shares id 0 and
    /// every interactive component id 1; a derived lookup adds its own tables on top.
    /// </summary>
    public class ComponentsLookup
    {
        /// <summary>First id left free for the lookups built on this one.</summary>
        public static int NextLookupId => 2;

        public ImmutableDictionary<Type, int> ComponentsIndex { get; protected set; } = ImmutableDictionary<Type, int>.Empty
            .Add(typeof(IStateMachineComponent), 0).Add(typeof(IInteractiveComponent), 1);

        public ImmutableDictionary<Type, int> MessagesIndex { get; protected set; } = ImmutableDictionary<Type, int>.Empty;

        /// <summary>Ids of components whose value is relative to the parent entity.</summary>
        public ImmutableHashSet<int> RelativeComponents { get; protected set; } = ImmutableHashSet<int>.Empty;

        // Types that the tables don't list get an id past every listed one, the first time they are asked for.
        private readonly ConcurrentDictionary<Type, int> _extra = new();

        /// <summary>Id of a component type.</summary>
        public int Id(Type t)
        {
            if (ComponentsIndex.TryGetValue(t, out int id)) return id;
            if (typeof(IStateMachineComponent).IsAssignableFrom(t)) return 0;
            if (typeof(IInteractiveComponent).IsAssignableFrom(t)) return 1;
            return Extra(t);
        }

        /// <summary>Id of a message type.</summary>
        public int MessageId(Type t) => MessagesIndex.TryGetValue(t, out int id) ? id : Extra(t);

        private int Extra(Type t) => _extra.GetOrAdd(t, _ =>
        {
            lock (_extra)
            {
                int max = 1;
                foreach (int v in ComponentsIndex.Values) max = Math.Max(max, v);
                foreach (int v in MessagesIndex.Values) max = Math.Max(max, v);
                foreach (int v in _extra.Values) max = Math.Max(max, v);
                return max + 1;
            }
        });

        /// <summary>The most derived lookup that the loaded assemblies declare, used when a world is given none.</summary>
        public static ComponentsLookup FindDefault()
        {
            Type best = typeof(ComponentsLookup);
            int Depth(Type t) { int d = 0; for (Type? b = t; b != null; b = b.BaseType) d++; return d; }
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray()!; }
                catch (Exception) { continue; }
                foreach (Type t in types)
                {
                    if (!t.IsAbstract && typeof(ComponentsLookup).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null && Depth(t) > Depth(best)) best = t;
                }
            }
            return (ComponentsLookup)Activator.CreateInstance(best)!;
        }
    }
}
