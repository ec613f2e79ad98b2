/*
 * Spawns Count copies of a prefab near the interacted entity and sets each copy's faction. One
 * random offset on a circle's edge, scaled by the grid cell size, is chosen per interaction. Every
 * copy therefore searches for a free spot from the same start and end points.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Murder.Assets;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using System.Numerics;
using Bang.Components;
using Murder.Core;
using Murder.Core.Geometry;
using Murder;
using Road.Core;
using Murder.Attributes;

namespace Road.Interactions;


public readonly struct SpawnInteraction : IInteraction
{
    public readonly int Count = 1;

    [GameAssetId(typeof(PrefabAsset), false)]
    public readonly Guid EntityToSpawn = Guid.Empty;

    public readonly Factions Faction = Factions.Enemies;

    public SpawnInteraction() { }

    public void Interact(World world, Entity interactor, Entity? interacted)
    {
        if (interacted is null)
        {
            GameLogger.Error("Spawned without an interacted entity.");
            return;
        }

        Vector2 spawnPoint = interacted.GetGlobalPosition();
        Vector2 randomOffset = Calculator.RandomPointInCircleEdge() * Grid.CellSize;

        for (int i = 0; i < Count; i++)
        {
            // Prefabs that fail to create are skipped, so fewer than Count entities may appear.
            Entity? createdEntity = AssetServices.TryCreate(world, EntityToSpawn);
            if (createdEntity is not null)
            {
                // If the search finds no free spot that avoids agents, colliders and tiles,
                // nextPosition stays at zero and the entity is placed at the world origin.
                Vector2 nextPosition =  Point.Zero;
                if (PhysicsServices.FindNextAvailablePosition(
                    world, createdEntity, spawnPoint, spawnPoint + randomOffset, 25, 
                    PhysicsServices.NextAvailablePositionFlags.AvoidCollisionWithAgents | 
                    PhysicsServices.NextAvailablePositionFlags.AvoidCollisionWithColliders | 
                    PhysicsServices.NextAvailablePositionFlags.AvoidCollisionWithTiles) is Vector2 availablePoint)
                {
                    nextPosition = availablePoint;
                }

                createdEntity.SetPosition(nextPosition);
                createdEntity.SetFaction(Faction);
            }
        }
    }
}
