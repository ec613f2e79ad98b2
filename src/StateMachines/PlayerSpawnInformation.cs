/*
 * Holds the target entity, start position and optional cutscene for a player spawn.
 */
using System.Numerics;
using Bang.Entities;

namespace Road.StateMachines;

public readonly record struct PlayerSpawnInformation(Entity Target, Vector2 Start, Entity Cutscene = null)
{
    public const string SpawnAnchorId = "SpawnPosition";
}
