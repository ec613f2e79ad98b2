/*
 * Runs a one-shot jump scare when a player collides with an entity that carries a jumpscare flash.
 * OnMessage checks the optional blackboard conditions, starts a coroutine on that entity and
 * removes the component so the scare cannot start again. The coroutine drives two timed phases
 * through the entity's custom draw. First a glitch builds over DelayDuration. Then a backdrop and
 * an optional image flash over FlashDuration while the glitch fades out. Finally the glitch and
 * the custom draw are cleared.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.StateMachines;
using Bang.Systems;
using Murder;
using Murder.Components;
using Murder.Core.Graphics;
using Murder.Messages.Physics;
using Murder.Services;
using Murder.Utilities;
using Road.Components;
using Road.Core;
using Road.Services;

namespace Road.Systems;

[Filter(typeof(JumpscareFlashComponent))]
[Messager(typeof(OnCollisionMessage))]
public class JumpScareSystem : IMessagerSystem
{
    public void OnMessage(World world, Entity entity, IMessage message)
    {
        if (entity.TryGetJumpscareFlash() is JumpscareFlashComponent jumpscare)
        {
            OnCollisionMessage collision = (OnCollisionMessage)message;
            Entity? other = world.TryGetEntity(collision.EntityId);
            if (other?.HasPlayer() == true)
            {
                // An empty condition list always passes. Otherwise a failed check leaves the
                // component in place, so a later collision can try again.
                if (jumpscare.Conditions.Length > 0 && !BlackboardHelpers.IsSatisfied(world, jumpscare.Conditions))
                {
                    return;
                }

                CoroutineServices.RunCoroutine(entity, JumpScare(entity, jumpscare));
                entity.RemoveJumpscareFlash();
            }
        }
    }

    private IEnumerator<Wait> JumpScare(Entity entity, JumpscareFlashComponent jumpscare)
    {
        if (jumpscare.TriggerInteraction == JumpscareFlashComponent.TriggerInteractionStyle.OnStart)
        {
            entity.SendInteractMessage();
        }

        float start = Game.Now;
        entity.SetCustomDraw((RenderContext render) =>
        {
            if (render is RoadRenderContext)
            {
                float glitch = Calculator.ClampTime(Game.Now - start, jumpscare.DelayDuration) * jumpscare.MaxGlitch;
                render.SetGlitch(glitch);
            }
        });

        yield return Wait.ForSeconds(jumpscare.DelayDuration);

        // Both draw callbacks capture the variable start itself, so resetting it here makes the
        // flash phase count from zero.
        start = Game.Now;

        entity.SetCustomDraw((RenderContext render) =>
        {
            if (render is RoadRenderContext roadRender)
            {
                float easedTime = Ease.CubeOut(Calculator.ClampTime(Game.Now - start, jumpscare.FlashDuration));
                // The backdrop's alpha factor is 0.25 plus 0.75 times MaxAlpha, so a MaxAlpha of
                // 0.4 gives 0.55. Unlike the image, it does not fade in.
                RenderServices.DrawRectangle(render.GameUiBatch, render.Camera.SafeBounds, Palette.Colors[1] * (0.25f + (0.75f * jumpscare.MaxAlpha)), 0.05f);
                if (jumpscare.Image != Guid.Empty)
                {
                    RenderServices.DrawSprite(render.GameUiBatch, jumpscare.Image, render.Camera.Position,
                        new DrawInfo(0) { Color = Color.White * easedTime * jumpscare.MaxAlpha },
                        new AnimationInfo() { Start = start, UseScaledTime = true });
                }

                float glitch = (1 - easedTime) * jumpscare.MaxGlitch;
                roadRender.SetGlitch(glitch);
            }
        });

        yield return Wait.ForSeconds(jumpscare.FlashDuration);

        // The last drawn frame may stop short of the end of the flash, so the glitch is set to
        // zero explicitly on the active scene's render context.
        if (Game.Instance.ActiveScene?.RenderContext is RoadRenderContext render)
        {
            render.SetGlitch(0);
        }

        if (jumpscare.TriggerInteraction == JumpscareFlashComponent.TriggerInteractionStyle.OnEnd)
        {
            entity.SendInteractMessage();
        }

        entity.RemoveCustomDraw();
        entity.RemoveJumpscareFlash();
        yield break;
    }
}
