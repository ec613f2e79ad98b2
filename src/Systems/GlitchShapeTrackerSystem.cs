/*
 * Sets a screen-space glitch amount from the player's distance to a glitch shape the player is
 * inside. FixedUpdate works out _targetGlitch from the first entity in the context. Draw sends it
 * to the render context through RoadEffectServices.SetGlitch on each frame where a shape is
 * active. _previousGlitch is only a flag: -1 means no shape is active. When the last shape is
 * gone, Draw sends a glitch of 0 once to clear the effect and then stops setting it.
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
using Road.Core;
using Road.Services;
using System.Numerics;

namespace Road.Systems;

/// <summary>
/// Screen space glitching system.
/// </summary>
[Filter(typeof(GlitchShapeComponent), typeof(PlayerInsideComponent))]
public class GlitchShapeTrackerSystem : IMurderRenderSystem<RoadRenderContext>, IFixedUpdateSystem
{
    /// <summary>
    /// -1 means "no shape active". Once a shape becomes active in Draw, this holds the render
    /// context's glitch value.
    /// </summary>
    float _previousGlitch = -1;
    float _targetGlitch = -1;

    public void FixedUpdate(Context context)
    {
        if (!context.HasAnyEntity)
        {
            return;
        }

        Entity? player = context.World.TryGetUniqueEntityPlayer();
        if (player is null)
        {
            return;
        }

        Vector2 playerPosition = player.GetPosition().ToVector2();

        foreach (var e in context.Entities)
        {
            GlitchShapeComponent trigger = e.GetGlitchShape();

            if(trigger.ShapeStyle == ShapeStyle.Circle)
            {                
                // Example: with MinRange 10, MaxRange 50 and the player 20 units away, 20 / 40 =
                // 0.5, so dist is 0.5 and the glitch is remapped halfway between MinGlitch and
                // MaxGlitch. The range span is floored at 0.1 so the division never uses zero.
                float dist = 1 - Calculator.Clamp01((e.GetPosition().ToVector2() - playerPosition).Length() / MathF.Max(0.1f, (trigger.MaxRange - trigger.MinRange)));
                _targetGlitch = Calculator.Remap(dist, trigger.MinGlitch, trigger.MaxGlitch);
                // Only the first entity in the context sets the target; both branches return at
                // once.
                return;
            }

            var position = RoadEffectServices.GetShapePositionForGlitch(e, trigger, playerPosition);
            _targetGlitch = Calculator.Remap(position.EasedDistance, trigger.MinGlitch, trigger.MaxGlitch);
            return;
        }
    }

    public void Draw(RoadRenderContext render, Context context)
    {
        if (!context.HasAnyEntity)
        {
            // On the first frame with no entities after a shape was active, the target becomes 0
            // and the flag resets, so SetGlitch clears the effect once. From the next frame on,
            // _previousGlitch is -1, so Draw returns early.
            if (_targetGlitch != _previousGlitch && _previousGlitch != -1)
            {
                _targetGlitch = 0;
                _previousGlitch = -1;
            }
            else
            {
                return;
            }
        }
        else if (_previousGlitch == -1)
        {
            _previousGlitch = render.Glitch;
        }

        RoadEffectServices.SetGlitch(render, _targetGlitch);
    }
}
