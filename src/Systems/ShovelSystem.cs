/*
 * Keeps one plant-tile preview just in front of the player while a shovel is equipped. The
 * player's PlantTileCandidate component stores the preview's entity id. The preview is created on
 * the first frame and moved to the snapped grid cell the player faces on later frames. When the
 * shovel is unequipped or the faced cell is not grass, the preview is destroyed and the component
 * removed, so a new one is created next time.
 */
using Road.Core;
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder.Assets;
using Murder.Components;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Components.Harvest;
using Road.Services;
using System.Numerics;

namespace Road.Systems
{
    [Filter(typeof(PlayerComponent))]
    class ShovelSystem : IUpdateSystem
    {
        public void Update(Context context)
        {
            Entity? player = context.World.TryGetUniqueEntityPlayer();
            if (player is null)
            {
                return;
            }

            var plantTileCandidateComponent = player.TryGetPlantTileCandidate();

            // The candidate is read before this check, but nothing is done with it when no player
            // entity matches.
            if (!context.HasAnyEntity)
                return;

            RoadLibraryAsset roadLibrary = LibraryServices.GetRoadLibrary();

            if (!player.HasShovelEquipped())
            {
                // Cleanup when the shovel is put away: the preview entity is destroyed and the
                // stored id cleared together.
                if (plantTileCandidateComponent is PlantTileCandidateComponent plantTileCandidateComponentValue)
                {
                    context.World.TryGetEntity(plantTileCandidateComponentValue.EntityId)?.Destroy();
                    player.RemovePlantTileCandidate();
                }

                return;
            }

            // Is there still a tile under here?
            var map = context.World.GetUniqueMap().Map;

            Vector2 playerPosition = player.GetGlobalPosition();
            Vector2 faceDirection = DirectionHelper.ToVector(player.GetFacing().Direction);
            // The point checked lies 0.7 of a cell ahead of the player in the facing direction, so
            // the snapped cell is usually the one the player faces rather than the one it stands
            // on.
            Vector2 positionToCheck = playerPosition + faceDirection * Grid.CellSize * 0.7f;

            Vector2 snapped = ColliderServices.SnapToGrid(positionToCheck);

            // The snapped world position is turned into grid coordinates so the map's floor can be
            // looked up.
            Point pointToCheck = GridHelper.ToGrid(snapped);

            var save = SaveServices.GetOrCreateSave();

            // Only grass can take a plant tile; on any other floor the preview is removed just as
            // when the shovel is unequipped.
            if (map.FloorAt(pointToCheck) != (int)FloorKind.Grass)
            {
                if (plantTileCandidateComponent is PlantTileCandidateComponent plantTileCandidateComponentValue)
                {
                    context.World.TryGetEntity(plantTileCandidateComponentValue.EntityId)?.Destroy();
                    player.RemovePlantTileCandidate();
                }

                return;
            }

            Entity? plantTile;
            // With no candidate yet, a preview is created, its id is stored on the player, and it
            // is given a fade transition.
            if (plantTileCandidateComponent is null)
            {
                // Create a new tile;
                plantTile = AssetServices.TryCreate(context.World, roadLibrary.PlantTilePreview);
                if (plantTile is not null)
                {
                    player.SetPlantTileCandidate(plantTile.EntityId);
                    plantTile.SetFadeTransition(1.5f, 0f, 0.4f);
                }
            }
            else
            {
                int plantTileId = plantTileCandidateComponent.Value.EntityId;
                // A stored id of -1 leaves the preview untouched for this frame.
                if (plantTileId == -1)
                {
                    return;
                }
                plantTile = context.World.TryGetEntity(plantTileId);
            }

            if (plantTile is null)
            {
                // Reached when creation failed or the stored id no longer resolves. The candidate
                // component is left in place, so the lookup is tried again next frame.
                GameLogger.Error($"Unable to find a plant tile prefab.");
                return;
            }

            // Moving the tile changes its PositionComponent, which ShovelCollisionCheckSystem
            // watches on preview tiles to update the tile's animation and alpha.
            plantTile.SetGlobalPosition(snapped);
        }
    }
}
