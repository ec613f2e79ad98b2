/*
 * Stores the single time value at which particles pop out.
 */
using Bang.Components;

namespace Road.Components.Effects;

public readonly struct PopOutParticlesComponent : IComponent
{
    public readonly float PopOutTime;

    public PopOutParticlesComponent(float popOutTime)
    {
        PopOutTime = popOutTime;
    }
}
