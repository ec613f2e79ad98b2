/*
 * Drives a flickering alpha on each entity with a flicker setting, and keeps its per-entity state
 * in a separate timer component. An entity without a timer is hidden and given one. After that,
 * alpha follows a random flicker curve and the timer restarts at random intervals.
 */
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Core.Graphics;
using Murder.Utilities;
using Road.Components.Effects;

namespace Road.Systems.Effects;

[Filter(ContextAccessorFilter.AllOf, typeof(FlickerComponent))]
public class FlickerSystem : IMonoPreRenderSystem
{
    public void BeforeDraw(Context context)
    {
        foreach (var e in context.Entities)
        {
            var comp = e.GetFlicker();
            if (e.TryGetFlickerTimer() is FlickerTimerComponent timer)
            {
                float elapsed = Calculator.ClampTime(Game.Now - timer.Start, comp.FlickerDuration);
                e.SetAlpha(Ease.FlickerRandom(elapsed) * comp.MaxAlpha);
                if (Game.Now > timer.NextFlicker)
                {
                    e.SetFlickerTimer(Game.Now, Game.Now + Game.Random.NextFloat(comp.MinTime, comp.MaxTime));
                }
            }
            else
            {
                e.SetAlpha(0);
                // A start of -1000 puts the first curve far in the past, so its elapsed time
                // clamps to the full duration. Subtracting FlickerDuration makes the first restart
                // come that much sooner.
                e.SetFlickerTimer(-1000, Game.Now + Game.Random.NextFloat(comp.MinTime, comp.MaxTime) - comp.FlickerDuration);
            }
        }
    }
}
