/*
 * Each fixed step, sends a "bounce" animation event for every entity that is at height zero while
 * its vertical velocity is below -30. For example, ZVelocity -45 at Z 0 fires the event, and -20
 * does not.
 */
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder.Components;
using Road.Components;

namespace Road.Systems
{
    [Filter<VerticalPositionComponent, ListenMessageEventsOnVerticalPositionComponent>]
    public class BounceEffectsSystem : IFixedUpdateSystem
    {
        public void FixedUpdate(Context context)
        {
            foreach (var entity in context.Entities)
            {
                VerticalPositionComponent comp = entity.GetVerticalPosition();
                
                // The entity has landed on ground and has enough velocity:
                if (comp.Z == 0 && comp.ZVelocity < -30)
                {
                    entity.SendAnimationEventMessage("bounce");
                }
            }
        }
    }
}
