using Bang.Components;
using Road.Core;

namespace Road.Components;

/// <summary>
/// Spawns <see cref="EntityToSpawn"/> every <see cref="Cooldown"/> of in-game time, up to
/// <see cref="MaximumSpawn"/> at once.
/// </summary>
public readonly struct SpawnerOnDayTimeComponent : IComponent
{
    public readonly Guid EntityToSpawn = Guid.Empty;
    public readonly int MaximumSpawn = 1;

    /// <summary>
    /// In-game time between spawns, in days.
    /// </summary>
    public readonly float Cooldown = 0.05f;

    /// <summary>
    /// In-game time of the next spawn; negative when stopped.
    /// </summary>
    public readonly float NextSpawn = -1;

    public SpawnerOnDayTimeComponent() { }

    private SpawnerOnDayTimeComponent(SpawnerOnDayTimeComponent other, float nextSpawn)
    {
        EntityToSpawn = other.EntityToSpawn;
        MaximumSpawn = other.MaximumSpawn;
        Cooldown = other.Cooldown;
        NextSpawn = nextSpawn;
    }

    /// <summary>
    /// Schedules the next spawn <see cref="Cooldown"/> after <paramref name="now"/>.
    /// </summary>
    public SpawnerOnDayTimeComponent Spawn(DayTime now) => new(this, now.Total + Cooldown);

    public SpawnerOnDayTimeComponent StopSpawn() => new(this, -1);
}
