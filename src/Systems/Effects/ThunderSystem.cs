/*
 * Forces rain for the current day every frame and draws lightning flashes as a white screen
 * overlay. Each flash lasts 0.3–3 s and is followed by a 4–8 s gap before the next. The overlay's
 * alpha falls with a quad-out ease: with a duration of 2, at 1 s the alpha is 1 − QuadOut(0.5) =
 * 0.25.
 */
using Bang;
using Bang.Contexts;
using Bang.Systems;
using Murder;
using Murder.Core.Graphics;
using Murder.Services;
using Murder.Utilities;
using Road.Core;
using Road.Services;

namespace Road.Systems.Effects;

[Filter(ContextAccessorFilter.None)]
internal class ThunderSystem : IMurderRenderSystem<RoadRenderContext>
{
    float _thunderDuration;
    float _nextThunder;
    float _lastThunder;

    public void Draw(RoadRenderContext render, Context context)
    {
        SaveServices.GetOrCreateSave().ForceRainToday(context.World, 1);
        if (Game.Now > _nextThunder)
        {
            _thunderDuration = Game.Random.NextFloat(0.3f, 3f);
            _nextThunder = Game.Now + _thunderDuration + Game.Random.NextFloat(4f, 8f);
            _lastThunder = Game.Now;
        }

        float dt = Calculator.ClampTime(Game.Now - _lastThunder, _thunderDuration);
        if (dt > 0 && dt < 1)
        {
            float x = Ease.QuadOut(dt);
            render.PaletteMaskBatch.DrawRectangle(render.Camera.SafeBounds, new DrawInfo(0)
            {
                Color = Color.White * (1f - x)
            });
        }
    }
}
