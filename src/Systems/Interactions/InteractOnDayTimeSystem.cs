/*
 * On each fixed update, fires InteractMessage once for an entity when the save's day equals its
 * Day and the time ratio is within 0.1 of its Time. The component is then removed so it cannot
 * fire again. For example, Time 0.5 fires anywhere from 0.4 to 0.6. A null Day never fires.
 */
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Messages;
using Murder.Services;
using Road.Assets;
using Road.Components;
using Road.Components.Interactions;
using Road.Services;

namespace Road.Systems.Interactions
{
    [Filter(typeof(InteractOnDayTimeComponent))]
    class InteractOnDayTimeSystem : IFixedUpdateSystem
    {
        public void FixedUpdate(Context context)
        {
            var save = SaveServices.GetOrCreateSave();

            foreach (var entity in context.Entities)
            {
                var component = entity.GetInteractOnDayTime();
                if (component.Day is not null && save.Time.Day == component.Day)
                {
                    var ratio = save.Time.TimeRatio;
                    if (Math.Abs(component.Time - ratio) <= 0.1f)
                    {
                        entity.SendMessage<InteractMessage>();
                        entity.RemoveInteractOnDayTime();
                    }
                }
            }
        }
    }
}
