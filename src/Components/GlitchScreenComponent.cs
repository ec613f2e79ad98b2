/*
 * Unique screen glitch with an intensity, a duration and a start time; the constructor's third
 * argument, time, is stored as Start.
 */
using Bang.Components;

namespace Road.Components
{
    [Unique]
    public readonly struct GlitchScreenComponent : IComponent
    {
        public readonly float Intensity;
        public readonly float Duration;
        public readonly float Start;
        public GlitchScreenComponent(float intensity, float duration, float time)
        {
            Intensity = intensity;
            Duration = duration;
            Start = time;
        }
    }
}
