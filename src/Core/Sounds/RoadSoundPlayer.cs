using Murder.Core.Sounds;

namespace Road.Core.Sounds;

/// <summary>
/// The game's sound player. There is no sound device here: it keeps what is playing (events played
/// with Persist, until stopped), the paused layers, the global parameters and the volumes, so what
/// is set is what is read back.
/// </summary>
public class RoadSoundPlayer : ISoundPlayer
{
    private readonly Dictionary<(SoundEventId Id, int EntityId), SoundLayer> _playing = new();
    private readonly HashSet<SoundLayer> _pausedLayers = new();
    private readonly Dictionary<ParameterId, float> _globalParameters = new();
    private readonly Dictionary<SoundEventId, float> _volumes = new();

    public string ResourcesPath { get; private set; } = string.Empty;
    public float MasterVolume { get; private set; } = 1f;
    public SoundSpatialAttributes Listener { get; private set; }

    public void Initialize(string resourcesPath) => ResourcesPath = resourcesPath;

    public void Update() { }

    public ValueTask PlayEvent(SoundEventId id, SoundLayer layer, SoundProperties properties, SoundSpatialAttributes? attributes, int entityId, params SoundParameter[] parameters)
    {
        if (properties.HasFlag(SoundProperties.StopOtherSounds))
        {
            Stop(layer, fadeOut: false);
        }

        // Without a device a one-shot ends at once; only persisting events keep playing.
        if (properties.HasFlag(SoundProperties.Persist))
        {
            _playing[(id, entityId)] = layer;
        }

        return ValueTask.CompletedTask;
    }

    public bool Stop(SoundEventId? id, bool fadeOut, int entityId)
    {
        if (id is null)
        {
            return RemoveWhere(key => key.EntityId == entityId || entityId == -1);
        }

        return _playing.Remove((id.Value, entityId)) || (entityId == -1 && RemoveWhere(key => key.Id.Equals(id.Value)));
    }

    public bool Stop(SoundLayer layer, bool fadeOut) =>
        RemoveWhere(key => layer == SoundLayer.Any || _playing[key] == layer);

    public void Pause(SoundLayer layer) => _pausedLayers.Add(layer);

    public void Resume(SoundLayer layer) => _pausedLayers.Remove(layer);

    public bool IsPaused(SoundLayer layer) => _pausedLayers.Contains(layer);

    public bool IsPlaying(SoundEventId id, int entityId) =>
        _playing.ContainsKey((id, entityId)) || (entityId == -1 && _playing.Keys.Any(key => key.Id.Equals(id)));

    public void SetGlobalParameter(ParameterId parameter, float value) => _globalParameters[parameter] = value;

    public float GetGlobalParameter(ParameterId parameter) => _globalParameters.GetValueOrDefault(parameter);

    public void SetVolume(SoundEventId? id, float volume)
    {
        if (id is null)
        {
            MasterVolume = volume;
            return;
        }

        _volumes[id.Value] = volume;
    }

    public float GetVolume(SoundEventId id) => _volumes.GetValueOrDefault(id, 1f);

    public void UpdateListener(SoundSpatialAttributes attributes) => Listener = attributes;

    private bool RemoveWhere(Func<(SoundEventId Id, int EntityId), bool> match)
    {
        List<(SoundEventId, int)> keys = _playing.Keys.Where(match).ToList();
        foreach (var key in keys)
        {
            _playing.Remove(key);
        }

        return keys.Count > 0;
    }
}
