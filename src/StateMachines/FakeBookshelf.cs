/*
 * Slides the parent bookshelf aside when a chest update lists RequiredBook, and slides it back
 * once an update no longer lists it. Moving away also removes the book from the chest's saved
 * items. The serialized _moved flag keeps the two moves alternating.
 */
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Attributes;
using Murder.Diagnostics;
using Murder.Utilities;
using Murder.Core.Dialogs;
using System.Numerics;
using Murder.Components;
using System.Linq;
using Bang;
using Murder.Messages;
using Murder.Services;
using Road.Assets;
using Road.Components.Interactions;
using Road.Messages;
using Road.Services;
using Murder.Assets;
using Murder.Core.Sounds;

namespace Road.StateMachines;

public class FakeBookshelf: StateMachine
{
    [Serialize, HideInEditor]
    private bool _moved = false;

    [GameAssetId(typeof(Road.Assets.ItemAsset), false)]
    public Guid RequiredBook;
    
    private Guid _chestGuid;

    protected override void OnMessage(IMessage message)
    {
        // Any matching book returns early, so MoveBack is reached only when the updated chest
        // holds no copy of RequiredBook.
        if (message is ItemsUpdatedMessage itemUpdatedMessage)
        {
            bool hasItem = false;
            var items = itemUpdatedMessage.ChestItems;

            foreach (var item in items)
            {
                if (item.AssetGuid == RequiredBook)
                {
                    if(!_moved)
                    {
                        hasItem = true; 
                        _chestGuid = itemUpdatedMessage.ChestGuid;

                        GoTo(MoveAway);
                    }

                    return;
                }
            }

            if(_moved && !hasItem)
            {
                GoTo(MoveBack);

                return;
            }

        }
    }

    public FakeBookshelf()
    {
        State(Idle);
    }
    /// <summary>
    /// This is a resting state with no work of its own; every change arrives through OnMessage.
    /// </summary>
    IEnumerator<Wait> Idle()
    {
        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    IEnumerator<Wait> MoveAway()
    {
        _moved = true;
        var save = SaveServices.GetOrCreateSave();
        // Identifies the chest by this entity's id in the current world, which is the key used to
        // read and write its saved items.
        var info = new RoadSaveData.WorldEntityInfo(World, Entity.EntityId);

        // Fetch the items from the chest
        var items = save.TryFetchChestItems(info)?.ToList();
        if (items is null)
        {
            items = new List<Road.Core.Inventory.RuntimeItem>();
            // If no saved items are found, an empty list is used, so the save below stores an
            // empty chest.
            GameLogger.Error("Chest items not found!");
        }

        // Remove the required item
        items.Remove(items.Find(x => x.AssetGuid == RequiredBook));

        // Update save data and broadcast the change
        save.SetChestItems(info, Guid.Empty, items);

        Entity? parentBookshelf = Entity.TryFetchParent();
        if(parentBookshelf is not null)
        {
            // Moves the bookshelf 35 units left. MoveBack uses the same offset to the right, so
            // the bookshelf returns to where it started.
            parentBookshelf.SetMoveToPerfect(parentBookshelf.GetGlobalPosition() + new System.Numerics.Vector2(-35, 0), 2.0f);

            yield return Wait.ForSeconds(.2f);
        }

    }
    IEnumerator<Wait> MoveBack()
    {
        _moved = false;

        Entity? parentBookshelf = Entity.TryFetchParent();
        if (parentBookshelf is not null)
        {
            parentBookshelf.SetMoveToPerfect(parentBookshelf.GetGlobalPosition() + new System.Numerics.Vector2(35, 0), 2.0f);

            yield return Wait.ForSeconds(.2f);
        }
    }
}
