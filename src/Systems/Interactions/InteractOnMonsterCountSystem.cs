/*
 * On each fixed update, counts the enemies whose rounded global position the entity's
 * ContainsPoint accepts, and acts only on edges. When the count reaches Count, it marks
 * InteractionTriggered and runs OnAboveCount once. When the count falls below Count while marked,
 * it clears the mark and runs OnBellowCount once.
 */
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Road.Components.Interactions;
using Road.Services;
using Bang.Components;
using System.Collections.Immutable;
using Murder.Components;
using Murder.Services;
using Murder.Utilities;

namespace Road.Systems.Interactions
{
    [Filter(typeof(InteractOnMonsterCountComponent),
        typeof(ColliderComponent),
        typeof(PositionComponent)
    )]
    public class InteractOnMonsterCountSystem : IFixedUpdateSystem
    {
        public void FixedUpdate(Context context)
        {
            // The enemy list is fetched once and shared by every watching entity in this update.
            ImmutableArray<Entity> enemies = context.World.GetEntitiesWith(typeof(IsEnemyComponent));
            foreach (var entity in context.Entities)
            {
                string? tag = entity.GetInteractOnMonsterCount().RequireTag;
                int count = entity.GetInteractOnMonsterCount().Count;

                int enemiesFoundInside = 0;
                foreach (var enemy in enemies)
                {
                    // A blank tag counts every enemy. With a tag set, enemies with no Tags or
                    // without that tag are skipped.
                    if (!string.IsNullOrWhiteSpace(tag))
                    {
                        if (enemy.GetIsEnemy().Tags is not ImmutableArray<string> tags || !tags.Contains(tag))
                        {
                            continue;
                        }
                    }

                    var pos = enemy.GetGlobalPosition().ToPoint();
                    if (entity.ContainsPoint(pos))
                    {
                        enemiesFoundInside++;
                    }
                }

                // For example, with Count 3, three enemies inside fire OnAboveCount, and nothing
                // more happens while three or more stay. Dropping to two fires OnBellowCount. A
                // Count of 0 fires on the first update.
                if (enemiesFoundInside >= count)
                {
                    if (!entity.HasInteractionTriggered())
                    {
                        entity.SetInteractionTriggered();

                        // Add a easy way to disabled interaction so no need to remove more components.
                        var interactions = entity.GetInteractOnMonsterCount();
                        foreach (var interaction in interactions.OnAboveCount)
                        {
                            // Each interaction gets this entity as both interactor and interacted.
                            interaction.Interact(context.World, entity, entity);
                        }
                    }
                }
                else if (entity.HasInteractionTriggered())
                {
                    entity.RemoveInteractionTriggered();
                    var interactions = entity.GetInteractOnMonsterCount();
                    foreach (var interaction in interactions.OnBellowCount)
                    {
                        interaction.Interact(context.World, entity, entity);
                    }
                }
            }
        }
    }
}
