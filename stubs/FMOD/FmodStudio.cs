// Stand-in for FMOD Studio's C# API (namespace FMOD.Studio), written from this game's calls.
// There is no sound device and no bank is loaded: every call on a valid handle reports OK and plays nothing,
// and what is set is what is read (volumes, mute, pause, parameters). Events started and stopped, and
// volumes set, are logged.
using FMOD;
using Murder.Diagnostics;

namespace FMOD.Studio
{
    public enum STOP_MODE
    {
        ALLOWFADEOUT,
        IMMEDIATE
    }

    public enum PLAYBACK_STATE
    {
        PLAYING,
        SUSTAINING,
        STOPPED,
        STARTING,
        STOPPING
    }

    public struct PARAMETER_ID : IEquatable<PARAMETER_ID>
    {
        public uint data1;
        public uint data2;

        public bool Equals(PARAMETER_ID other) => data1 == other.data1 && data2 == other.data2;
        public override bool Equals(object? obj) => obj is PARAMETER_ID other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(data1, data2);
    }

    internal sealed class HandleState
    {
        public string Path = string.Empty;
        public GUID Id;
        public float Volume = 1;
        public bool Muted;
        public bool Paused;
        public PLAYBACK_STATE State = PLAYBACK_STATE.STOPPED;
        public ATTRIBUTES_3D Attributes;
        public readonly Dictionary<string, float> ByName = new();
        public readonly Dictionary<PARAMETER_ID, float> ById = new();

        /// <summary>The path, or the id when the handle was looked up by id.</summary>
        public string Name => Path.Length > 0 ? Path : $"{{{Id.Data1:x8}-{Id.Data2:x8}-{Id.Data3:x8}-{Id.Data4:x8}}}";
    }

    public struct Bus
    {
        internal HandleState? State;

        public bool IsValid() => State is not null;
        public RESULT GetVolume(out float volume) => GetVolume(out volume, out _);
        /// <summary>
        /// finalVolume here is only this bus's own volume, or 0 when muted; in FMOD the final
        /// volume also takes in VCAs, parent buses and snapshots.
        /// </summary>
        public RESULT GetVolume(out float volume, out float finalVolume)
        {
            volume = State?.Volume ?? 0;
            finalVolume = State is null || State.Muted ? 0 : State.Volume;
            return State is null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }
        public RESULT SetVolume(float volume) => Handles.Set(State, s => Handles.Log(s.Volume = volume, "bus", s));
        public RESULT GetMute(out bool mute)
        {
            mute = State?.Muted ?? false;
            return State is null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }
        public RESULT SetMute(bool mute) => Handles.Set(State, s => s.Muted = mute);
        public RESULT GetPath(out string path) => Handles.GetPath(State, out path);
        public RESULT GetID(out GUID id) => Handles.GetId(State, out id);
        /// <summary>
        /// In this stub this stops nothing and changes no event instance's state; FMOD stops every
        /// event routed into the bus.
        /// </summary>
        public RESULT StopAllEvents(STOP_MODE mode) => Handles.Set(State, _ => { });
    }

    public struct VCA
    {
        internal HandleState? State;

        public bool IsValid() => State is not null;
        public RESULT GetVolume(out float volume)
        {
            volume = State?.Volume ?? 0;
            return State is null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }
        public RESULT SetVolume(float volume) => Handles.Set(State, s => Handles.Log(s.Volume = volume, "vca", s));
        public RESULT GetPath(out string path) => Handles.GetPath(State, out path);
        public RESULT GetID(out GUID id) => Handles.GetId(State, out id);
    }

    public struct EventDescription
    {
        internal HandleState? State;

        public bool IsValid() => State is not null;
        public RESULT GetPath(out string path) => Handles.GetPath(State, out path);
        public RESULT GetID(out GUID id) => Handles.GetId(State, out id);

        public RESULT CreateInstance(out EventInstance instance)
        {
            instance = State is null ? default : new EventInstance { State = new HandleState { Path = State.Path, Id = State.Id } };
            return State is null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }
    }

    public struct EventInstance
    {
        internal HandleState? State;

