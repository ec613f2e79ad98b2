using Bang;
using Murder;
using Murder.Core.Sounds;
using Murder.Services;
using Road.Core;

namespace Road.Services;

public static class DiskSoundServices
{
    /// <summary>
    /// Plays the sound of <paramref name="disk"/> (the sound database's digital disk sounds) in the
    /// active world, <paramref name="delay"/> seconds from now.
    /// </summary>
    public static void TriggerDiskSound(DiskKind disk, float delay)
    {
        if (!LibraryServices.GetSoundDatabase().Digital.Disks.TryGetValue(disk, out SoundEventId sound) ||
            Game.Instance.ActiveScene?.World is not World world)
        {
            return;
        }

        world.FireAfter(MathF.Max(0, delay), () => SoundServices.Play(sound));
    }
}
