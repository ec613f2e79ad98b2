/*
 * Activates a named child entity when an animation event message reaches an entity with an
 * EnableChildOnEventComponent and the event text matches the component's event name.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder.Core.Graphics;
using Road.Components;

namespace Road.Systems
{

    [Messager(typeof(AnimationEventMessage))]
    [Filter(typeof(EnableChildOnEventComponent))]
    public class EnableChildOnEventSystem : IMessagerSystem
    {
        public void OnMessage(World world, Entity entity, IMessage message)
        {
            AnimationEventMessage m = (AnimationEventMessage)message;

            EnableChildOnEventComponent component = entity.GetEnableChildOnEvent();
            // This is a substring test: an event "open_door" matches an event name of "door". On a
            // mismatch the child is left as it is.
            if (!m.Event.Contains(component.EventName))
            {
                return;
            }

            // If no child with that name is found, the message is ignored without any warning.
            var child = entity.TryFetchChild(component.Child);
            if (child is null)
            {
                return;
            }

            child.Activate();
        }
    }
}
