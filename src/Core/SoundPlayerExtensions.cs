using Murder.Core.Sounds;

namespace Road.Core;

public static class SoundPlayerExtensions
{
    /// <summary>
    /// Plays a one-shot interface sound with the given parameters.
    /// </summary>
    public static void PlayInstanceUi(this ISoundPlayer player, SoundEventId id, params SoundParameter[] parameters) =>
        _ = player.PlayEvent(id, SoundLayer.UI, SoundProperties.None, null, -1, parameters);
}
