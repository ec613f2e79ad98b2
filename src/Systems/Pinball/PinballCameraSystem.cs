/*
 * Eases the pinball camera vertically toward the pinball players each frame before drawing, and
 * keeps X at zero. A fast-transition-recall entity snaps the camera to the origin first, and the
 * easing then continues from there in the same frame.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder.Core.Graphics;
using Murder.Services;
using Road.Components.Pinball;
using Road.Core;
using Road.Services;
using System.Numerics;

namespace Road.Systems.Pinball;

[Filter(ContextAccessorFilter.AllOf, typeof(PinballPlayerComponent), typeof(PositionComponent))]
internal class PinballCameraSystem : IMonoPreRenderSystem
{
    public void BeforeDraw(Context context)
    {
        var renderContext = RoadRenderServices.TryGetRoadRenderContext();
        if (context.World.TryGetUniqueEntityFastTransitionRecall() is not null)
        {
            // Free teleport, reseting the camera
            if (renderContext is not null)
            {
                renderContext.Camera.Position = Vector2.Zero;
            }
        }
        // Positions are summed, not averaged, so the target follows a ball's Y exactly only when
        // there is one valid player.
        var sum = new Vector2();
        foreach (var e in context.Entities)
        {
            if (EntityServices.GetGlobalPositionIfValid(e) is Vector2 position)
            {
                sum += position;
            }
        }

        if (renderContext is not null)
        {
            // Moves 1% of the way each frame toward the Y that puts the summed position at
            // mid-height of the camera.
            var pos = Vector2.Lerp(renderContext.Camera.Position, new Vector2(0, sum.Y - renderContext.Camera.Height / 2f), 0.01f);
            // Y stays within 0 to 525 minus the camera height, so a height of 180 allows 0 to 345;
            // Math.Clamp throws if the height exceeds 525.
            renderContext.Camera.Position = new Vector2(0, Math.Clamp(pos.Y, 0, 525 - renderContext.Camera.Height));
        }
    }
}
