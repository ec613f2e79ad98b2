/*
 * Records, per integer key, the day an enemy died, along with the last day the tracker was
 * updated. The tracker is unique and hidden from the editor, so one instance holds the whole map.
 */
using Bang.Components;
using System.Collections.Immutable;
using Murder.Attributes;

namespace Road.Components;

public readonly struct EnemyDeathInfoComponent : IComponent
{
    public int DiedAtDay { get; init; } = 0;

    public EnemyDeathInfoComponent()
    {
    }

    public EnemyDeathInfoComponent(int day)
    {
        DiedAtDay = day;
    }
}

[Unique, HideInEditor]
public readonly struct AllEnemiesDeathTrackerComponent : IComponent
{
    public readonly ImmutableDictionary<int, EnemyDeathInfoComponent> EnemiesDied = ImmutableDictionary<int, EnemyDeathInfoComponent>.Empty;

    public readonly int LastDayTracked = 0;

    public AllEnemiesDeathTrackerComponent()
    {
    }

    public AllEnemiesDeathTrackerComponent(ImmutableDictionary<int, EnemyDeathInfoComponent> enemiesDied, int day)
    {
        // The dictionary and the day are replaced together. Because both the struct and the
        // dictionary are immutable, an update means building a new tracker.
        EnemiesDied = enemiesDied;
        LastDayTracked = day;
    }
}
