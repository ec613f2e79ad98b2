/*
 * Gives the interactor an item, either straight into the save's inventory or by scattering copies
 * on the ground, and then handles the object that was interacted with. The item comes from the
 * serialized Guid, or when that is empty from an InventoryItemComponent on the interacted entity,
 * which also overrides the force flag. Interact runs in a fixed order: resolve the item, check
 * capacity, acquire or drop, record the removal in the save, destroy the entity, and show the
 * optional message prompt. A full inventory stops the whole sequence early, so the entity stays in
 * the world untouched.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;
using Murder;
using Murder.Diagnostics;
using Murder.Attributes;
using Murder.Components;
using Murder.Core.Sounds;
using Murder.Services;
using Murder.StateMachines;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Messages;
using Road.Services;
using System.Collections.Immutable;
using System.Numerics;
using System.Linq;

namespace Road.Interactions;

/// <summary>
/// Configured as an interaction; all settings are readonly and are read only inside Interact.
/// </summary>
public readonly struct AcquireItemInteraction : IInteraction
{
    /// <summary>
    /// Decides if the item will be dropped on the floor, or if the item should be acquired instantly.
    /// </summary>
    public enum DropStyle
    {
        Immediate,
        DropOnFloor
    }

    /// <summary>
    /// Destroys the interacted entity after the item is handled, whether it was added to the
    /// inventory or dropped on the floor.
    /// </summary>
    public readonly bool DestroyOnInteraction = false;

    [SerializeAttribute]
    private readonly DropStyle _style = DropStyle.Immediate;

    /// <summary>
    /// Defines the item to be acquired. If, however, this value is <see cref="Guid.Empty"/>,
    /// then it'll first try to fetch an <see cref="InventoryItemComponent"/> in this very entity, using it.
    /// </summary>
    [GameAssetId<ItemAsset>]
    [Tooltip("If empty, looks for a InventoryItemComponent for guid")]
    public readonly Guid Guid = Guid.Empty;

    /// <summary>
    /// Values below 1 are raised to 1 before use, so 0 or -3 both give one item.
    /// </summary>
    [Tooltip("Quantity of items you will pick up. Minimum of 1.")]
    public readonly int Quantity = 1;

    /// <summary>
    /// Decides if this interaction should remove the object on reload has this item acquired.
    /// </summary>
    [Serialize]
    private readonly bool _removeOnReloadAfterAcquired = false;

    /// <summary>
    /// Decides if this interaction should acquire an item, even if the item has an error regarding its acquire state.
    /// </summary>
    [Serialize]
    [Tooltip("Whether it should force acquiring, even if inventory is full")]
    private readonly bool _forceAcquired = false;

    /// <summary>
    /// Only the Immediate path reads these: SkipNotification clears the notification target,
    /// SkipSound mutes the acquire sound, and the whole set is passed on with the item information.
    /// </summary>
    [Serialize]
    private readonly ItemFoundProperties _flags = ItemFoundProperties.None;

    /// <summary>
    /// When set, a prompt about the acquired item is shown after all other steps.
    /// </summary>
    [Serialize]
    private readonly MessagePromptInfo? _messagePrompt = null;

    public AcquireItemInteraction() { }

    /// <summary>
    /// Quantity, the flags, the force setting and the prompt keep their field defaults here.
    /// </summary>
    public AcquireItemInteraction(bool destroyOnInteraction, DropStyle style, System.Guid guid, bool removeOnReloadAfterAcquired)
    {
        DestroyOnInteraction = destroyOnInteraction;
        _style = style;
        Guid = guid;
        _removeOnReloadAfterAcquired = removeOnReloadAfterAcquired;
    }

    public void Interact(World world, Entity interactor, Entity? interacted)
    {
        // Copied to a local because an InventoryItemComponent on the entity may replace it.
        bool forceAcquired = _forceAcquired;
        System.Guid itemGuid;
        if (Guid == System.Guid.Empty)
        {
            // A null interacted entity also fails this match and takes the error branch.
            if (interacted?.TryGetInventoryItem() is InventoryItemComponent { } inventoryItem)
            {
                // Otherwise, we fetch the inventory item in this very entity
                itemGuid = inventoryItem.Item;
                forceAcquired = inventoryItem.ForceAcquired;
            }
            else
            {
                // Nothing is acquired, destroyed or recorded when the item cannot be resolved.
                GameLogger.Error($"Entity {interacted?.EntityId} is expected to have an InventoryItemComponent");
                return;
            }
        }
        else
        {
            itemGuid = Guid;
        }

        var save = SaveServices.GetOrCreateSave();

        // The capacity check applies only to Immediate, so a DropOnFloor item still drops with a
        // full inventory; returning here also skips the removal record, destruction and prompt.
        if (_style == DropStyle.Immediate && save.IsInventoryFull(itemGuid) && !forceAcquired)
        {
            return;
        }

        int quantity = int.Max(1, Quantity);

        switch (_style)
        {
            case DropStyle.Immediate:
                var info = new ItemServices.AcquiredItemInformation(itemGuid)
                {
                    Quantity = quantity,
                    Target = _flags.HasFlag(ItemFoundProperties.SkipNotification) ? null : interactor,
                    Flags = _flags,
                };
                save.AddItemToInventoryAndNotify(world, info);
                if (!_flags.HasFlag(ItemFoundProperties.SkipSound))
                {
                    SoundServices.Play(LibraryServices.GetSoundDatabase().DefaultAcquireItem);
                }
                break;

            case DropStyle.DropOnFloor:
                // If the asset is not found nothing drops, but the removal, destruction and prompt
                // below still run.
                if (Game.Data.TryGetAsset<ItemAsset>(itemGuid) is ItemAsset asset)
                {
                    var origin = interactor.GetGlobalPosition();
                    // Items start at the interacted entity's edge nearest the interactor, or at
                    // the interactor itself when there is no interacted entity; the interactor's
                    // position is also passed as the origin.
                    var position = interacted is null ? origin : ItemServices.FindEdgeFrom(interacted, origin);
                    world.RunCoroutine(ItemServices.DropItemsWithAngleIteration(world, position, quantity, asset, origin));
                }
                break;
        }

        // Stores the entity's removal in the save so it does not come back on reload.
        if (_removeOnReloadAfterAcquired && interacted is not null)
        {
            save.RecordRemovedEntityFromWorld(world, interacted);
        }

        if (DestroyOnInteraction)
        {
            interacted?.Destroy();
        }

        if (_messagePrompt != null)
        {
            // notify about what the item is doing!
            string prompt;
            // While a unique freeze-world entity exists the prompt only points to the inventory;
            // otherwise it names the key that opens it, TAB on keyboard or START on a controller.
            if (world.TryGetUniqueEntityFreezeWorld() != null)
            {
                prompt = RoadGame.Resources.Tutorial.CheckYourInventoryForMoreInfo;
            }
            else
            {
                string buttonHelper = Game.Input.UsingKeyboard ? "TAB" : "START";
                prompt = RoadGame.Resources.Tutorial.PressKeyForMoreInfo.FormatSafe(buttonHelper);

            }

            UiServices.ShowMessagePrompt(world, _messagePrompt.Value.WithItem(prompt, new RoadSaveData.ItemInfo(itemGuid, Quantity)));
        }
    }

    /// <summary>
    /// Drops one item every 100 ms; each step adds to the throw direction a copy of itself rotated
    /// by 0.1 plus a random value up to 1, so the direction both turns and grows longer from item
    /// to item.
    /// </summary>
    private IEnumerator<Wait> DropItems(World world, Vector2 position, ItemAsset item, int quantity)
    {
        Vector2 direction = Vector2Helper.Up;
        for (int i = 0; i < quantity; i++)
        {
            yield return Wait.ForMs(100);

            ItemServices.Drop(world, position, position + direction, item);
            direction += direction.Rotate(0.1f + Game.Random.NextFloat(0, 1));
        }
    }
}
