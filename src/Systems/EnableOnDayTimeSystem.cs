/*
 * Applies the saved TimeRatio to EnableChildOnTime entities, skipping any that have SkipComponent.
 * Start and Update both hand the current ratio to a four-argument Update overload: Start passes
 * playSound false, and Update passes true every frame. The Requires attribute ties this system to
 * DayTimeTrackerSystem, which advances that ratio.
 */
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder.Core.Graphics;
using Murder.Components;
using Murder.Utilities;
using Murder.Diagnostics;
using Road.Assets;
using Road.Services;
using Murder;
using Road.Components;

namespace Road.Systems
{
    [Filter(typeof(EnableChildOnTimeComponent))]
    [Filter(ContextAccessorFilter.NoneOf, typeof(SkipComponent))]
    [Requires(typeof(DayTimeTrackerSystem))]
    public partial class EnableOnDayTimeSystem : IStartupSystem, IUpdateSystem
    {
        public void Update(Context context)
        {
            // Update returns early when no entity matches, while Start makes the call regardless.
            if (!context.HasAnyEntity)
            {
                return;
            }

            var save = SaveServices.TryGetSave();
            // Without a save there is no ratio to apply, so nothing happens that frame.
            if (save == null)
            {
                return;
            }

            float ratio = save.Time.TimeRatio;
            Update(context.World, context.Entities, ratio, playSound: true);
        }

        public void Start(Context context)
        {
            // At start, don't play the animation again.
            var save = SaveServices.TryGetSave();
            if (save == null)
            {
                return;
            }

            float ratio = save.Time.TimeRatio;
            Update(context.World, context.Entities, ratio, playSound: false);
        }
    }
}
