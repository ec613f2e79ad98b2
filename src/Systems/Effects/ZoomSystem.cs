/*
 * Drives the world or UI zoom from the filtered entity's ZoomComponent, easing from StartZoom to
 * TargetZoom between StartTime and EndTime. The zoom not selected is left unchanged, and both
 * zooms return to 1 when no such entity exists.
 */
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Road.Components;
using Murder;
using Murder.Core.Graphics;
using Murder.Utilities;
using Murder.Core;
using Road.Core;
using System.Numerics;

namespace Road.Systems.Effects;

[Filter(ContextAccessorFilter.AllOf, typeof(ZoomComponent))]
public class ZoomSystem : IMurderRenderSystem<RoadRenderContext>
{
    public void Draw(RoadRenderContext render, Context context)
    {
        if (!context.HasAnyEntity)
        {
            render.Zoom = 1;
            render.UiZoom = 1;
            return;
        }

        ZoomComponent zoom = context.Entity.GetZoom();
        
        float t = Calculator.ClampTime(zoom.StartTime, Game.NowUnscaled, zoom.EndTime - zoom.StartTime);
        if (zoom.PingPong)
        {
            // PingPong rises to its peak at the midpoint and then falls back, so progress 0.25 and
            // 0.75 both become 0.5.
            t = t < 0.5f ? (t * 2f) : ((1f - t) * 2f);
        }
        
        t = Ease.CubeInOut(t);

        if (zoom.Ui)
        {
            render.UiZoom = Calculator.Lerp(zoom.StartZoom, zoom.TargetZoom, t);
        }
        else
        {
            render.Zoom = Calculator.Lerp(zoom.StartZoom, zoom.TargetZoom, t);
        }
    }
}
