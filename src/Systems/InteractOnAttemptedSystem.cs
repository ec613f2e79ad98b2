/*
 * Runs every interaction in the entity's InteractOnAttemptedComponent each time it receives an
 * AttemptedToInteractMessage, passing the entity as both interactor and interacted; the message's
 * contents are never read.
 */
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder.Diagnostics;
using Murder.Serialization;
using Murder.Services;
using Murder.Utilities.Attributes;
using Road.Components;
using Road.Components.Interactions;
using Road.Messages;
using Bang;

namespace Road.Systems;

[Filter(typeof(InteractOnAttemptedComponent))]
[Messager(typeof(AttemptedToInteractMessage))]
public class InteractOnAttemptedSystem : IMessagerSystem
{
    public void OnMessage(World world, Entity entity, IMessage message)
    {
        var component = entity.GetInteractOnAttempted();
        foreach(var interactive in component.Interactions)
        {
            interactive.Interact(world, entity, entity);
        }
    }
}
