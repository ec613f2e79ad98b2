/*
 * Relays the listed message types, when received by an entity with a broadcast component, to its
 * active children, its parent, or one target entity, as the component's BroadcastTo value selects;
 * any other BroadcastTo value sends nothing.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.Systems;
using Murder.Core.Graphics;
using Murder.Messages;
using Murder.Services;
using Road.Messages;
using Road.Components;

namespace Murder.Systems;


/// <summary>
/// Sends messages from one entity to other.
/// </summary>
[Filter(typeof(BroadCastMessagesComponent))]
[Messager(typeof(InteractMessage), typeof(AnimationEventMessage), typeof(AnimationCompleteMessage), typeof(AttemptedToInteractMessage))]
internal class MessageBroadcasterSystem : IMessagerSystem
{
    public void OnMessage(World world, Entity entity, IMessage message)
    {
        BroadCastMessagesComponent component = entity.GetBroadCastMessages();

        switch (component.BroadcastTo)
        {
            case BroadcastTo.Children:
                foreach (var c in entity.Children)
                {
                    var child = world.TryGetEntity(c);
                    // Child ids can point at entities no longer in the world, so missing or
                    // inactive children are skipped.
                    if (child is not null && child.IsActive)
                    {
                        child.SendMessage(message);
                    }
                }
                break;
            case BroadcastTo.Parent:
                Entity? parent = entity.TryFetchParent();
                if (parent is not null)
                {
                    parent.SendMessage(message);
                }
                break;

            case BroadcastTo.Target:
                // An explicit Target of 0 or more wins; otherwise the entity's unnamed target is
                // looked up, and a missing one becomes -1 so nothing is sent. Example: Target = -1
                // with no target found gives -1 and the message is dropped.
                int targetId = component.Target > -1 ? component.Target : (entity.FindTarget(string.Empty) ?? -1);
                if(targetId > -1)
                {
                    Entity? target = world.TryGetEntity(targetId);
                    if (target is not null)
                    {
                        target.SendMessage(message);
                    }
                }

                break;

            default:
                return;
        }
    }

}
