/*
 * On each fade alpha update, passes the fade duration to the sound system. It then plays or stops
 * the fade snapshot according to the save's NotifySolidFade flag.
 */
using Murder.Core.Sounds;
using Murder.Services;
using Murder.Systems;
using Road.Services;

namespace Road.Systems;

public class RoadFadeScreenWithSolidColorSystem : FadeScreenWithSolidColorSystem
{
    protected override void OnAlphaUpdateImpl(float alpha)
    {
        var save = SaveServices.GetOrCreateSave();
        var data = LibraryServices.GetUiSoundDatabase();

        // Written before the snapshot is played, so playback sees the current duration.
        SaveServices.SetSoundValue("FadeScreenWithSolidColorDuration", _duration);

        if (save.NotifySolidFade)
        {
            SoundServices.Play(data.FadeScreenWithSolidColorSnapshot, SoundLayer.UI, SoundProperties.Persist);
        }
        else
        {
            SoundServices.Stop(data.FadeScreenWithSolidColorSnapshot, true);
        }
    }
}
