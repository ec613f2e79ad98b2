/*
 * Permanently raises inventory capacity in the save data, then shows a bottom UI notification with
 * the same amount.
 */
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.Interactions;
using Murder;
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
using System.Collections.Immutable;
using System.Text.Json.Serialization;

namespace Road.Core;

public readonly struct GainInventorySpace : InstantEffect
{
    public readonly int Amount;

    [JsonConstructor]
    public GainInventorySpace(int amount)
    {
        Amount = amount;
    }

    public void Apply(World world, Entity interacted, RoadSaveData save)
    {
        // The save is changed before the player check. With no player the capacity is still
        // gained, and only the notification is skipped.
        save.AddPermanentInventoryModifier(Amount);
        if (world.TryGetUniqueEntityPlayer() is not Entity en)
        {
            return;
        }
        en.SendBottomUiNotificationMessage(BottomUiNotificationKind.Inventory, Amount);
    }
}
