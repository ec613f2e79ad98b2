/*
 * Keeps rain turned off while a NoRainAllowed entity exists. Draw resets the rain level to zero on
 * every frame.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Components;
using Murder.Core.Graphics;
using Road.Components;
using Road.Core;
using Road.Services;
using Steamworks;

namespace Road.Systems;

[Filter(typeof(NoRainAllowedComponent))]
public class NoRainEffectsSystem : IStartupSystem, IMurderRenderSystem<RoadRenderContext>
{
    public void Start(Context context)
    {
        // Creates the marker entity when none exists, so the filtered context is non-empty from
        // then on.
        if (!context.HasAnyEntity)
        {
            context.World.AddEntity(new NoRainAllowedComponent());
        }
    }

    public void Draw(RoadRenderContext render, Context context)
    {
        RoadEffectServices.SetRain(render, SaveServices.GetOrCreateSave(), 0, false);
    }
}
