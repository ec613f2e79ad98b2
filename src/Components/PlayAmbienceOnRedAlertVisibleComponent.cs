/*
 * Names one ambience sound event, which holds its default value until set.
 */
using Bang.Components;
using Murder.Core.Sounds;

namespace Road.Components
{
    public readonly struct PlayAmbienceOnRedAlertVisibleComponent : IComponent
    {
        public readonly SoundEventId Ambience = default;
        public PlayAmbienceOnRedAlertVisibleComponent()
        {
        }
    }
}
