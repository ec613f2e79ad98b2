/*
 * Helpers that AI code uses to pick targets and react to threats. They cover nearest-entity
 * searches (optionally capped by distance and by line of sight), faction filters that lazily yield
 * enemies from the world, lookup of a master by id, an alert broadcast that uses the quadtree, and
 * a stun roll that respects resistance. Every method is static and takes the world or the entities
 * as arguments. The only shared state is the scratch list used by Alert, which is cleared at the
 * start of each call and holds valid results only until the next call.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Murder;
using Murder.Components;
using Murder.Core.Geometry;
using Murder.Core.Physics;
using Murder.Services;
using Murder.Utilities;
using Road.Components;
using Road.Core;
using Road.Messages;
using System.Collections.Generic;
using System.Numerics;
using Road.Components.Ai;

namespace Road.Services;

 internal static class AiServices
{
     /// <summary>
     /// Scratch buffer filled by the quadtree query in Alert and reused across calls rather than
     /// allocated on each one.
     /// </summary>
     private static readonly List<NodeInfo<Entity>> _collisionsTemp = [];
     
     /// <summary>
     /// Returns the player's entity id, or null when TryGetUniqueEntityPlayer finds no player.
     /// </summary>
     public static int? TryFindPlayer(World world)
    {
        return world.TryGetUniqueEntityPlayer()?.EntityId;
    }

    /// <summary>
    /// Compares squared distances, which keep the same order as real distances without a square
    /// root. On a tie the first entity seen wins, and inactive entities are skipped. Returns null
    /// for an empty sequence or when no entity is active.
    /// </summary>
    public static Entity? TryFindNearest(Vector2 position, IEnumerable<Entity> entities)
    {
        float closest = float.MaxValue;
        Entity? result = null;

        foreach (Entity e in entities)
        {
            if (e.IsActive)
            {
                Vector2 diff = e.GetGlobalPosition() - position;
                float dist = diff.LengthSquared();
                if (dist < closest)
                {
                    closest = dist;
                    result = e;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Uses the same squared-distance search but keeps only entities strictly closer than
    /// maxDistance, compared as its square (10 becomes 100). This overload does not check IsActive.
    /// </summary>
    public static Entity? TryFindNearest(Vector2 position, float maxDistance, IEnumerable<Entity> entities)
    {
        float closest = float.MaxValue;
        Entity? result = null;

        float maxDistanceSquared = maxDistance * maxDistance;
        foreach (Entity e in entities)
        {
            Vector2 diff = e.GetGlobalPosition() - position;
            float dist = diff.LengthSquared();
            
            if (dist < maxDistanceSquared && dist < closest)
            {
                closest = dist;
                result = e;
            }
        }

        if (result is not null)
        {
            return result;
        }

        return null;
    }

    public static Entity? TryFindNearestWithSight(World world, Vector2 position, float maxDistance, IEnumerable<Entity> entities, int sightMask)
    {
        float closest = float.MaxValue;
        Entity? result = null;

        float maxDistanceSquared = maxDistance * maxDistance;
        foreach (Entity e in entities)
        {
            if (e.IsActive)
            {
                Vector2 pointTo = e.GetGlobalPosition();
                Vector2 diff = pointTo - position;
                float dist = diff.LengthSquared();

                // The && chain stops at the first false, so the line-of-sight query only runs for
                // candidates that are in range and nearer than the current best.
                if (dist < maxDistanceSquared && dist < closest && PhysicsServices.HasLineOfSight(world, position, pointTo, sightMask))
                {
                    closest = dist;
                    result = e;
                }
            }
        }

        if (result is not null)
        {
            return result;
        }

        return null;
    }

    internal static IEnumerable<Entity> FilterEnemiesWithComponent<T>(World world, Factions faction)
    {
        // An entity counts as an enemy when its faction has any flag that is not in ours, because
        // Enum.HasFlag is true only if every bit of otherFaction is also set in faction. The
        // entity must also carry a ThreatComponent and T.
        foreach (Entity e in world.GetEntitiesWith(typeof(FactionComponent), typeof(ThreatComponent), typeof(T)))
        {
            Factions otherFaction = e.GetFaction().Faction;
            if (!faction.HasFlag(otherFaction))
            {
                yield return e;
            }
        }
    }

    internal static IEnumerable<Entity> FilterEnemiesWithoutComponent<T>(World world, Factions faction)
        where T : IComponent
    {
        foreach (Entity e in world.GetEntitiesWith(typeof(FactionComponent), typeof(ThreatComponent)))
        {
            // Follows the same enemy rule as FilterEnemiesWithComponent, except that entities that
            // have T are excluded.
            if (e.HasComponent<T>())
            {
                continue;
            }
            Factions otherFaction = e.GetFaction().Faction;
            if (!faction.HasFlag(otherFaction))
            {
                yield return e;
            }
        }
    }

    internal static IEnumerable<Entity> FilterEnemies(World world, Factions faction)
    {
        foreach (Entity e in world.GetEntitiesWith(typeof(FactionComponent), typeof(ThreatComponent)))
        {
            Factions otherFaction = e.GetFaction().Faction;
            if (!faction.HasFlag(otherFaction))
            {
                yield return e;
            }
        }
    }

    /// <summary>
    /// Returns the id of the first entity whose AiMasterComponent Id matches, or -1 when none does.
    /// </summary>
    public static int FindMaster(World world, int id)
    {
        foreach (Entity e in world.GetEntitiesWith(typeof(AiMasterComponent)))
        {
            if (e.GetAiMaster().Id == id)
            {
                return e.EntityId;
            }
        }

        return -1;
    }

    /// <summary>
    /// Check who can be alerted and alert them
    /// </summary>
    internal static void Alert(World world, Vector2 myPosition, int range, int attacker)
    {
        _collisionsTemp.Clear();

        var quadTree = Quadtree.GetOrCreateUnique(world);
        float rangeSquared = range * range;
        // The quadtree query is a square broad phase of side 2 * range centred on myPosition. The
        // squared-distance test below trims it to a circle: with range 5, an entity offset by (4,
        // 4) is inside the square but is rejected because 32 is not below 25.
        quadTree.GetCollisionEntitiesAt(new Rectangle(myPosition.X - range, myPosition.Y - range, range * 2, range * 2), _collisionsTemp);
        
        foreach (NodeInfo<Entity> col in _collisionsTemp)
        {
            if (col.EntityInfo.IsActive && col.EntityInfo.HasCanBeAlerted())
            {
                if ((col.EntityInfo.GetGlobalPosition() - myPosition).LengthSquared() < rangeSquared)
                {
                    // Each alerted entity is told the current time and the attacker's id.
                    col.EntityInfo.SendAttackedByMessage(Game.Now, attacker);
                }
            }
        }
    }

    internal static bool TryToStun(Entity entity, StunMessage stun, float stunChance, float stunDuration)
    {
        // If it's resisting

        if (!stun.PierceResistance)
        {
            // A resistance whose end time is still after Game.Now blocks the stun. This check is
            // skipped when the stun pierces resistance.
            if (entity.TryGetStunResistance() is StunResistanceComponent resistance && resistance.ResistanceEnd > Game.Now)
            {
                return false;
            }
        }

        // Try to stun
        if (stun.PierceResistance || Game.Random.TryWithChanceOf(stunChance))
        {
            // A piercing stun always lands without rolling stunChance. The resistance window ends
            // when the stun ends, so a later non-piercing stun cannot land until this one is over.
            entity.SetStun(Game.Now, Game.Now + stunDuration);
            entity.SetStunResistance(Game.Now + stunDuration);
            return true;
        }

        return false;
    }

    public static Entity? GetValidTarget(World world, int target)
    {
        // Returns null when the id no longer resolves to an entity or when that entity is
        // inactive.
        Entity? t = world.TryGetEntity(target);
        if (t != null && t.IsActive)
        {
            return t;
        }
        return null;
    }
}
