/*
 * Gives the player a quantity of an item. Apply builds an acquired-item record that targets the
 * unique player and carries the alert style and quantity. It then hands the record to the save
 * data, which adds the item to the inventory and notifies.
 */
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.Interactions;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Save;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Messages;
using Road.Services;
using Road.Systems;
using System;
using System.Collections.Immutable;
using System.Text.Json.Serialization;

namespace Road.Core;

public readonly struct GainItem : InstantEffect
{
    [GameAssetId<ItemAsset>]
    public readonly Guid Item;

    public readonly int Amount;

    public readonly ItemFoundType AlertType;

    [JsonConstructor]
    public GainItem(Guid item, int amount, ItemFoundType alertType)
    {
        Item = item;
        Amount = amount;
        AlertType = alertType;
    }

    public void Apply(World world, Entity interacted, RoadSaveData save)
    {
        // With no player there is no target for the record, so the item is not granted at all.
        if (world.TryGetUniqueEntityPlayer() is not Entity player)
        {
            return;
        }

        var itemFound = new ItemServices.AcquiredItemInformation(Item)
        {
            Target = player,
            Type = AlertType,
            Quantity = Amount
        };

        save.AddItemToInventoryAndNotify(world, itemFound);
    }
}
