// Stand-in for the engine's coroutine service (Murder.Services.CoroutineServices), written from this game's calls.
// A coroutine is a state machine that runs the routine on an entity.
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Components;

namespace Murder.Services
{
    /// <summary>Handle of a running coroutine: the entity that runs it.</summary>
    public readonly struct Coroutine
    {
        public readonly int EntityId = -1;

        public Coroutine() { }
        public Coroutine(int entityId) => EntityId = entityId;

        /// <summary>Waits until the coroutine is over: its entity is gone from the running world.</summary>
        public static implicit operator Wait(Coroutine c) => Wait.ForRoutine(c.UntilOver());

        private IEnumerator<Wait> UntilOver()
        {
            while (Game.Instance?.ActiveScene?.World?.TryGetEntity(EntityId) is Entity e && !e.IsDestroyed)
            {
                yield return Wait.NextFrame;
            }
        }

        /// <summary>Stops the coroutine by destroying the entity that runs it.</summary>
        public void Stop(World world)
        {
            if (EntityId != -1 && world.TryGetEntity(EntityId) is Entity e && !e.IsDestroyed)
            {
                e.Destroy();
            }
        }
    }

    [Flags]
    public enum CoroutineFlags
    {
        None = 0,

        /// <summary>Keeps running while the world is paused.</summary>
        DoNotPause = 1,

        /// <summary>Stops when the editor stops the game; there is no editor here.</summary>
        StopAfterEditor = 1 << 1
    }

    public static class CoroutineServices
    {
        /// <summary>Runs <paramref name="routine"/> on a new entity, destroyed once the routine is over.</summary>
        public static Coroutine RunCoroutine(this World world, IEnumerator<Wait> routine, CoroutineFlags flags = CoroutineFlags.None)
        {
            Entity e = world.AddEntity(new StateMachineComponent<CoroutineStateMachine>(new CoroutineStateMachine(routine, destroyWhenDone: true)));
            if (flags.HasFlag(CoroutineFlags.DoNotPause))
            {
                e.AddOrReplaceComponent(new DoNotPauseComponent());
            }

            return new Coroutine(e.EntityId);
        }

        /// <summary>
        /// Runs <paramref name="routine"/> for <paramref name="e"/> on an entity of its own, as <see cref="RunCoroutine(World, IEnumerator{Wait}, CoroutineFlags)"/>
        /// does: the entity's own state machine stays as it is.
        /// </summary>
        public static Coroutine RunCoroutine(this Entity e, IEnumerator<Wait> routine) => e.OwnerWorld.RunCoroutine(routine);

        /// <summary>Calls <paramref name="action"/> once <paramref name="seconds"/> have passed.</summary>
        public static Coroutine FireAfter(this World world, float seconds, Action action, CoroutineFlags flags = CoroutineFlags.None) =>
            world.RunCoroutine(WaitAndFire(seconds, action), flags);

        private static IEnumerator<Wait> WaitAndFire(float seconds, Action action)
        {
            yield return Wait.ForSeconds(seconds);
            action();
        }
    }

    /// <summary>State machine with a single state: the routine it was given. Code is never saved, so neither is its entity.</summary>
    [Murder.Attributes.DoNotPersistEntityOnSave]
    public class CoroutineStateMachine : StateMachine
    {
        private readonly IEnumerator<Wait> _routine;
        private readonly bool _destroyWhenDone;

        public CoroutineStateMachine() : this(Enumerable.Empty<Wait>().GetEnumerator(), true) { }

        public CoroutineStateMachine(IEnumerator<Wait> routine, bool destroyWhenDone)
        {
            _routine = routine;
            _destroyWhenDone = destroyWhenDone;
            State(Run);
        }

        private IEnumerator<Wait> Run()
        {
            yield return Wait.ForRoutine(_routine);

            if (_destroyWhenDone)
            {
                Entity.Destroy();
            }
        }
    }
}
