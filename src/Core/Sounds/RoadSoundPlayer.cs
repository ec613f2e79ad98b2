/*
 * Wraps an FMOD Studio system that Initialize creates and Update advances. Only events played with
 * Persist are tracked, keyed by event and entity id. An entity id of -1 acts as a wildcard when
 * stopping or querying. Paused layers are remembered, so sounds started later on them begin
 * paused. VCA and bus wrappers are looked up lazily and cached by id.
 */
using Murder.Core.Sounds;
using Road.Core.Sounds.Fmod;

namespace Road.Core.Sounds;

/// <summary>
/// The game's sound player. It plays each event through the game's FMOD layer (<see cref="EventInstance"/>,
/// <see cref="Vca"/>) on the FMOD Studio system: events played with Persist are kept until stopped, one-shots
/// are released as soon as they start. Volumes go to the VCA (or bus) whose id they name.
/// </summary>
public class RoadSoundPlayer : ISoundPlayer
{
    private FMOD.Studio.System _studio;

    /// <summary>
    /// Holds one entry per event and entity pair, with the layer each was played on, so that
    /// layer-wide stop, pause and resume can find it.
    /// </summary>
    private readonly Dictionary<(SoundEventId Id, int EntityId), (EventInstance Instance, SoundLayer Layer)> _playing = new();
    /// <summary>
    /// Only an exact layer match counts. After Pause(Any), a new sound on a specific layer is not
    /// paused.
    /// </summary>
    private readonly HashSet<SoundLayer> _pausedLayers = new();
    /// <summary>
    /// Successful lookups are cached so each VCA or bus is fetched from FMOD once. Failed lookups
    /// are not cached and are retried on the next call.
    /// </summary>
    private readonly Dictionary<SoundEventId, Vca> _vcas = new();
    private readonly Dictionary<SoundEventId, Bus> _buses = new();

    public string ResourcesPath { get; private set; } = string.Empty;
    /// <summary>
    /// Held only here: SetVolume with no id updates this value and makes no FMOD call.
    /// </summary>
    public float MasterVolume { get; private set; } = 1f;
    public SoundSpatialAttributes Listener { get; private set; }

    public void Initialize(string resourcesPath)
    {
        ResourcesPath = resourcesPath;
        // Every later call goes through this system, so Initialize has to run first.
        FMOD.Studio.System.Create(out _studio);
    }

    /// <summary>
    /// FMOD Studio applies queued commands only when it is updated, so this must keep being called.
    /// </summary>
    public void Update() => _studio.Update();

    public ValueTask PlayEvent(SoundEventId id, SoundLayer layer, SoundProperties properties, SoundSpatialAttributes? attributes, int entityId, params SoundParameter[] parameters)
    {
        // The layer is cleared before the event is looked up, so it is cleared even if the new
        // event fails to load. Only persisted sounds are reached, since one-shots are not tracked.
        if (properties.HasFlag(SoundProperties.StopOtherSounds))
        {
            Stop(layer, fadeOut: false);
        }

        // An event that is not found, or that can not be instanced, is skipped silently.
        if (GetEvent(id) is not FMOD.Studio.EventDescription description ||
            description.CreateInstance(out FMOD.Studio.EventInstance handle) != FMOD.RESULT.OK)
        {
            return ValueTask.CompletedTask;
        }

        EventInstance instance = new(handle);
        // Parameters are set before Start, so the event begins with these values.
        instance.SetParameterValues(false, parameters.Select(p => (p.Id.ToFmodId(), p.Value)).ToArray());
        if (attributes is SoundSpatialAttributes spatial)
        {
            instance.Set3DAttributes(spatial);
        }

        instance.Start();
        // The instance is started and then paused, so it waits on its paused layer until Resume.
        if (_pausedLayers.Contains(layer))
        {
            instance.Pause();
        }

        if (properties.HasFlag(SoundProperties.Persist))
        {
            // The same event on the same entity replaces the one playing.
            if (_playing.Remove((id, entityId), out var previous))
            {
                // The previous instance is stopped without a fade, so two copies never overlap.
                previous.Instance.Stop(isFadeOut: false);
                previous.Instance.Dispose();
            }

            // Playing event A for entity 5 twice leaves one entry, (A, 5), holding the newer
            // instance.
            _playing[(id, entityId)] = (instance, layer);
        }
        else
        {
            // A one-shot plays out on its own: the handle is let go at once.
            instance.Dispose();
        }

        return ValueTask.CompletedTask;
    }

    public bool Stop(SoundEventId? id, bool fadeOut, int entityId)
    {
        if (id is null)
        {
            // A null id matches every event, so Stop(null, _, -1) stops all persisted sounds.
            return StopWhere(key => key.EntityId == entityId || entityId == -1, fadeOut);
        }

        return StopWhere(key => key.Id.Equals(id.Value) && (key.EntityId == entityId || entityId == -1), fadeOut);
    }

