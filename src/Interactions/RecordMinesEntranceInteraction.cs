/*
 * Adds each listed world id to the save's UnlockedMines collection. The interactor and interacted
 * are not used.
 */
using Bang.Interactions;

using System;
using System.Collections.Immutable;

using Bang;
using Bang.Entities;

using Murder.Assets;
using Murder.Attributes;

using Road.Services;

namespace Road.Interactions
{
    /// <summary>
    /// Assigns a mine as being 'unlocked', meaning it won't appear red anymore.
    /// </summary>
    public readonly struct RecordMinesEntranceInteraction : IInteraction
    {
        [GameAssetId<WorldAsset>]
        public readonly ImmutableArray<Guid> Worlds = ImmutableArray<Guid>.Empty;

        public RecordMinesEntranceInteraction() { }

        public void Interact(World world, Entity interactor, Entity? interacted)
        {
            // The save is fetched once and reused for every id. Whether adding an id that is
            // already present creates a duplicate depends on the UnlockedMines collection type.
            var save = SaveServices.GetOrCreateSave();
            foreach (var world_guid in Worlds)
            {
                save.UnlockedMines.Add(world_guid);
            }
        }
    }
}
