/*
 * At startup, destroys every entity carrying enemy death info once at least two save days have
 * passed since that enemy died.
 */
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Assets;
using Murder.Diagnostics;
using Road.Components;
using Road.Services;

namespace Road.Systems;

[Filter(typeof(EnemyDeathInfoComponent))]
public class CorpseCleanupSystem : IStartupSystem
{
    public void Start(Context context)
    {
        // NOTE: This needs to be on par with the time in EnemyRespawnerInitializerSystem
        const int daysUntilWeCanDelete = 2;

        var save = SaveServices.GetOrCreateSave();
        foreach (var corpse in context.Entities)
        {
            // For example, an enemy that died on day 3 is removed on day 5, because 5 - 3 = 2; on
            // day 4 it stays.
            if (corpse.GetEnemyDeathInfo() is { } info && save.Time.Day - info.DiedAtDay >= daysUntilWeCanDelete)
            {
                // Remove corpse
                corpse.Destroy();
            }
        }
    }
}