    /// <summary>
    /// SoundLayer.Any matches every tracked sound. Otherwise the layer recorded at play time is
    /// compared.
    /// </summary>
    public bool Stop(SoundLayer layer, bool fadeOut) =>
        StopWhere(key => layer == SoundLayer.Any || _playing[key].Layer == layer, fadeOut);

    public void Pause(SoundLayer layer)
    {
        _pausedLayers.Add(layer);
        foreach (var (instance, playingLayer) in _playing.Values)
        {
            if (layer == SoundLayer.Any || playingLayer == layer)
            {
                instance.Pause();
            }
        }
    }

    public void Resume(SoundLayer layer)
    {
        // Resume(Any) removes only Any from the set, so layers paused one by one stay marked as
        // paused.
        _pausedLayers.Remove(layer);
        foreach (var (instance, playingLayer) in _playing.Values)
        {
            if (layer == SoundLayer.Any || playingLayer == layer)
            {
                instance.Resume();
            }
        }
    }

    public bool IsPaused(SoundLayer layer) => _pausedLayers.Contains(layer);

    /// <summary>
    /// With -1, the exact (id, -1) key is checked first, then any entity playing this event. A
    /// one-shot still sounding reports false because it is not tracked.
    /// </summary>
    public bool IsPlaying(SoundEventId id, int entityId) =>
        _playing.ContainsKey((id, entityId)) || (entityId == -1 && _playing.Keys.Any(key => key.Id.Equals(id)));

    public void SetGlobalParameter(ParameterId parameter, float value) =>
        _studio.SetParameterByID(parameter.ToFmodId(), value);

    public float GetGlobalParameter(ParameterId parameter)
    {
        _studio.GetParameterByID(parameter.ToFmodId(), out float value);
        return value;
    }

    /// <summary>
    /// Sets the volume of the VCA named by <paramref name="id"/> (the profile's music, sound and voice VCAs),
    /// or of the bus of that id when there is no such VCA; no id sets the master volume, which is kept here.
    /// </summary>
    public void SetVolume(SoundEventId? id, float volume)
    {
        if (id is null)
        {
            MasterVolume = volume;
            return;
        }

        // The VCA is tried first, so an id that resolves to both changes only the VCA. An id
        // matching neither is ignored.
        if (GetVca(id.Value) is Vca vca)
        {
            vca.Volume = volume;
        }
        else if (GetBus(id.Value) is Bus bus)
        {
            bus.Volume = volume;
        }
    }

    /// <summary>
    /// Reads in the same order as SetVolume, VCA then bus, and falls back to 1 when neither exists.
    /// </summary>
    public float GetVolume(SoundEventId id) => GetVca(id)?.Volume ?? GetBus(id)?.Volume ?? 1f;

    public void UpdateListener(SoundSpatialAttributes attributes)
    {
        Listener = attributes;
        // Only listener 0 is set.
        _studio.SetListenerAttributes(0, attributes.ToFmodAttributes());
    }

    private FMOD.Studio.EventDescription? GetEvent(SoundEventId id)
    {
        // An id with a path is looked up by path, otherwise by its GUID fields.
        FMOD.RESULT result = string.IsNullOrEmpty(id.Path) ?
            _studio.GetEventByID(id.ToFmodGuid(), out FMOD.Studio.EventDescription description) :
            _studio.GetEvent(id.Path, out description);

        return result == FMOD.RESULT.OK ? description : null;
    }

    private Vca? GetVca(SoundEventId id)
    {
        if (_vcas.TryGetValue(id, out Vca? vca))
        {
            return vca;
        }

        FMOD.RESULT result = string.IsNullOrEmpty(id.Path) ?
            _studio.GetVCAByID(id.ToFmodGuid(), out FMOD.Studio.VCA handle) :
            _studio.GetVCA(id.Path, out handle);

        // The assignment both caches the new wrapper and returns it.
        return result == FMOD.RESULT.OK ? _vcas[id] = new Vca(handle) : null;
    }

    private Bus? GetBus(SoundEventId id)
    {
        if (_buses.TryGetValue(id, out Bus? bus))
        {
            return bus;
        }

        FMOD.RESULT result = string.IsNullOrEmpty(id.Path) ?
            _studio.GetBusByID(id.ToFmodGuid(), out FMOD.Studio.Bus handle) :
            _studio.GetBus(id.Path, out handle);

        return result == FMOD.RESULT.OK ? _buses[id] = new Bus(handle) : null;
    }

    private bool StopWhere(Func<(SoundEventId Id, int EntityId), bool> match, bool fadeOut)
    {
        // Keys are copied into a list first because entries are removed from the dictionary inside
        // the loop.
        List<(SoundEventId, int)> keys = _playing.Keys.Where(match).ToList();
        foreach (var key in keys)
        {
            _playing.Remove(key, out var playing);
            // Whether or not it fades, the wrapper is disposed straight away and its entry is
            // already gone.
            playing.Instance.Stop(fadeOut);
            playing.Instance.Dispose();
        }

        // True when at least one tracked sound matched.
        return keys.Count > 0;
    }
}
