using Bang;
using Bang.Entities;
using Bang.Systems;
using Murder.Components;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities.Attributes;
using Road.Components;
using Road.Messages;
using Bang.Components;

namespace Road.Systems;

/// <summary>
/// Runs the door's interactives both when an OpenMessage arrives and when ToggleDoorComponent is
/// removed.
/// </summary>
[Filter(typeof(InteractOnDoorOpenedComponent))]
[Messager(typeof(OpenMessage))]
[Watch(typeof(ToggleDoorComponent))]
public class InteractOnDoorMessagesSystem : IMessagerSystem, IReactiveSystem
{
    public void OnMessage(World world, Entity entity, IMessage message)
    {
        Trigger(world, entity);
    }

    public void OnAdded(World world, global::System.Collections.Immutable.ImmutableArray<Entity> entities) { }
    public void OnModified(World world, global::System.Collections.Immutable.ImmutableArray<Entity> entities) { }
    
    // This intentionally does not filter out if the door is playing the opening animation, as doing this would
    // prevent it from closing in case the player gets stuck inbetween and the dev doesn't expect that.
    public void OnRemoved(World world, global::System.Collections.Immutable.ImmutableArray<Entity> entities) 
    { 
        foreach (var e in entities)
        {
            Trigger(world, e);
        }
    } 

    /// <summary>
    /// The entity is passed as both interactor and interacted.
    /// </summary>
    private void Trigger(World world, Entity entity)
    {
        var component = entity.GetInteractOnDoorOpened();
        foreach(var interactive in component.Interactives)
        {
            interactive.Interact(world, entity, entity);
        }
    }
}
