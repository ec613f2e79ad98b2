using System.Collections.Immutable;
using System.Numerics;
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;
using Murder;
using Murder.Components;
using Murder.Core.Sounds;
using Murder.Services;

namespace Road.Services;

/// <summary>
/// Moves the camera away from the player for a cutscene and back, plays sounds and interactions
/// on the entities a cutscene points at. A camera opened by an owner under a key is closed by the
/// same owner and key.
/// </summary>
public static class CinematicCameraServices
{
    private static readonly Dictionary<(object Owner, string Key), CameraFollowComponent> _followBeforeOpen = new();

    private static World? ActiveWorld => Game.Instance.ActiveScene?.World;

    /// <summary>
    /// Points the camera at <paramref name="position"/>, keeping what it followed before, and waits
    /// <paramref name="duration"/> seconds for it to get there.
    /// </summary>
    public static Wait OpenCinematicCamera(this Entity player, object owner, string key, Vector2 position, float duration)
    {
        if (ActiveWorld?.TryGetUniqueEntityCameraFollow() is Entity camera)
        {
            _followBeforeOpen[(owner, key)] = camera.GetCameraFollow();
            camera.SetCameraFollow(new CameraFollowComponent(position));
        }

        return Wait.ForSeconds(duration);
    }

    /// <summary>
    /// Gives the camera back what it followed before <paramref name="owner"/> opened it under
    /// <paramref name="key"/> (the player, if that is not known), and waits
    /// <paramref name="duration"/> seconds for it to get there.
    /// </summary>
    public static Wait CloseCinematicCamera(this Entity player, object owner, string key, float duration)
    {
        if (ActiveWorld?.TryGetUniqueEntityCameraFollow() is Entity camera)
        {
            CameraFollowComponent follow = _followBeforeOpen.Remove((owner, key), out CameraFollowComponent before) ?
                before : new CameraFollowComponent(true, player);
            camera.SetCameraFollow(follow);
        }

        return Wait.ForSeconds(duration);
    }

    /// <summary>
    /// Plays the sound event at <paramref name="path"/> on the entity, stopping the other sounds
    /// it plays; <paramref name="bank"/> names the bank the event lives in.
    /// </summary>
    public static void TryPlaySolitarySound(this Entity e, string path, string bank, bool persist)
    {
        SoundProperties properties = SoundProperties.StopOtherSounds;
        if (persist)
        {
            properties |= SoundProperties.Persist;
        }

        _ = new SoundEventId().WithPath(path).Play(e, SoundLayer.Any, properties);
    }

    /// <summary>
    /// Runs each of <paramref name="interactions"/> on the entity, which is both interactor and
    /// interacted.
    /// </summary>
    public static void Interact(this Entity e, ImmutableArray<IInteractiveComponent> interactions)
    {
        if (ActiveWorld is not World world)
        {
            return;
        }

        foreach (IInteractiveComponent interaction in interactions)
        {
            interaction.Interact(world, e, e);
        }
    }
}
