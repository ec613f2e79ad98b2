/*
 * Adds a "palette_night" palette layer at slot 10 when the world starts and removes that slot on
 * exit; the None filter means it needs no matching entities.
 */
using Bang.Contexts;
using Bang.Systems;
using Murder;
using Murder.Core.Graphics;
using Murder.Core.Sounds;
using Murder.Services;
using Road.Components;
using Murder.Components.Graphics;
using Road.Core;
using Road.Core.Graphics;

namespace Road.Systems.Graphics;

[Filter(ContextAccessorFilter.None)]
class DefaultPaletteSystem : IStartupSystem, IExitSystem
{
    public void Start(Context context)
    {
        if (Game.Instance.ActiveScene?.RenderContext is RoadRenderContext render)
        {
            render.AddPaletteLayer(10,
                new PaletteLayer("palette_night(default)", new SinglePalette("palette_night"), PaletteTarget.Main, 1)
            );
        }
    }

    public void Exit(Context context)
    {
        if (Game.Instance.ActiveScene?.RenderContext is RoadRenderContext render)
        {
            render.RemovePaletteLayer(10);
        }
    }
}
