/*
 * Fires one-shot "unlocked" interactions. Whenever a RuleWatcherComponent is added or modified,
 * every entity with OnInteractionUnlockedComponent in the world is checked again, not only the
 * entities that changed.
 */
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities.Attributes;
using Road.Components;
using Road.Systems.Interactions;
using System.Collections.Immutable;
using Bang;

namespace Road.Systems;

[Filter(typeof(RuleWatcherComponent))]
[Watch(typeof(RuleWatcherComponent))]
public class TriggerOnInteractionEnabledSystem : IReactiveSystem
{
    public void OnAdded(World world, ImmutableArray<Entity> entities)
    {
        Check(world);
    }
    public void OnModified(World world, ImmutableArray<Entity> entities)
    {
        Check(world);
    }
    public void OnRemoved(World world, ImmutableArray<Entity> entities) { }

    private void Check(World world)
    {
        var entities = world.GetEntitiesWith(typeof(OnInteractionUnlockedComponent));

        foreach (var e in entities)
        {
            // Entities with no InteractOnButtonPress, or with one that has no requirements, never
            // fire and keep their component.
            var requirements = e.TryGetInteractOnButtonPress()?.Requirements;
            
            if (requirements is not null && ButtonInteractorSystem.MatchRequirements(world, requirements.Value))
            {
                OnInteractionUnlockedComponent component = e.GetOnInteractionUnlocked();
                foreach (var interactive in component.Interactives)
                {
                    interactive.Interact(world, e, e);
                }

                // Removing the component after its interactives run makes each unlock fire only
                // once; later rule changes skip this entity.
                e.RemoveOnInteractionUnlocked(); // <- Removes the component so it doesn't trigger again
            }
        }
    }
}
