using Bang.Components;
using Murder;

namespace Road.Components;

/// <summary>
/// Spawns <see cref="EntityToSpawn"/> every <see cref="Cooldown"/> seconds, up to
/// <see cref="MaximumSpawn"/> at once.
/// </summary>
public readonly struct SpawnerComponent : IComponent
{
    public readonly Guid EntityToSpawn = Guid.Empty;
    public readonly int MaximumSpawn = 1;
    public readonly float Cooldown = 1;

    /// <summary>
    /// Game time of the next spawn; negative when stopped.
    /// </summary>
    public readonly float NextSpawn = -1;

    public SpawnerComponent() { }

    private SpawnerComponent(SpawnerComponent other, float nextSpawn)
    {
        EntityToSpawn = other.EntityToSpawn;
        MaximumSpawn = other.MaximumSpawn;
        Cooldown = other.Cooldown;
        NextSpawn = nextSpawn;
    }

    /// <summary>
    /// Schedules the next spawn <see cref="Cooldown"/> seconds from now.
    /// </summary>
    public SpawnerComponent Spawn() => new(this, Game.Now + Cooldown);

    public SpawnerComponent StopSpawn() => new(this, -1);
}
