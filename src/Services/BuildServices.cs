/*
 * Decides what happens to entities that overlap a building spot: some are destroyed and some are
 * made to harvest themselves. Both clearing paths use CanDestroyEntityToBuild. The shovel path
 * also checks CanHarvestToBuild and reports whether the spot can still grow.
 */
using Bang.Components;
using Murder;
using Bang;
using Bang.Entities;
using Murder.Components;
using Murder.Core;
using Murder.Core.Physics;
using Murder.Utilities;
using Road.Components;
using Road.Core;
using Road.Messages;
using System.Collections.Generic;

namespace Road.Services;

internal static class BuildServices
{
    /// <summary>
    /// All of these must hold: the entity has a collider, AffectBuildings is in DestroySelf mode,
    /// the collider layer has flag 1 or flag 4, and any harvest state it has is Empty.
    /// </summary>
    public static bool CanDestroyEntityToBuild(Entity e)
    {
        if (e.TryGetCollider() is not ColliderComponent collider)
            return false;

        if (e.TryGetAffectBuildings() is not AffectBuildingsComponent affect || affect.Mode != AffectBuildingsMode.DestroySelf)
        {
            return false;
        }

        if (!collider.Layer.HasFlag(1) && !collider.Layer.HasFlag(4))
        {
            return false;
        }

        if (e.TryGetHarvestState() is HarvestStateComponent harvest && harvest.State != HarvestState.Empty)
        {
            return false;
        }

        return true;
    }

    public static bool CanHarvestToBuild(Entity e)
    {
        if (e.TryGetAffectBuildings() is AffectBuildingsComponent affect && affect.Mode == AffectBuildingsMode.HarvestSelf)
        {
            return true;
        }

        return false;
    }

    public static bool DestroyCollidingEntitiesWithShovel(World world, Entity target)
    {
        // Becomes false when a destroyed entity was a plant tile or when a harvestable entity was
        // hit, which tells the caller the spot is not free to grow.
        bool canGrow = true;
        if (target.TryGetCollisionCache() is CollisionCacheComponent cache)
        {
            foreach (int collision in cache.CollidingWith)
            {
                Entity? colliding = world.TryGetEntity(collision);
                if (colliding != null)
                {
                    if (CanDestroyEntityToBuild(colliding))
                    {
                        if (colliding.HasIsPlantTile())
                        {
                            canGrow = false;
                        }

                        colliding?.Destroy();
                    }
                    else if (CanHarvestToBuild(colliding))
                    {
                        Entity player = world.GetUniqueEntityPlayer();
                        Entity? interaction = colliding.TryFetchChild("interaction");
                        // Harvesting is triggered by sending one point of damage from the player
                        // to the entity's child named interaction. If that child is absent, no
                        // message is sent, but canGrow still turns false.
                        interaction?.SendDamageReceivedMessage(player.EntityId, interaction.EntityId, player.GetPosition().ToVector2(), new DamageInfo(1));
                        canGrow = false;
                    }
                }
            }
        }

        return canGrow;
    }

    /// <summary>
    /// Works on quadtree results. Entities that fail CanDestroyEntityToBuild are left alone, and
    /// harvestable entities are not touched here.
    /// </summary>
    public static void DestroyCollidingEntities(List<NodeInfo<Entity>> collidingEntities)
    {
        foreach (NodeInfo<Entity> col in collidingEntities)
        {
            if (CanDestroyEntityToBuild(col.EntityInfo))
            {
                col.EntityInfo.Destroy();
            }
        }
    }
}
