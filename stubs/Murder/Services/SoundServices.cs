// Stand-in for the engine's sound service (Murder.Services.SoundServices), written from this game's calls.
// It plays nothing itself: each call hands over to the game's sound player (Game.Sound).
using System.Numerics;
using System.Collections.Immutable;
using Bang.Entities;
using Murder.Components;
using Murder.Core.Sounds;

namespace Murder.Services;

public static class SoundServices
{
    private static ISoundPlayer? Player => Game.Instance is null ? null : Game.Sound;

    public static ValueTask Play(this SoundEventId id, Entity? target = null, SoundLayer layer = SoundLayer.Any, SoundProperties properties = SoundProperties.None) =>
        PlayEvent(id, target, layer, properties);

    public static ValueTask Play(this SoundEventId id, SoundLayer layer, SoundProperties properties = SoundProperties.None) =>
        PlayEvent(id, null, layer, properties);

    public static ValueTask PlayWithParameter<T>(SoundEventId id, Entity? target, SoundLayer layer, SoundProperties properties, ParameterId parameter, T value) =>
        PlayEvent(id, target, layer, properties, new SoundParameter(parameter, ToFloat(value)));

    /// <summary>Plays an event where the listener is. The duration (seconds) is how long it is kept alive.</summary>
    public static ValueTask PlayFromListenerPosition(SoundEventId id, float duration = 0) =>
        PlayEvent(id, null, SoundLayer.Any, SoundProperties.None);

    public static ValueTask PlayMusic(SoundEventId id) =>
        PlayEvent(id, null, SoundLayer.Music, SoundProperties.Persist | SoundProperties.StopOtherSounds);

    public static ValueTask PlaySnapshot(SoundEventId id) =>
        PlayEvent(id, null, SoundLayer.Snapshot, SoundProperties.Persist);

    /// <summary>Plays <paramref name="id"/> at <paramref name="position"/> in the world.</summary>
    public static ValueTask RequestSound(this Bang.World world, SoundEventId id, Vector2 position) =>
        Player is ISoundPlayer player && !id.IsGuidEmpty
            ? player.PlayEvent(id, SoundLayer.World, SoundProperties.Positional,
                new SoundSpatialAttributes { Position = new Vector3(position, 0), Forward = Vector3.UnitZ, Up = Vector3.UnitY }, -1)
            : default;

    private static ValueTask PlayEvent(SoundEventId id, Entity? target, SoundLayer layer, SoundProperties properties, params SoundParameter[] parameters)
    {
        if (Player is not ISoundPlayer player || (id.IsGuidEmpty && string.IsNullOrEmpty(id.Path)))
        {
            return default;
        }

        SoundSpatialAttributes? attributes = target?.GetGlobalPositionIfValid() is Vector2 position
            ? new SoundSpatialAttributes { Position = new Vector3(position, 0), Forward = Vector3.UnitZ, Up = Vector3.UnitY }
            : null;

        return player.PlayEvent(id, layer, properties, attributes, target?.EntityId ?? -1, parameters);
    }

    public static bool Stop(SoundEventId? id, bool fadeOut = false, int entityId = -1) =>
        id is SoundEventId value && Player?.Stop(value, fadeOut, entityId) == true;

    public static bool Stop(SoundLayer layer, bool fadeOut = false) => Player?.Stop(layer, fadeOut) == true;

    public static void StopAll(bool fadeOut = false) => Player?.Stop(SoundLayer.Any, fadeOut);

    public static void Pause(SoundLayer layer) => Player?.Pause(layer);

    public static void Resume(SoundLayer layer) => Player?.Resume(layer);

    public static bool IsPlaying(SoundEventId id, int entityId = -1) => Player?.IsPlaying(id, entityId) == true;

    public static void SetGlobalParameter<T>(ParameterId parameter, T value) =>
        Player?.SetGlobalParameter(parameter, ToFloat(value));

    public static float GetGlobalParameter(ParameterId parameter) => Player?.GetGlobalParameter(parameter) ?? 0;

    public static void UpdateListenerPosition(Vector2 position) =>
        Player?.UpdateListener(new SoundSpatialAttributes
        {
            Position = new Vector3(position, 0),
            Forward = Vector3.UnitZ,
            Up = Vector3.UnitY
        });

    /// <summary>The sound the entity's event listener plays for event <paramref name="id"/>, if any.</summary>
    public static SoundEventId? TryGetSoundForEvent(this Entity e, string id) =>
        e.TryGetEventListener() is EventListenerComponent listener && listener.Events is not null &&
        listener.Events.TryGetValue(id, out SpriteEventInfo info) ? info.Sound : null;

    /// <summary>The same events, each under the name <paramref name="convert"/> gives for its own.</summary>
    public static ImmutableDictionary<string, SpriteEventInfo> ReplaceIdentifiers(ImmutableDictionary<string, SpriteEventInfo> events, Func<string, string> convert)
    {
        var builder = ImmutableDictionary.CreateBuilder<string, SpriteEventInfo>();
        foreach ((string id, SpriteEventInfo info) in events)
        {
            builder[convert(id)] = info;
        }

        return builder.ToImmutable();
    }

    private static float ToFloat<T>(T value) => value switch
    {
        bool b => b ? 1 : 0,
        null => 0,
        _ => Convert.ToSingle(value)
    };
}
