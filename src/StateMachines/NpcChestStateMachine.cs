using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Attributes;
using Murder.Messages;
using Murder.Save;
using Murder.Serialization;
using Murder.Utilities.Attributes;
using Murder;
using Road.Assets;
using Road.Interactions;
using Road.Messages;
using Road.Services;
using System.Collections.Immutable;

namespace Road.StateMachines;

/// <summary>
/// What to replace after we found the item once.
/// </summary>
public struct ItemToReplace
{
    /// <summary>
    /// Guid checked against the save's found items to pick between this and ReplaceWith.
    /// </summary>
    [Tooltip("Check whether item has it")]
    public readonly OpenChestInteraction.ItemsInChestWithChance CheckFor;
    public readonly OpenChestInteraction.ItemsInChestWithChance ReplaceWith;

    public ItemToReplace()
    {
        CheckFor = new();
        ReplaceWith = new();
    }
}

/// <summary>
/// State Machine for an NPC that possess an openable chest.
/// </summary>
public class NpcChestStateMachine : StateMachine
{
    /// <summary>
    /// Not persisted, so after loading the chest starts again from Prepare.
    /// </summary>
    protected override bool PersistStateOnSave => false;

    /// <summary>
    /// Each entry adds exactly one item to the chest: CheckFor if never found, else ReplaceWith.
    /// </summary>
    public readonly ImmutableArray<ItemToReplace> Items = [];

    public OpenChestInteraction OpenChest = new();

    public NpcChestStateMachine()
    {
        State(Prepare);
    }

    /// <summary>
    /// Wait until we find player.
    /// </summary>
    public IEnumerator<Wait> Prepare()
    {
        yield return Wait.ForMessage<InteractMessage>();
        yield return GoTo(Open);
    }

    /// <summary>
    /// Open a chest for a player and follow the chance rules for randomness.
    /// </summary>
    public IEnumerator<Wait> Open()
    {
        Entity? player = World.TryGetUniqueEntityPlayer();
        if (player == null)
        {
            yield return GoTo(Prepare);
            yield break;
        }

        // The chest is identified by world and entity id, so contents are filled once per chest in
        // the save.
        var chestInfo = new RoadSaveData.WorldEntityInfo(World, Entity.EntityId);

        RoadSaveData save = SaveServices.GetOrCreateSave();

        if (!save.HasInitializedChest(chestInfo))
        {
            CheckForItems(save);
        }

        // Opens with whatever StartingItems hold, including items added above.
        OpenChest.Interact(World, player, Entity);

        // Another interaction is ignored until the chest is closed.
        yield return Wait.ForMessage<CloseMessage>();
        yield return GoTo(Prepare);
    }

    private void CheckForItems(RoadSaveData save)
    {
        Road.Services.LibraryServices.GetRoadLibrary();

        foreach (var item in Items)
        {
            // If the save have this item, replace it by the item instead
            if (save.FoundItemBefore(item.CheckFor.Guid))
            {
                // Items are appended to StartingItems, so the chest's own starting items stay.
                OpenChest = OpenChest with { StartingItems = OpenChest.StartingItems.Add(item.ReplaceWith) };
            }
            else
            {
                OpenChest = OpenChest with { StartingItems = OpenChest.StartingItems.Add(item.CheckFor) };
                // An item not yet found is also queued in the save as pending to buy.
                save.PendingItemsToBuyFromSellmart.Add(item.CheckFor.Guid);
            }


        }
    }
}
