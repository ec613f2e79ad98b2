/*
 * On a world's first load, converts each entity's editor-authored tracker list into the runtime
 * TrackItemsNearbyComponent, including entities that are deactivated. Entries are split by whether
 * they name a specific item and by direction. Entries for specific items go into dictionaries
 * keyed by the item Guid, and the rest go into lists that match any item. The editor component is
 * always removed, and the runtime one is set only when at least one entry exists.
 */
using Bang.Entities;
using Bang.Interactions;
using Murder;
using Murder.Components;
using Murder.Core;
using Murder.Diagnostics;
using Murder.Data;
using Bang.Components;
using Bang;
using Road.Components;
using Murder.Utilities;
using Microsoft.Xna.Framework;
using System.Collections.Immutable;
using Murder.Services;
using Murder.Save;
using Murder.Assets;
using Bang.Systems;
using System;

namespace Road.Data;

public class NeverwayWorldProcessor : WorldProcessor
{
    protected override void PostProcessEntitiesFirstTimeImpl(World world, Dictionary<Guid, int> instancesToEntities)
    {
        // Fix components that are promoted to "finalized".
        foreach (Entity e in world.GetActivatedAndDeactivatedEntitiesWith(typeof(TrackItemsNearbyEditorComponent)))
        {
            // Read before the removal, because the editor component is dropped even when nothing
            // replaces it.
            ImmutableArray<TrackItemEnteredInfo> previous = e.GetTrackItemsNearbyEditor().Trackers;
            e.RemoveTrackItemsNearbyEditor();

            var onEnterItems = ImmutableDictionary.CreateBuilder<Guid, TrackItemEnteredInfo>();
            var onExitItems = ImmutableDictionary.CreateBuilder<Guid, TrackItemEnteredInfo>();
            var anyOnEnter = ImmutableArray.CreateBuilder<TrackItemEnteredInfo>();
            var anyOnExit = ImmutableArray.CreateBuilder<TrackItemEnteredInfo>();

            // Enter goes to the enter collections; every other direction is treated as exit.
            foreach (var item in previous)
            {
                if (item.Item != null)
                {
                    if (item.Direction == Murder.Utilities.CollisionDirection.Enter)
                    {
                        // Keyed by item, so two entries for the same item and direction keep only
                        // the later one.
                        onEnterItems[item.Item!.Value] = item;
                    }
                    else
                    {
                        onExitItems[item.Item!.Value] = item;
                    }
                }
                else
                {
                    if (item.Direction == Murder.Utilities.CollisionDirection.Enter)
                    {
                        anyOnEnter.Add(item);
                    }
                    else
                    {
                        anyOnExit.Add(item);
                    }
                }
            }

            // An editor component with no entries only gets removed and receives no runtime
            // component.
            if (onEnterItems.Count != 0 || onExitItems.Count != 0 || anyOnEnter.Count != 0 || anyOnExit.Count != 0)
            {
                // Empty per-item maps stay as empty dictionaries, while empty any-item lists
                // become null.
                var component = new TrackItemsNearbyComponent()
                {
                    OnEnter = onEnterItems.ToImmutable(),
                    OnExit = onExitItems.ToImmutable(),
                    AnyOnEnter = anyOnEnter.Count == 0 ? null : anyOnEnter.ToImmutable(),
                    AnyOnExit = anyOnExit.Count == 0 ? null : anyOnExit.ToImmutable()
                };

                e.SetTrackItemsNearby(component);
            }
        }
    }
}
