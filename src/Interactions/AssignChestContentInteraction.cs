/*
 * Initializes a chest's contents in the save and records how many items it holds in the blackboard
 * fact Fact, overwriting any earlier value.
 */
using System;
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.Interactions;
using Murder.Core.Dialogs;
using Murder.Save;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets.Inventory;
using Road.Core;
using Road.Services;
using Murder.Attributes;

namespace Road.Interactions
{
    public readonly struct AssignChestContentInteraction : IInteraction
    {
        public AssignChestContentInteraction() { }
        public readonly Fact Fact = new Fact();
        
        [GameAssetId<ChestAsset>]
        public readonly Guid Chest = Guid.Empty;

        public void Interact(World world, Entity interactor, Entity interacted)
        {
            // Uses TryGetSave rather than creating a save, so with none loaded nothing happens.
            if(SaveServices.TryGetSave() is not { } save)
            {
                return;
            }

            var itemsInChest = save.FetchAndInitializeChestItems(Chest);

            // A chest yielding three items sets the fact to 3.
            save.BlackboardTracker.SetInt(Fact.Blackboard, Fact.Name, BlackboardActionKind.Set, itemsInChest.Length);
        }
    }
}
