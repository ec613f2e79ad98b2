using Bang;
using Bang.Entities;
using Bang.Interactions;
using Murder.Assets;
using Murder.Core;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Core.Inventory;
using Road.Services;
using System.Numerics;

namespace Road.Interactions;

/// <summary>
/// Collects a finished processing item: drops what it made towards its drop direction, grants its
/// experience, runs its completion interactions and then replaces the station with its idle prefab
/// (or just clears the processing state).
/// </summary>
public readonly struct ItemProcessingCompleteInteraction : IInteraction
{
    public void Interact(World world, Entity interactor, Entity? interacted)
    {
        if (interacted?.TryGetProcessingItem() is not ProcessingItemComponent processing)
        {
            return;
        }

        // Not done yet: nothing to collect. Crops ripen by days (see CropHarvestManagerSystem), not
        // by time slots.
        if (!interacted.HasCrop() && processing.CalculateRemainingTime(SaveServices.GetOrCreateSave().TimeInSlots) > 0)
        {
            return;
        }

        Vector2 from = interacted.GetGlobalPosition();
        foreach (ItemStack stack in processing.ItemsToSpawn)
        {
            if (stack.Item.TryAsset is not ItemAsset item)
            {
                continue;
            }

            for (int i = 0; i < stack.Quantity; i++)
            {
                Vector2 to = from + (processing.DropDirection + Calculator.RandomPointInCircleEdge() * 0.5f) * Grid.HalfCellSize;
                ItemServices.Drop(world, from, to, item);
            }
        }

        if (!processing.Experience.Empty)
        {
            SaveServices.GainExperience(world, interactor, processing.Experience.Trace, processing.Experience.Amount);
        }

        processing.InteractOnComplete?.Interact(world, interactor, interacted);

        if (processing.ReplaceWhenDone.HasValue)
        {
            AssetServices.ReplaceEntity(world, interacted, processing.ReplaceWhenDone.Guid);
            return;
        }

        interacted.RemoveProcessingItem();
        interacted.RemoveProcessingItemSounds();
        interacted.RemoveInteractOnButtonPress();
    }
}
