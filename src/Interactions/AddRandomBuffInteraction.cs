/*
 * Grants the unique player entity one buff picked at random from Buffs; the static AddRandom does
 * the picking and can be called with any list of buff ids.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Murder;
using Murder.Save;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Services;
using System;
using System.Collections.Immutable;
using Murder.Attributes;

namespace Road.Interactions
{
    public readonly struct AddRandomBuffInteraction : IInteraction
    {
        public AddRandomBuffInteraction() { }
        public void Interact(World world, Entity interactor, Entity interacted)
        {
            AddRandom(world, Buffs);
        }

        public static void AddRandom(World world, ImmutableArray<Guid> any)
        {
            if (any.Length == 0)
            {
                return; // Nothing to select
            }

            // The upper bound of Next is exclusive, so with three buffs chosen is 0, 1 or 2 and
            // any[chosen] stays in range.
            int chosen = Game.Random.Next(0, any.Length);
            // The buff goes to the player entity found in the world, not to the interactor.
            SaveServices.GetOrCreateSave().AddBuff(world, world.TryGetUniqueEntityPlayer(), any[chosen]);
        }

        [GameAssetId<BuffAsset>]
        public readonly ImmutableArray<Guid> Buffs = ImmutableArray<Guid>.Empty;
    }
}
