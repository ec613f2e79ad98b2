/*
 * Sways each on-camera entity using a sine of time × Frequency scaled by Amplitude. The wave is
 * applied as a rotation in degrees, as a sprite offset, or both.
 */
using System;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Components;
using Murder.Core.Graphics;
using Murder.Utilities;
using Road.Components;

namespace Road.Systems.Effects;

[Filter(ContextAccessorFilter.AllOf, typeof(WavyMovementComponent), typeof(InCameraComponent))]
internal class WavyMovementSystem : IMurderRenderSystem
{
    public void Draw(RenderContext render, Context context)
    {
        foreach (var e in context.Entities)
        {
            WavyMovementComponent component = e.GetWavyMovement();
            float wave = GetWave(component.Amplitude, component.Frequency, component.PhaseShift + Game.Now);
            // Zero or negative Rotation and movement values switch that effect off.
            if (component.Rotation > 0)
            {
                e.SetRotation(component.Rotation * wave * (MathF.PI / 180f));
            }
            if (component.VerticalMovement > 0 || component.HorizontalMovement > 0)
            {
                // The horizontal wave is sampled Frequency/2 seconds later, which is a phase lead
                // of Frequency²/2 radians. The vertical offset reuses the base wave.
                e.SetSpriteOffset(component.HorizontalMovement * GetWave(component.Amplitude, component.Frequency, component.PhaseShift + Game.Now + (component.Frequency / 2)),
                    component.VerticalMovement * wave);
            }
        }
    }

    private float GetWave(float amplitude, float frequency, float time)
    {
        return MathF.Sin(time * frequency) * amplitude;
    }
}