        public bool IsValid() => State is not null;
        /// <summary>
        /// The state goes straight to PLAYING; in FMOD a started instance reports STARTING until a
        /// later Update processes the start.
        /// </summary>
        public RESULT Start() => Handles.Set(State, s =>
        {
            s.State = PLAYBACK_STATE.PLAYING;
            GameLogger.Log($"FMOD: event started {s.Name}");
        });
        /// <summary>
        /// The instance stops at once for either mode; in FMOD, ALLOWFADEOUT leaves an instance
        /// STOPPING while its fade-out plays.
        /// </summary>
        public RESULT Stop(STOP_MODE mode) => Handles.Set(State, s =>
        {
            if (s.State != PLAYBACK_STATE.STOPPED) GameLogger.Log($"FMOD: event stopped {s.Name} ({mode})");
            s.State = PLAYBACK_STATE.STOPPED;
        });
        public RESULT GetPlaybackState(out PLAYBACK_STATE state)
        {
            state = State?.State ?? PLAYBACK_STATE.STOPPED;
            return State is null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }
        /// <summary>
        /// Only this copy of the handle is cleared; other copies of the struct keep the shared
        /// state and still report OK. The instance is stopped here at once, whereas FMOD lets a
        /// playing instance run on and destroys it only once it has stopped.
        /// </summary>
        public RESULT Release()
        {
            RESULT result = Handles.Set(State, s => s.State = PLAYBACK_STATE.STOPPED);
            State = null;
            return result;
        }
        public RESULT GetPaused(out bool paused)
        {
            paused = State?.Paused ?? false;
            return State is null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }
        public RESULT SetPaused(bool paused) => Handles.Set(State, s => s.Paused = paused);
        public RESULT GetVolume(out float volume)
        {
            volume = State?.Volume ?? 0;
            return State is null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }
        public RESULT SetVolume(float volume) => Handles.Set(State, s => Handles.Log(s.Volume = volume, "event", s));
        public RESULT Set3DAttributes(ATTRIBUTES_3D attributes) => Handles.Set(State, s => s.Attributes = attributes);
        public RESULT Get3DAttributes(out ATTRIBUTES_3D attributes)
        {
            attributes = State?.Attributes ?? default;
            return State is null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }
        /// <summary>
        /// Any name is accepted and stored; FMOD knows only the parameters defined on the event and
        /// returns an error for any other name.
        /// </summary>
        public RESULT SetParameterByName(string name, float value, bool ignoreseekspeed = false) =>
            Handles.Set(State, s => s.ByName[name] = value);
        /// <summary>
        /// A name never set through this stub gives ERR_INVALID_PARAM, where FMOD gives a defined
        /// parameter's default value.
        /// </summary>
        public RESULT GetParameterByName(string name, out float value)
        {
            value = 0;
            return State is null ? RESULT.ERR_INVALID_HANDLE : State.ByName.TryGetValue(name, out value) ? RESULT.OK : RESULT.ERR_INVALID_PARAM;
        }
        public RESULT SetParameterByID(PARAMETER_ID id, float value, bool ignoreseekspeed = false) =>
            Handles.Set(State, s => s.ById[id] = value);
        public RESULT GetParameterByID(PARAMETER_ID id, out float value)
        {
            value = 0;
            return State is null ? RESULT.ERR_INVALID_HANDLE : State.ById.TryGetValue(id, out value) ? RESULT.OK : RESULT.ERR_INVALID_PARAM;
        }
        public RESULT SetParametersByIDs(PARAMETER_ID[] ids, float[] values, int count, bool ignoreseekspeed = false)
        {
            if (State is null) return RESULT.ERR_INVALID_HANDLE;
            if (count > ids.Length || count > values.Length) return RESULT.ERR_INVALID_PARAM;
            for (int i = 0; i < count; i++) State.ById[ids[i]] = values[i];
            return RESULT.OK;
        }
    }

    /// <summary>The Studio system. Handles looked up by the same path or id are the same handle.</summary>
    public struct System
    {
        private Registry? _registry;

