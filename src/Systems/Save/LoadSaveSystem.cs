/*
 * At startup, destroys the entities that the save lists for this world's Guid. Each saved instance
 * id is mapped to a live entity id through the instance lookup component. It stops early when
 * there is no lookup entity, no save, or when SaveServices reports the world as already persisted.
 */
using System;
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Attributes;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Services;
using Road.Assets;
using Road.Services;

namespace Road.Systems.Save
{
    [Filter(typeof(InstanceToEntityLookupComponent))]
    internal class LoadSaveSystem : IStartupSystem
    {
        public void Start(Context context)
        {
            if (context.Entities.Length == 0)
            {
                return;
            }
          
            Guid guid = context.World.Guid();
          
            var saveData = SaveServices.TryGetSave();
            if (saveData is null)
            {
                return;
            }
          
            // Worlds that SaveServices reports as persisted are skipped.
            if (SaveServices.IsWorldPersisted(context.World)) 
            {
                return;
            }

            var index = context.Entity.GetInstanceToEntityLookup().InstancesToEntities;
          
            if (saveData.TryGetEntitiesToDestroyOnSave(guid, out var entitiesToDestroy))
            {
                foreach (var instance in entitiesToDestroy)
                {
                    // Instances missing from the lookup, or whose entity no longer exists, are
                    // skipped.
                    if (index.TryGetValue(instance, out int value))
                    {
                        context.World.TryGetEntity(value)?.Destroy();
                    }
                }
            }
        }
    }
}
