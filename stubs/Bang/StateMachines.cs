// Stand-in for the ECS's state machines and waits (Bang.StateMachines), written from this game's calls.
using Bang.Components;
using Bang.Entities;

namespace Bang.StateMachines
{
    public enum WaitKind { Stop, Frames, Seconds, RealSeconds, Message, Routine, EndOfFrame }

    /// <summary>What a routine waits for before it goes on.</summary>
    public sealed class Wait
    {
        public readonly WaitKind Kind;
        public readonly float Seconds;
        public readonly int Frames;
        public readonly Type? Message;
        public readonly Entity? Target;
        public readonly IEnumerator<Wait>? Routine;

        private Wait(WaitKind kind, float seconds = 0, int frames = 0, Type? message = null, Entity? target = null, IEnumerator<Wait>? routine = null)
            => (Kind, Seconds, Frames, Message, Target, Routine) = (kind, seconds, frames, message, target, routine);

        /// <summary>Ends the state machine's routines.</summary>
        public static Wait Stop => new(WaitKind.Stop);
        public static Wait NextFrame => ForFrames(1);
        /// <summary>Until the end of this frame: the systems of a headless frame have nothing left to do, so the routine goes on at once.</summary>
        public static Wait ForEndOfFrame => new(WaitKind.EndOfFrame);
        public static Wait ForFrames(int frames) => new(WaitKind.Frames, frames: frames);
        public static Wait ForSeconds(float seconds) => new(WaitKind.Seconds, seconds);
        public static Wait ForMs(int ms) => ForSeconds(ms / 1000f);
        /// <summary>Seconds of the unscaled clock.</summary>
        public static Wait ForSecondsRealtime(float seconds) => new(WaitKind.RealSeconds, seconds);

        /// <summary>Until a message of type T reaches the target (the machine's own entity when null), or the timeout in seconds passes.</summary>
        public static Wait ForMessage<T>(Entity? target = null, float? timeout = null) where T : IMessage =>
            new(WaitKind.Message, timeout ?? -1, message: typeof(T), target: target);
        public static Wait ForMessage<T>(float timeout) where T : IMessage => ForMessage<T>(null, timeout);

        /// <summary>Runs another routine to its end, then goes on.</summary>
        public static Wait ForRoutine(IEnumerator<Wait> routine) => new(WaitKind.Routine, routine: routine);
    }

    /// <summary>
    /// A coroutine attached to an entity: its current state is a routine that yields waits. It runs
    /// once per world update while its entity is active, and receives the entity's messages. When
    /// its routine ends (or yields <see cref="Wait.Stop"/>) its component leaves the entity.
    /// </summary>
    public abstract class StateMachine
    {
        private readonly Stack<IEnumerator<Wait>> _routines = new();
        private Func<IEnumerator<Wait>>? _state, _pending;
        private bool _started, _ticking, _stopped;
        private Wait? _wait;
        private float _until;
        private int _frames;
        private bool _arrived;
        private Entity? _listening;
        private IMessage? _consumed;

        protected World World { get; private set; } = null!;
        protected Entity Entity { get; private set; } = null!;

        /// <summary>Name of the current state.</summary>
        public string Name => _state?.Method.Name ?? string.Empty;

        protected virtual bool PersistStateOnSave => true;

        /// <summary>The message that ended the last <see cref="Wait.ForMessage{T}(Entity?, float?)"/>; null when it timed out.</summary>
        protected IMessage? LastMessage { get; private set; }

        protected virtual void OnStart() { }
        protected virtual void OnMessage(IMessage message) { }

        /// <summary>Called when the machine leaves its entity; its routines end and are disposed.</summary>
        public virtual void OnDestroyed()
        {
            _stopped = true;
            if (!_ticking) Clear();
        }

        /// <summary>Sets the state to run: the first one when called before the machine starts.</summary>
        protected void State(Func<IEnumerator<Wait>> routine)
        {
            if (_started) _pending = routine;
            else _state = routine;
        }

        /// <summary>Goes to a state, restarting it when it is the current one.</summary>
        protected void Transition(Func<IEnumerator<Wait>> routine) => _pending = routine;

        /// <summary>Goes to a state unless it is already the current one.</summary>
        protected void SwitchState(Func<IEnumerator<Wait>> routine)
        {
            if (_pending is null && _routines.Count > 0 && _state!.Method == routine.Method && _state.Target == routine.Target) return;
            _pending = routine;
        }

        /// <summary>Leaves the running routine for another state; yield the result.</summary>
        protected virtual Wait GoTo(Func<IEnumerator<Wait>> routine)
        {
            _pending = routine;
            return Wait.NextFrame;
        }

