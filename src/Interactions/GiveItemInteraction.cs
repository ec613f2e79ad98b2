/*
 * Shows a give-message prompt naming the NPC, item and quantity, and removes the item from the
 * save when asked to.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Murder.Attributes;
using Road.Assets;
using Road.Core;
using Road.Services;

namespace Road.Interactions;

public readonly struct GiveItemInteraction : IInteraction
{
    [Serialize]
    private readonly NpcId? _id;

    [GameAssetId<ItemAsset>]
    public readonly Guid Guid = Guid.Empty;

    [Tooltip("Quantity of items you will pick up. Minimum of 1.")]
    public readonly int Quantity = 1;

    public GiveItemInteraction() { }

    public void Interact(World world, Entity interactor, Entity interacted)
    {
        Trigger(world, _id, Guid, Quantity, consumeItem: true);
    }

    /// <summary>
    /// consumeItem controls only the removal; the prompt is shown in every case. A null id falls
    /// back to the default NpcId value.
    /// </summary>
    public static void Trigger(World world, NpcId? id, Guid item, int quantity, bool consumeItem)
    {
        var save = SaveServices.GetOrCreateSave();
        if (consumeItem)
        {
            save.RemoveItem(world, item, quantity);
        }

        MessagePromptInfo message = MessagePromptInfo.CreateGiveMessage(id.GetValueOrDefault(), item, quantity);
        
        UiServices.ShowMessagePrompt(world, message);
    }
}
