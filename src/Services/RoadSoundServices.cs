/*
 * Picks the world position that sound is heard from and starts music on the music layer.
 * FetchListenerPosition uses the unique player entity for Audible listeners and the unique
 * camera-follow entity for everything else. Music records act and arrangement as save sound values
 * before optionally playing an event.
 */
using Bang;
using Murder;
using Murder.Components;
using Murder.Core.Sounds;
using Murder.Services;
using Murder.Utilities;
using System.Numerics;

namespace Road.Services;

public static class RoadSoundServices
{
    /// <summary>
    /// Returns null when the entity needed for the chosen kind does not exist, instead of falling
    /// back to the other entity.
    /// </summary>
    public static Vector2? FetchListenerPosition(World world, ListenerKind listenerKind)
    {
        switch (listenerKind)
        {
            case ListenerKind.Audible:
            {
                if (world.TryGetUniqueEntityPlayer() is not Bang.Entities.Entity player)
                {
                    return null;
                }
                return player.GetGlobalPosition();
            }
            // Viewer and any unlisted kind take the camera-follow path.
            case ListenerKind.Viewer:
            default:
            {
                if (world.TryGetUniqueEntityCameraFollow() is Bang.Entities.Entity entity)
                {
                    return entity.GetGlobalPosition();
                }
                return null;
            }
        }
    }

    /// <summary>
    /// Sound player specific for Road's more
    /// traditional gameplay distributions.
    /// </summary>
    public static void Music(SoundEventId? eventId = null, int act = -1, int arrangement = -1, bool stopOtherMusic = true)
    {
        // The default of -1 leaves the stored value untouched; 0 and above are written.
        if (act > -1)
        {
            SaveServices.SetSoundValue("MusicAct", act);
        }
        if (arrangement > -1)
        {
            SaveServices.SetSoundValue("MusicArrangement", arrangement);
        }

        // With no event, the call only updates the stored values: Music(act: 2) sets MusicAct to 2
        // and plays nothing.
        if (eventId is null)
        {
            return;
        }

        // Persist and StopOnSoundfinish are always set; StopOtherSounds is added only when
        // stopOtherMusic is true.
        SoundProperties props = SoundProperties.Persist | SoundProperties.StopOnSoundfinish;
        if (stopOtherMusic)
        {
            props |= SoundProperties.StopOtherSounds;
        }

        SoundServices.Play(eventId.Value, SoundLayer.Music, props);
    }
}