        internal void Initialize(World world, Entity entity) => (World, Entity) = (world, entity);

        internal void ReceiveMessage(IMessage message) => OnMessage(message);

        internal void Tick()
        {
            if (_stopped) return;
            if (!_started)
            {
                _started = true;
                _pending ??= _state;
                OnStart();
            }

            _ticking = true;
            try { Run(); }
            finally
            {
                _ticking = false;
                if (_stopped) Clear();
            }
        }

        private void Run()
        {
            for (int guard = 0; guard < 10_000 && !_stopped; guard++)
            {
                if (_pending is not null)
                {
                    Clear();
                    _state = _pending;
                    _pending = null;
                    _routines.Push(_state());
                }

                if (_routines.Count == 0) { End(); return; }
                if (_wait is not null && !WaitIsOver()) return;
                if (_wait?.Kind == WaitKind.Message) _consumed = LastMessage;
                _wait = null;
                Listen(null);

                IEnumerator<Wait> top = _routines.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (InvalidStateMachineException) { Clear(); return; }
                // A state the routine went to (GoTo yields the next frame) starts on the next tick.
                if (_pending is not null) { if (moved) return; continue; }
                if (!moved) { _routines.Pop().Dispose(); continue; }

                Wait w = top.Current;
                switch (w.Kind)
                {
                    case WaitKind.Stop: End(); return;
                    case WaitKind.Routine: _routines.Push(w.Routine!); continue;
                    case WaitKind.EndOfFrame: continue;
                }

                Begin(w);
                return;
            }
        }

        /// <summary>The routine has ended: the machine stops and its component leaves the entity.</summary>
        private void End()
        {
            Clear();
            _stopped = true;
            if (Entity.TryGetComponent(out IStateMachineComponent? c) && ReferenceEquals(c.Machine, this)) Entity.RemoveComponent<IStateMachineComponent>();
        }

        /// <summary>Ends the running routines, innermost first, so their using and finally blocks run.</summary>
        private void Clear()
        {
            while (_routines.TryPop(out IEnumerator<Wait>? r)) r.Dispose();
            _wait = null;
            Listen(null);
        }

        private void Begin(Wait w)
        {
            _wait = w;
            _frames = w.Frames;
            _until = (w.Kind == WaitKind.RealSeconds ? World.NowUnscaled : World.Now) + w.Seconds;
            if (w.Kind == WaitKind.Message)
            {
                Entity target = w.Target ?? Entity;
                // A message of this frame counts, unless it is the one that ended the previous wait.
                IMessage? present = target.TryGetMessage(World.Lookup.MessageId(w.Message!));
                _arrived = present is not null && !ReferenceEquals(present, _consumed);
                LastMessage = _arrived ? present : null;
                Listen(target);
            }
        }

        private bool WaitIsOver() => _wait!.Kind switch
        {
            WaitKind.Frames => --_frames <= 0,
            WaitKind.Seconds => World.Now >= _until,
            WaitKind.RealSeconds => World.NowUnscaled >= _until,
            WaitKind.Message => _arrived || (_wait.Seconds >= 0 && World.Now >= _until),
            _ => true
        };

        private void Listen(Entity? target)
        {
            if (_listening is not null) _listening.MessageReceived -= OnTargetMessage;
            _listening = target;
            if (target is not null) target.MessageReceived += OnTargetMessage;
        }

        private void OnTargetMessage(Entity e, int index, IMessage message)
        {
            if (!_arrived && _wait?.Message is Type t && t.IsInstanceOfType(message)) (_arrived, LastMessage) = (true, message);
        }
    }

    /// <summary>Thrown by a routine that can't go on; it stops its state machine.</summary>
    public class InvalidStateMachineException : Exception
    {
        public InvalidStateMachineException(string message) : base(message) { }
    }

    /// <summary>The component that holds a state machine; every such component takes the same id.</summary>
    public interface IStateMachineComponent : IComponent
    {
        StateMachine Machine { get; }
        /// <summary>Name of the machine's current state.</summary>
        string State { get; }
        /// <summary>Runs the machine once now, as a world update would.</summary>
        void Tick(float seconds) => Machine.Tick();
    }

    public readonly struct StateMachineComponent<T> : IStateMachineComponent where T : StateMachine
    {
        public readonly T Routine;

        public StateMachineComponent() => Routine = Activator.CreateInstance<T>();
        public StateMachineComponent(T routine) => Routine = routine;

        public StateMachine Machine => Routine;
        public string State => Routine?.Name ?? string.Empty;
    }
}
