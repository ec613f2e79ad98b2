/*
 * Runs the chest screen as a coroutine. It reads the chest's items and the player's inventory from
 * the save and draws both grids from a custom-draw entity. Each frame it sends input to one of the
 * two grids. After every transfer both lists are fetched again from the save, so what is drawn
 * follows what was stored. The draw lambda and the local function capture the same locals as the
 * loop, so reassigning items or playerItems changes what the next frame draws. Closing destroys
 * the UI entity and runs the close and empty follow-ups. The freeze is released when the iterator
 * ends.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;
using Murder;
using Murder.Components;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Assets.Inventory;
using Road.Core;
using Road.Core.Input;
using Road.Core.Inventory;
using Road.Services;
using System.Collections.Immutable;

namespace Road.Interactions;

public readonly partial struct OpenChestInteraction
{
    /// <summary>
    /// A 5 by 3 grid gives 15 cells. This is the default capacity and the smallest size of either
    /// menu.
    /// </summary>
    private const int Columns = 5;
    private const int Rows = 3;

    /// <summary>
    /// Opens the chest as a grid of its items, over a grid of the inventory, while the player is
    /// frozen: submitting takes the selected stack into the player's inventory (it stays in the
    /// chest when the inventory can't take it); Skip switches to the inventory, where submitting
    /// puts the selected stack in the chest while it has room; cancelling closes it. On close the
    /// close interactions run; an emptied chest plays 'open,opened', runs its empty interactions
    /// and, as set, loses this interaction or stops being saved.
    /// </summary>
    private IEnumerator<Wait> OpenChest(World world, Entity chest)
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        RoadSaveData.WorldEntityInfo key = new(world.Guid(), chest.EntityId);
        Guid chestAsset = _chest;
        ImmutableArray<ItemsInChestWithChance> startingItems = StartingItems;
        // Without a Capacity, the chest holds 15 stacks.
        int capacity = Capacity ?? Columns * Rows;

        List<RuntimeItem> items = [.. save.FetchAndInitializeChestItems(key, chestAsset, startingItems)];
        // The menu has at least 15 options, so empty cells stay selectable. With 20 stacks it has
        // 20.
        MenuInfo menu = new(Math.Max(items.Count, Columns * Rows));
        List<RuntimeItem> playerItems = [];
        MenuInfo playerMenu = new(Columns * Rows);
        bool putting = false;
        void RefreshInventory()
        {
            playerItems = [.. save.FetchItems()];
            playerMenu.Resize(Math.Max(playerItems.Count, Columns * Rows));
            // Marks which of the player's stacks may go into a chest. Putting checks Enabled, and
            // the player grid fades disabled entries.
            ItemServices.CheckAvailabilityForPlayerItemsInChest(ref playerMenu, playerItems);
        }
        RefreshInventory();
        float open = Game.NowUnscaled;

        chest.SendAnimationEventMessage("open");
        // The freeze lasts until the coroutine finishes or its enumerator is disposed.
        using var freeze = new FreezeForCutscene(world, FreezeForCutsceneFlags.StopPlayer);

        Entity ui = world.AddEntity();
        ui.SetCustomDraw(render =>
        {
            // Over 0.3 s the box rises 20 pixels into place.
            float tween = Ease.BackOut(Calculator.ClampTime(Game.NowUnscaled - open, 0.3f));
            Rectangle box = new(render.Camera.Width / 2f - 80, render.Camera.Height / 2f - 50 + (1 - tween) * 20, 160, 100);
            UiServices.DrawGridView(render, box, Rows, Columns, capacity, Math.Max(items.Count, Columns * Rows), items, in menu, ViewFlags.DrawItemName);
            RenderServices.DrawText(render.UiBatch, 11, putting ? "Put in" : "Take", box.TopCenter - new System.Numerics.Vector2(0, 12), new DrawInfo(0.5f));
            // The inventory grid sits 104 pixels lower: the 100-pixel box plus a 4-pixel gap.
            UiServices.DrawGridView(render, box.AddPosition(new System.Numerics.Vector2(0, 104)), Rows, Columns, save.InventoryLimit, playerMenu.Length, playerItems, in playerMenu, ViewFlags.DrawItemName | ViewFlags.ShowFadedIfDisabled);
        });

        while (true)
        {
            // Each Skip press flips between taking and putting.
            putting ^= Game.Input.Pressed(InputButtons.Skip);
            if (putting)
            {
                // A stack moves only when the selection lands on a real, enabled stack and the
                // chest is below capacity. A chest with capacity 15 and 15 stacks accepts nothing.
                if (Game.Input.GridMenu(ref playerMenu, Columns, Rows, playerMenu.Length, PlayerInput.GridMenuFlags.ClampAllDirections) &&
                    playerMenu.Selection < playerItems.Count && playerMenu.Options[playerMenu.Selection].Enabled && items.Count < capacity)
                {
                    RuntimeItem item = playerItems[playerMenu.Selection];
                    // A chest asset gets a null key, so the stack is added to the asset's shared
                    // contents rather than this entity's own. The whole stack then leaves the
                    // inventory.
                    save.AddChestItems(chestAsset != Guid.Empty ? null : key, chestAsset, [new ChestAsset.ItemsInChest(item.AssetGuid, item.Quantity)]);
                    save.RemoveItem(world, item.AssetGuid, item.Quantity);
                    // Stacks with quantity 0 are dropped so the grid shows no empty entries.
                    items = [.. save.FetchAndInitializeChestItems(key, chestAsset, startingItems).Where(i => i.Quantity > 0)];
                    RefreshInventory();
                }
            }
            else if (Game.Input.GridMenu(ref menu, Columns, Rows, menu.Length, PlayerInput.GridMenuFlags.ClampAllDirections) &&
                menu.Selection < items.Count)
            {
                RuntimeItem item = items[menu.Selection];
                bool taken = save.AddItemToInventoryAndNotify(world, new ItemServices.AcquiredItemInformation(item.AssetGuid)
                {
                    Quantity = item.Quantity,
                    Target = world.TryGetUniqueEntityPlayer()
                });

                // When the inventory refuses the stack, the chest is left unchanged.
                if (taken)
                {
                    if (chestAsset != Guid.Empty)
                    {
                        ItemServices.RemoveChestItem(chestAsset, item.AssetGuid, item.Quantity);
                    }
                    else
                    {
                        ItemServices.RemoveChestItem(key, item.AssetGuid, item.Quantity);
                    }

                    items = [.. save.FetchAndInitializeChestItems(key, chestAsset, startingItems).Where(i => i.Quantity > 0)];
                    RefreshInventory();
                }
            }

            // Cancel in either grid ends the loop. The check comes after handling input for this
            // frame.
            if (menu.Canceled || playerMenu.Canceled)
            {
                break;
            }

            yield return Wait.NextFrame;
        }

        ui.Destroy();
        chest.SendAnimationEventMessage("close");

        // Without a player, neither the close nor the empty interactions run.
        Entity? player = world.TryGetUniqueEntityPlayer();
        if (player is not null && OnCloseInteractions is { } onClose)
        {
            foreach (IInteractiveComponent interaction in onClose)
            {
                interaction.Interact(world, player, chest);
            }
        }

        // A chest that still holds items stops here, after the close interactions.
        if (items.Count > 0)
        {
            yield break;
        }

        if (DisableOnEmpty)
        {
            chest.PlaySpriteAnimation("open", "opened");
            chest.RemoveInteractive();
        }

        // When both flags are set, the 'open,opened' animation plays twice.
        if (DoNotPersistOnEmpty)
        {
            chest.PlaySpriteAnimation("open", "opened");
            chest.SetDoNotPersistEntityOnSave();
        }

        if (player is not null && OnEmptyInteractions is { } onEmpty)
        {
            foreach (IInteractiveComponent interaction in onEmpty)
            {
                interaction.Interact(world, player, chest);
            }
        }
    }
}
