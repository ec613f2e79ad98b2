/*
 * Reacts when a preview tile's collision cache or position changes. It scans what the tile
 * overlaps, ignoring the player and the player's children. The first qualifying entity found in
 * the cache decides the result. A blocking entity on collider layer flag 1 or 4 marks the tile
 * blocked and shows "not-allowed" at alpha 0.35. A self-destroying plant tile shows "remove".
 * Anything else shows "select", and both of those restore alpha 0.4 if the tile was blocked.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder.Components;
using Murder.Core;
using Murder.Services;
using Road.Components;
using Road.Components.Harvest;
using System.Collections.Immutable;
using System.Numerics;

namespace Road.Systems
{
    /// <summary>
    /// This will update the animation and alpha of the preview tile based on what it collides with.
    /// </summary>
    [Filter(typeof(IsPreviewTileComponent))]
    [Watch(typeof(CollisionCacheComponent), typeof(PositionComponent))]
    class ShovelCollisionCheckSystem : IReactiveSystem
    {
        /// <summary>
        /// A newly added tile is evaluated the same way as a changed one, so it gets a state
        /// straight away.
        /// </summary>
        public void OnAdded(World world, ImmutableArray<Entity> entities) => OnModified(world, entities);

        public void OnModified(World world, ImmutableArray<Entity> entities)
        {
            Entity? player = world.TryGetUniqueEntityPlayer();
            // Without a player, none of the tiles are updated in this notification.
            if (player is null)
            {
                return;
            }

            foreach (Entity entity in entities)
            {
                CheckCollisions(world, player, entity);
            }
        }

        public void OnRemoved(World world, ImmutableArray<Entity> entities)
        {
        }

        private static void CheckCollisions(World world, Entity player, Entity tile)
        {
            // If this has not been removed the PreviewTileComponent from this tile, end the check.
            if (!tile.HasIsPreviewTile())
            {
                // The tile may have lost its preview component between the change and this
                // notification.
                return;
            }

            bool requireDestroy = false;
            bool buildingBlocked = false;

            if (tile.TryGetCollisionCache() is CollisionCacheComponent cache)
            {
                // Both matches break, so only the first qualifying entity in the cache counts. A
                // blocker listed after a plant tile is never seen.
                foreach (int id in cache.CollidingWith)
                {
                    if (id != player.EntityId)
                    {
                        var collidingWithEntity = world.TryGetEntity(id);
                        // Entities parented to the player are skipped, along with the player
                        // itself and ids that no longer resolve.
                        if (collidingWithEntity is not null &&
                            collidingWithEntity.Parent != player.EntityId &&
                            collidingWithEntity.TryGetAffectBuildings() is AffectBuildingsComponent affectBuildings)
                        {
                            if (affectBuildings.Mode == AffectBuildingsMode.Block &&
                                collidingWithEntity.TryGetCollider() is ColliderComponent collider &&
                                (collider.Layer.HasFlag(1) || collider.Layer.HasFlag(4)))
                            {
                                buildingBlocked = true;
                                break;
                            }

                            if (affectBuildings.Mode == AffectBuildingsMode.DestroySelf)
                            {
                                if (collidingWithEntity.HasIsPlantTile())
                                {
                                    requireDestroy = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            if (buildingBlocked)
            {
                // The blocked state, animation and alpha are applied only on the transition into
                // blocked, so they are not replayed on every later change.
                if (!tile.HasIsBuildingBlocked())
                {
                    tile.SetIsBuildingBlocked();
                    tile.PlaySpriteAnimation("not-allowed");
                    tile.SetAlpha(0.35f);
                }
            }
            else if (requireDestroy)
            {
                // Show it to be removed.
                if (tile.HasIsBuildingBlocked())
                {
                    // Leaving the blocked state restores the alpha used by the normal preview.
                    tile.RemoveIsBuildingBlocked();
                    tile.SetAlpha(0.4f);
                }

                // Unlike the blocked case, this animation is played on every evaluation.
                tile.PlaySpriteAnimation("remove");
            }
            else
            {
                if (tile.HasIsBuildingBlocked())
                {
                    tile.RemoveIsBuildingBlocked();
                    tile.SetAlpha(0.4f);
                }

                // Default when nothing relevant is overlapped: the tile is shown as a valid
                // selection.
                tile.PlaySpriteAnimation("select");
            }
        }
    }
}
