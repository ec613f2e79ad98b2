/*
 * Plays a swirl transition while an entity with a slow-transition setting exists. A custom shader
 * on the final batch gets a mask and an eased amount, and the swirl texture is drawn centred and
 * fading out. At full progress the texture is disposed and the entity destroyed. Exit disposes the
 * texture if the entity still exists, and with no entity the shader is cleared.
 */
using System.Numerics;
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Components.Graphics;
using Murder.Core.Graphics;
using Murder.Services;
using Murder.Utilities;
using Road.Components.Effects;
using Road.Core;

namespace Road.Systems.Effects;

[Filter(ContextAccessorFilter.AllOf, typeof(SlowTransitionComponent))]
public class SlowTransitionSystem : IMurderRenderSystem<RoadRenderContext>, IExitSystem
{
    public void Draw(RoadRenderContext render, Context context)
    {
        if (!context.HasAnyEntity)
        {
            render.FinalBatchCustomEffect = null;
            return;
        }
        render.FinalBatchCustomEffect = Game.Data.CustomGameShaders[12];
        render.FinalBatchCustomEffect.SetParameter("mask", Game.Data.FetchTexture("images/complex_swirl"));

        var swirl = context.Entity.GetSlowTransition();
        // The start time is stored on the entity on its first drawn frame, so progress is measured
        // from then.
        if (context.Entity.TryGetAnimationStarted() is not AnimationStartedComponent started)
        {
            started = new(Game.Now);
            context.Entity.SetAnimationStarted(started);
        }
        float start = started.StartTime;

        float animationTime = Ease.CubeOut(Calculator.ClampTime(Game.Now - start, swirl.Duration));

        render.FinalBatchCustomEffect.SetParameter("amount", animationTime * .05f);

        float outTime = 1 - animationTime;
        // Over the run, the texture's alpha falls from 1 to 0 and its scale from 1 to 0.98, while
        // the shader amount rises to 0.05.
        render.FinalBatch.DrawTexture(swirl.Texture, render.Viewport.Size / 2f, new DrawInfo(Color.White * outTime, 0)
        {
            Origin = Vector2.One * .5f,
            Scale = Vector2.One * (1f - animationTime * .02f)
        });
        if (animationTime >= 1)
        {
            // Dispose the texture here
            swirl.Texture.Dispose();
            context.Entity.Destroy();
        }
    }

    public void Exit(Context context)
    {
        if (!context.HasAnyEntity)
        {
            return;
        }
        var swirl = context.Entity.GetSlowTransition();
        swirl.Texture.Dispose();
    }
}
