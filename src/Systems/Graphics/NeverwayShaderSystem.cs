/*
 * Every frame, switches on the render context's Neverway effect with echo at 1 and a slowly
 * swinging zoom. On exit it sets only Neverway back to 0, leaving echo and zoom as last set.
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
using System.Text.Json.Serialization;
using System.Text.Json;
using Murder.Utilities.Attributes;
using Murder.Assets;
using Murder.Components;

namespace Road.Systems.Graphics;

[Filter(ContextAccessorFilter.None)]
class NeverwayShaderSystem : IMurderRenderSystem<RoadRenderContext>, IExitSystem
{
    public void Draw(RoadRenderContext render, Context context)
    {
        render.Neverway = 1;
        render.NeverwayEcho =  1;
        // The zoom swings between 0.2 and 0.8, and one full cycle takes 2π/0.1, about 62.8 units
        // of Game.Now.
        render.NeverwayZoom = 0.5f + MathF.Sin(Game.Now * 0.1f) * 0.3f;
    }

    public void Exit(Context context)
    {
        if (Game.Instance.ActiveScene?.RenderContext is RoadRenderContext render)
        {
            render.Neverway = 0;
        }
    }
}
