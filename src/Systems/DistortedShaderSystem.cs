/*
 * Computes a glitch strength from how deep the player stands inside a distorted area whose
 * collision cache holds the player, and applies it when drawing. The fixed update resets the
 * stored value to -1 first, which means no effect this frame.
 */
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Components;
using Murder.Core.Graphics;
using Murder.Utilities;
using Road.Components;
using Road.Services;
using System.Numerics;

namespace Road.Systems;

[Filter(typeof(DistortedAreaComponent))]
// repurposed glitch system
internal class DistortedShaderSystem : IFixedUpdateSystem, IMurderRenderSystem
{
    private float _glitch;

    public void FixedUpdate(Context context)
    {
        _glitch = -1f;

        var player = context.World.TryGetUniqueEntityPlayer();

        if (player == null)
        {
            // no player
            return;
        }

        Entity? distortedArea = null;
        foreach (var e in context.Entities)
        {
            if (e.TryGetCollisionCache() is CollisionCacheComponent cache)
            {
                if (cache.HasId(player.EntityId))
                {
                    // If several areas contain the player, the last one in the context wins.
                    distortedArea = e;
                }
            }
        }
        if (distortedArea is null)
        {
            // wasn't in distortedArea
            return;
        }

        DistortedAreaComponent area = distortedArea.GetDistortedArea();

        Vector2 diffPos = player.GetGlobalPosition() - distortedArea.GetGlobalPosition();

        // This is the distance past the inner radius as a clamped fraction of the ring width. With
        // inner 10, outer 30 and distance 20 it gives 0.5 before easing. At or inside the inner
        // radius it is 0, so the glitch is strongest there.
        float lerpAmount = Ease.CubeOut(Calculator.Clamp01(
            (Math.Abs(diffPos.Length()) - area.InnerAreaRadius) / (area.AreaRadius - area.InnerAreaRadius)));

        _glitch = 1f - lerpAmount;
    }

    public void Draw(RenderContext render, Context context)
    {
        if (context.World.TryGetUniqueEntityPlayer() is null ||
            !context.HasAnyEntity ||
            _glitch == -1f)
        {
            return;
        }

        RoadEffectServices.SetGlitch(render, _glitch);
    }
}
