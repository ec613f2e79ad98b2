/*
 * Quest completion check that passes when any entity with a chosen component type lies within
 * MinimumRadius of the target NPC's entity. IsComplete finds that entity, then scans every entity
 * with the component and compares squared distances, so no square root is taken. OnComplete does
 * no work and reports success.
 */
using Bang;
using Bang.Components;
using Murder.Attributes;
using Murder.Utilities;
using Road.Core;
using Road.Core.Npcs;
using Road.Services;
using System.Numerics;
using Murder.Core;
using Murder.Diagnostics;

namespace Road.Quests;

public readonly struct IsEntityWithComponentNearbyQuestComplete : IOnQuestComplete
{
    [TypeOf(typeof(IComponent))]
    [Default("Find entities with...")]
    public readonly Type? Type;

    /// <summary>
    /// Defaults to one grid cell and is compared against global positions.
    /// </summary>
    public readonly int MinimumRadius = Grid.CellSize;

    public IsEntityWithComponentNearbyQuestComplete()
    {
        Type = null;
    }

    public bool IsComplete(World world, NpcId target)
    {
        // With no component type chosen, the quest can never complete.
        if (Type == null)
        {
            return false;
        }

        var entity = NpcServices.FindEntityWithNpcId(world, target);
        if (entity == null)
        {
            GameLogger.Error("Unable to find the actor for the quest.");
            return false;
        }

        Vector2 position = entity.GetGlobalPosition();
        var entities = world.GetEntitiesWith(Type);
        foreach (var e in entities)
        {
            // If the NPC's own entity has the component, it matches at distance zero. With a
            // radius of 16, an entity offset by 10 and 12 has a squared distance of 244, which is
            // not above 256, so it counts.
            if ((position - e.GetGlobalPosition()).LengthSquared() <= MinimumRadius * MinimumRadius)
            {
                return true;
            }
        }
        return false;
    }

    public bool OnComplete(World world, NpcId target)
    {
        return true;
    }
}
