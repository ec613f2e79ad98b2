// Stand-in for the engine's sound types (Murder.Core.Sounds), written from this game's calls.
using System.Numerics;

namespace Murder.Core.Sounds;

/// <summary>Id of a sound event (or bus, VCA, snapshot) in the sound bank.</summary>
public readonly struct SoundEventId : IEquatable<SoundEventId>
{
    public int Data1 { get; init; }
    public int Data2 { get; init; }
    public int Data3 { get; init; }
    public int Data4 { get; init; }
    public string? Path { get; init; }

    public bool IsGuidEmpty => Data1 == 0 && Data2 == 0 && Data3 == 0 && Data4 == 0;

    public SoundEventId WithPath(string? path) => this with { Path = path };

    public bool Equals(SoundEventId other) =>
        Data1 == other.Data1 && Data2 == other.Data2 && Data3 == other.Data3 && Data4 == other.Data4 && (!IsGuidEmpty || Path == other.Path);
    public override bool Equals(object? obj) => obj is SoundEventId other && Equals(other);
    public override int GetHashCode() => IsGuidEmpty ? Path?.GetHashCode() ?? 0 : HashCode.Combine(Data1, Data2, Data3, Data4);
    public static bool operator ==(SoundEventId a, SoundEventId b) => a.Equals(b);
    public static bool operator !=(SoundEventId a, SoundEventId b) => !a.Equals(b);
    public override string ToString() => Path ?? $"{Data1:x8}-{Data2:x8}-{Data3:x8}-{Data4:x8}";
}

/// <summary>Id of a sound parameter.</summary>
public readonly struct ParameterId : IEquatable<ParameterId>
{
    public uint Data1 { get; init; }
    public uint Data2 { get; init; }
    public string? Name { get; init; }
    public bool IsGlobal { get; init; }

    public ParameterId() { }

    public bool Equals(ParameterId other) => Data1 == other.Data1 && Data2 == other.Data2;
    public override bool Equals(object? obj) => obj is ParameterId other && Equals(other);
    public override int GetHashCode() => HashCode.Combine(Data1, Data2);
}

public readonly struct SoundParameter
{
    public readonly ParameterId Id;
    public readonly float Value;

    public SoundParameter(ParameterId id, float value)
    {
        Id = id;
        Value = value;
    }
}

public enum SoundParameterKind
{
    Local,
    Global
}

/// <summary>Marks a field whose values are sound parameters of <see cref="Kind"/>.</summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class SoundParameterAttribute : Attribute
{
    public readonly SoundParameterKind Kind;

    public SoundParameterAttribute(SoundParameterKind kind) => Kind = kind;
}

/// <summary>A fact of a blackboard that feeds a sound parameter.</summary>
public readonly struct SoundFact : IEquatable<SoundFact>
{
    public readonly string Blackboard = string.Empty;
    public readonly string Name = string.Empty;

    public SoundFact() { }

    public SoundFact(string blackboard, string name)
    {
        Blackboard = blackboard;
        Name = name;
    }

    public bool Equals(SoundFact other) => Blackboard == other.Blackboard && Name == other.Name;
    public override bool Equals(object? obj) => obj is SoundFact other && Equals(other);
    public override int GetHashCode() => HashCode.Combine(Blackboard, Name);
}

/// <summary>Position and orientation of a sound in the world.</summary>
public readonly struct SoundSpatialAttributes
{
    public Vector3 Position { get; init; }
    public Vector3 Velocity { get; init; }
    public Vector3 Forward { get; init; }
    public Vector3 Up { get; init; }
}

/// <summary>A sound played on an animation or entity event.</summary>
public readonly struct SpriteEventInfo
{
    public readonly string Id;
    public readonly SoundEventId? Sound;
    public readonly SoundLayer Layer;
    public readonly SoundProperties Properties;

    public SpriteEventInfo(string id, SoundEventId? sound = null, SoundLayer layer = SoundLayer.Any, SoundProperties properties = SoundProperties.None)
    {
        Id = id;
        Sound = sound;
        Layer = layer;
        Properties = properties;
    }
}

public enum SoundLayer
{
    Any,
    Ambience,
    Music,
    Sfx,
    UI,
    World,
    Cutscene,
    Speech,
    Snapshot,
    AmbienceMusic
}

[Flags]
public enum SoundProperties
{
    None = 0,
    Persist = 1,
    StopOtherSounds = 1 << 1,
    StopOnSoundfinish = 1 << 2,
    Positional = 1 << 3
}

public enum ListenerKind
{
    Camera,
    UI,
    Audible,
    Viewer
}

/// <summary>The game's sound backend. The engine's sound calls hand over to it.</summary>
public interface ISoundPlayer
{
    void Initialize(string resourcesPath);
    void Update();
    ValueTask PlayEvent(SoundEventId id, SoundLayer layer, SoundProperties properties, SoundSpatialAttributes? attributes, int entityId, params SoundParameter[] parameters);
    bool Stop(SoundEventId? id, bool fadeOut, int entityId);
    bool Stop(SoundLayer layer, bool fadeOut);
    void Pause(SoundLayer layer);
    void Resume(SoundLayer layer);
    bool IsPlaying(SoundEventId id, int entityId);
    void SetGlobalParameter(ParameterId parameter, float value);
    float GetGlobalParameter(ParameterId parameter);
    void SetVolume(SoundEventId? id, float volume);
    void UpdateListener(SoundSpatialAttributes attributes);
}