        public static RESULT Create(out System system)
        {
            system = new System { _registry = new Registry() };
            return RESULT.OK;
        }

        public bool IsValid() => _registry is not null;
        /// <summary>
        /// Update does no work in this stub; in FMOD it is what carries out queued commands such as
        /// starts and stops.
        /// </summary>
        public RESULT Update() => _registry is null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        public RESULT Release()
        {
            RESULT result = Update();
            _registry = null;
            return result;
        }

        /// <summary>
        /// Any non-empty path gives a valid handle, made on first use, and the same holds for the
        /// other path and id lookups below; FMOD returns ERR_EVENT_NOTFOUND for a path or id that
        /// no loaded bank holds.
        /// </summary>
        public RESULT GetBus(string path, out Bus bus)
        {
            bus = new Bus { State = _registry?.ByPath(path) };
            return bus.State is null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }
        public RESULT GetBusByID(GUID id, out Bus bus)
        {
            bus = new Bus { State = _registry?.ById(id) };
            return bus.State is null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }
        public RESULT GetVCA(string path, out VCA vca)
        {
            vca = new VCA { State = _registry?.ByPath(path) };
            return vca.State is null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }
        public RESULT GetVCAByID(GUID id, out VCA vca)
        {
            vca = new VCA { State = _registry?.ById(id) };
            return vca.State is null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }
        public RESULT GetEvent(string path, out EventDescription description)
        {
            description = new EventDescription { State = _registry?.ByPath(path) };
            return description.State is null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }
        public RESULT GetEventByID(GUID id, out EventDescription description)
        {
            description = new EventDescription { State = _registry?.ById(id) };
            return description.State is null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }
        public RESULT SetParameterByID(PARAMETER_ID id, float value, bool ignoreseekspeed = false) =>
            Handles.Set(_registry?.Global, s => s.ById[id] = value);
        public RESULT GetParameterByID(PARAMETER_ID id, out float value)
        {
            value = 0;
            return _registry is null ? RESULT.ERR_INVALID_HANDLE : _registry.Global.ById.TryGetValue(id, out value) ? RESULT.OK : RESULT.ERR_INVALID_PARAM;
        }
        public RESULT SetParameterByName(string name, float value, bool ignoreseekspeed = false) =>
            Handles.Set(_registry?.Global, s => s.ByName[name] = value);
        /// <summary>
        /// The listener index is ignored and one set of attributes is kept in the global state,
        /// where FMOD keeps attributes for each listener.
        /// </summary>
        public RESULT SetListenerAttributes(int listener, ATTRIBUTES_3D attributes) =>
            Handles.Set(_registry?.Global, s => s.Attributes = attributes);

        private sealed class Registry
        {
            public readonly HandleState Global = new();
            private readonly Dictionary<string, HandleState> _byPath = new();
            private readonly Dictionary<GUID, HandleState> _byId = new();

            // An empty path or id names nothing.
            public HandleState? ByPath(string path)
            {
                if (string.IsNullOrEmpty(path)) return null;
                if (!_byPath.TryGetValue(path, out HandleState? state))
                {
                    _byPath[path] = state = new HandleState { Path = path };
                }
                return state;
            }

            public HandleState? ById(GUID id)
            {
                if (id.Equals(default(GUID))) return null;
                if (!_byId.TryGetValue(id, out HandleState? state))
                {
                    _byId[id] = state = new HandleState { Id = id };
                }
                return state;
            }
        }
    }

    internal static class Handles
    {
        public static void Log(float volume, string kind, HandleState state) =>
            GameLogger.Log($"FMOD: {kind} volume set {state.Name} = {volume:0.###}");

        public static RESULT Set(HandleState? state, Action<HandleState> set)
        {
            if (state is null) return RESULT.ERR_INVALID_HANDLE;
            set(state);
            return RESULT.OK;
        }

        public static RESULT GetPath(HandleState? state, out string path)
        {
            path = state?.Path ?? string.Empty;
            return state is null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public static RESULT GetId(HandleState? state, out GUID id)
        {
            id = state?.Id ?? default;
            return state is null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }
    }
}
