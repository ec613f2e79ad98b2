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
using Road.Core;
using Road.Core.Inventory;
using Road.Services;
using System.Collections.Immutable;

namespace Road.Interactions;

public readonly partial struct OpenChestInteraction
{
    private const int Columns = 5;
    private const int Rows = 3;

    /// <summary>
    /// Opens the chest as a grid of its items while the player is frozen: submitting takes the
    /// selected stack into the player's inventory (it stays in the chest when the inventory can't
    /// take it), cancelling closes it. On close the close interactions run; an emptied chest plays
    /// 'open,opened', runs its empty interactions and, as set, loses this interaction or stops
    /// being saved.
    /// </summary>
    private IEnumerator<Wait> OpenChest(World world, Entity chest)
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        RoadSaveData.WorldEntityInfo key = new(world.Guid(), chest.EntityId);
        Guid chestAsset = _chest;
        ImmutableArray<ItemsInChestWithChance> startingItems = StartingItems;
        int capacity = Capacity ?? Columns * Rows;

        List<RuntimeItem> items = [.. save.FetchAndInitializeChestItems(key, chestAsset, startingItems)];
        MenuInfo menu = new(Math.Max(items.Count, Columns * Rows));
        float open = Game.NowUnscaled;

        chest.SendAnimationEventMessage("open");
        using var freeze = new FreezeForCutscene(world, FreezeForCutsceneFlags.StopPlayer);

        Entity ui = world.AddEntity();
        ui.SetCustomDraw(render =>
        {
            float tween = Ease.BackOut(Calculator.ClampTime(Game.NowUnscaled - open, 0.3f));
            Rectangle box = new(render.Camera.Width / 2f - 80, render.Camera.Height / 2f - 50 + (1 - tween) * 20, 160, 100);
            UiServices.DrawGridView(render, box, Rows, Columns, capacity, Math.Max(items.Count, Columns * Rows), items, in menu, ViewFlags.DrawItemName);
        });

        while (true)
        {
            if (Game.Input.GridMenu(ref menu, Columns, Rows, menu.Length, PlayerInput.GridMenuFlags.ClampAllDirections) &&
                menu.Selection < items.Count)
            {
                RuntimeItem item = items[menu.Selection];
                bool taken = save.AddItemToInventoryAndNotify(world, new ItemServices.AcquiredItemInformation(item.AssetGuid)
                {
                    Quantity = item.Quantity,
                    Target = world.TryGetUniqueEntityPlayer()
                });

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
                }
            }

            if (menu.Canceled)
            {
                break;
            }

            yield return Wait.NextFrame;
        }

        ui.Destroy();
        chest.SendAnimationEventMessage("close");

        Entity? player = world.TryGetUniqueEntityPlayer();
        if (player is not null && OnCloseInteractions is { } onClose)
        {
            foreach (IInteractiveComponent interaction in onClose)
            {
                interaction.Interact(world, player, chest);
            }
        }

        if (items.Count > 0)
        {
            yield break;
        }

        if (DisableOnEmpty)
        {
            chest.PlaySpriteAnimation("open", "opened");
            chest.RemoveInteractive();
        }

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
