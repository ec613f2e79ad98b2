/*
 * Fades a screen glitch for the first entity with a glitch setting. The render intensity drops
 * linearly from Intensity to 0 over Duration, measured in unscaled time so time scaling does not
 * stretch it. Then the entity is destroyed.
 */
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Core.Graphics;
using Murder.Utilities;
using Road.Components;
using Road.Core;

namespace Road.Systems.Effects;

[Filter(ContextAccessorFilter.AllOf, typeof(GlitchScreenComponent))]
public class GlitchScreenSystem : IMurderRenderSystem<RoadRenderContext>
{
    public void Draw(RoadRenderContext render, Context context)
    {
        if (context.HasAnyEntity)
        {
            var glitch = context.Entity.GetGlitchScreen();
            float lifeTime = Calculator.ClampTime(Game.NowUnscaled - glitch.Start, glitch.Duration);
            render.Glitch = (1f - lifeTime) * glitch.Intensity;
            if (lifeTime >= 1)
            {
                context.Entity.Destroy();
            }
        }
    }
}
