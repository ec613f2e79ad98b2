/*
 * Tracks respawnable enemies. A unique, hidden tracker maps integer keys to identifiers holding an
 * id, a position, a prefab guid, an entity id and an optional respawn cap. EnemyIdComponent tags
 * an entity with its id and is kept when the entity is replaced.
 * MaximumNumberOfRespawnsForEnemyComponent holds a cap that stays zero when built with new().
 */
using Bang.Components;
using System.Collections.Immutable;
using System.Numerics;
using Bang;
using Murder.Attributes;
using System;
using Bang.Systems;
using Murder.Components;
using Murder.Helpers;
using Murder.Utilities.Attributes;

namespace Road.Components;

[Unique, HideInEditor]
/// <summary>
/// Keeps the enemies that are active
/// </summary>
public readonly struct AllEnemiesRespawnerTrackerComponent : IComponent
{
    public readonly ImmutableDictionary<int, RespawnableEnemyIdentifier> Enemies = ImmutableDictionary<int, RespawnableEnemyIdentifier>.Empty;

    public AllEnemiesRespawnerTrackerComponent()
    {
        Enemies = ImmutableDictionary<int, RespawnableEnemyIdentifier>.Empty;
    }

    /// <summary>
    /// Stores the given dictionary as is; any change means building a new tracker.
    /// </summary>
    public AllEnemiesRespawnerTrackerComponent(ImmutableDictionary<int, RespawnableEnemyIdentifier> enemies)
    {
        Enemies = enemies;
    }
}

/// <summary>
/// Indicates the id that the enemy will respawn
/// </summary>
[HideInEditor, KeepOnReplace]
public readonly struct EnemyIdComponent : IComponent
{
    public readonly int Id = 0;

    public EnemyIdComponent()
    { }
    public EnemyIdComponent(int id)
    {
        Id = id;
    }
}

/// <summary>
/// Maximum number of times this enemy can respawn
/// </summary>
public readonly struct MaximumNumberOfRespawnsForEnemyComponent : IComponent
{
    public readonly int Maximum = 0;

    public MaximumNumberOfRespawnsForEnemyComponent()
    { }
}

public readonly struct RespawnableEnemyIdentifier
{
    public readonly int Id;
    public readonly Vector2 Position;
    public System.Guid Prefab { get; init; }
    public int EntityId { get; init; }
    public int? MaxRespawn { get; init; }

    /// <summary>
    /// Sets only Id and Position. Prefab, EntityId and MaxRespawn keep their defaults, with
    /// MaxRespawn null, unless an object initializer sets them.
    /// </summary>
    public RespawnableEnemyIdentifier()
    {
        Id = 0;
        Position = Vector2.Zero;
    }
    public RespawnableEnemyIdentifier(int id, Vector2 position, System.Guid prefab)
    {
        Id = id;
        Position = position;
        Prefab = prefab;
    }
}
