/*
 * Records each listed world as a fast-travel destination through SaveServices, then destroys the
 * interacted entity.
 */
using Bang.Interactions;

using System;
using System.Collections.Immutable;

using Bang;
using Bang.Entities;

using Murder.Attributes;
using Murder.Assets;

using Road.Services;

namespace Road.Interactions
{
    public readonly struct EnableFastTravelInteraction : IInteraction
    {
        [GameAssetId(typeof(WorldAsset))]
        public readonly ImmutableArray<Guid> Targets = ImmutableArray<Guid>.Empty;

        public EnableFastTravelInteraction() { }

        public void Interact(World world, Entity interactor, Entity? interacted)
        {
            foreach (Guid target in Targets)
            {
                SaveServices.EnableFastTravel(target);
            }
            // Destruction happens even when Targets is empty. A null interacted is skipped.
            interacted?.Destroy();
        }
    }
}
