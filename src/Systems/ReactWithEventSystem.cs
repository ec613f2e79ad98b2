/*
 * For in-camera entities with ReactWithEvent, asks the reaction for an event name and makes the
 * entity speak it. Reactions are throttled to one per three seconds per entity. Entities with no
 * reaction lose the component.
 */
using Bang.Entities;
using Bang;
using Bang.Contexts;
using Murder;
using Murder.Components;
using Murder.Core.Dialogs;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Road.Components;
using Road.Services;
using Bang.Systems;

namespace Road.Systems
{
    [Filter(typeof(InCameraComponent), typeof(ReactWithEventComponent))]
    public class ReactWithEventSystem : IUpdateSystem
    {
        public void Update(Context context)
        {
            foreach (var e in context.Entities)
            {
                var reactWithEventComponent = e.GetReactWithEvent();
                if (reactWithEventComponent.Reaction is null)
                {
                    e.RemoveReactWithEvent();
                    continue;
                }
                if (e.TryGetReactedAt() is ReactedAtComponent { At: var reactedAt })
                {
                    // Cooldown check. After reacting at 10, the entity is skipped at 12 and is
                    // eligible again at 13.5.
                    if (Game.Now - reactedAt < 3f)
                    {
                        continue;
                    }
                }

                // A null result sets no timestamp, so the reaction is asked again next frame.
                if (reactWithEventComponent.Reaction.React(context.World) is string eventName)
                {
                    NpcServices.SpeakAndSendEvent(e, eventName);
                    e.SetReactedAt(Game.Now);
                }
            }
        }
    }
}
