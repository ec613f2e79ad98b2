/*
 * Removes ImmediatelyApplyEffects once more than 0.1 seconds of unscaled time have passed since
 * AddedAt. The flag therefore stays visible to other systems for a short time, and DoNotPause lets
 * it expire while paused.
 */
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Components;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Road.Services;

namespace Road.Systems
{
    [Filter<ImmediatelyApplyEffectsComponent>]
    [DoNotPause]
    public class CleanupEffectsSystem : IUpdateSystem
    {
        public void Update(Context context)
        {
            if (!context.HasAnyEntity)
            { 
                return;
            }

            foreach (var e in context.Entities)
            {
                // For example, with AddedAt at 5.0, the component is removed on the first update
                // where NowUnscaled is above 5.1.
                if (e.GetImmediatelyApplyEffects().AddedAt + 0.1f < Game.NowUnscaled)
                {
                    e.RemoveImmediatelyApplyEffects();
                }
            }
        }
    }
}
