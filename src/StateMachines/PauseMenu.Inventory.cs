/*
 * Draws the two halves of the inventory tab. The left side renders the item grid for _equipItems
 * and fills the unused cells of the last row with empty slot frames. It also draws scroll arrows,
 * and under the grid a panel for the selected item's use action, related break activity or plant
 * recipe. The right side stacks the use and drop buttons for the selected item and returns their
 * total height, which DrawBoxesMenu passes on as the offset for the item description. Both sides
 * read _inventoryMenuInfo's selection; a non-null _modal dims the grid box and the action panel.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Components;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Assets.Inventory;
using Road.Components;
using Road.Core;
using Road.Core.Inventory;
using Road.Services;
using System.Numerics;

namespace Road.StateMachines;

public partial class PauseMenu
{
    private void DrawLeftSideInventory(Murder.Core.Graphics.RenderContext render, UiSkinAsset skin, RoadSaveData save)
    {
        // Amount taken off _leftRect's height to size the action panel under the 122-pixel grid
        // box: the panel gets _leftRect.Height - 158.
        const int height = 158;

        IntRectangle invRect = new Rectangle(_leftRect.X, _leftRect.Y, _leftRect.Width, 122);
        render.UiBatch.Draw9Slice(skin.Box.Ornate, invRect, new DrawInfo(0.9f));
        // While a modal is open, a second copy of the box tinted 20% black is drawn over the
        // first.
        if (_modal is not null)
        {
            render.UiBatch.Draw9Slice(skin.Box.Ornate, invRect, new DrawInfo(0.1f) { Color = Murder.Core.Graphics.Color.Black * 0.2f });
        }

        int fontHeight = RoadFontServices.GetFontHeight(RoadFonts.PixelFont, false);

        UiServices.DrawGridView(render, invRect, INVENTORY_GRID_ROWS, INVENTORY_GRID_COLLUMNS, save.InventoryLimit, save.InventorySize, _equipItems, _inventoryMenuInfo, ViewFlags.ShowNewItems | ViewFlags.ShowItemStatusIcon);
        // Number of items in the last, partly filled row of five. Zero means the last row is full
        // and no padding frames are drawn.
        int offset = save.InventorySize % 5;

        if (offset != 0)
        {
            // Cells come from splitting the box into 5 columns by 4 rows and taking 3 pixels off
            // each.
            Point cellSize = invRect.Size / new Point(5, 4) - new Point(3);
            // Walks columns from 4 down to offset, which gives 5 - offset padded slots. With 7
            // items, offset is 2 and i runs 4, 3, 2. buttonIndex is then 7, 8 and 9, which fall in
            // row 1, columns 2 to 4.
            for (int i = INVENTORY_GRID_COLLUMNS - 1; i >= offset; i--)
            {
                int buttonIndex = save.InventorySize + (INVENTORY_GRID_COLLUMNS - i - 1);
                int row = buttonIndex / 5;
                int column = buttonIndex % 5;

                IntRectangle buttonRect = new IntRectangle(invRect.X + column * cellSize.X + 8, invRect.Y + row * cellSize.Y + 8, cellSize.X - 2, cellSize.Y - 2);

                IntRectangle buttonPosition = buttonRect.Expand(-4);
                render.UiBatch.Draw9Slice(skin.Box.Selectable, buttonPosition, new DrawInfo(0.5f), new AnimationInfo("empty"));

            }
        }

        // The up arrow shows once the grid has scrolled past its first row.
        if (_inventoryMenuInfo.Scroll > 0)
        {
            Vector2 arrowUpPosition = new Vector2(invRect.X + invRect.Width - 4, invRect.Y - 1);
            RenderServices.DrawSprite(render.UiBatch, skin.ArrowUp, arrowUpPosition, new DrawInfo(0.7f));
        }

        // The down arrow shows while rows remain below the four visible ones. With 23 items there
        // are ceil(23 / 5) = 5 rows, so scroll 0 shows the arrow and scroll 1 does not.
        if (_inventoryMenuInfo.Scroll + INVENTORY_GRID_ROWS < Calculator.CeilToInt(_equipItems.Length / 5f))
        {
            Vector2 arrowDownPosition = new Vector2(invRect.X + invRect.Width - 4, invRect.Y + invRect.Height - 12);
            RenderServices.DrawSprite(render.UiBatch, skin.ArrowDown, arrowDownPosition, new DrawInfo(0.7f));
        }

        // TryGet returns null for an out-of-range selection, for example on an empty inventory,
        // and then nothing is drawn under the grid.
        if (_equipItems.TryGet(_inventoryMenuInfo.Selection) is RuntimeItem runtimeItem)
        {
            IntRectangle actionRect = invRect with { Y = invRect.Bottom + 2, Height = _leftRect.Height - height };

            // Holds the height of the content drawn so far. It stays 0 when no section applies,
            // and then no paper backing is drawn.
            int usageItemY = 0;
            if (runtimeItem.Item.OnConsumed is ItemAction itemAction)
            {
                // A header bar with the action name. The instant effects of that action go 15
                // pixels further down.
                RenderServices.DrawRectangle(render.UiBatch, new Rectangle(actionRect.X + 3, actionRect.Y + 1, actionRect.Width - 6, 12), Palette.Colors[3], 0.75f);

                RenderServices.DrawText(render.UiBatch, FontAsset.MiniMouse, itemAction.LocalizedActionName, (Vector2)actionRect.TopLeft + new Vector2(6, fontHeight > 8 ? 1 : 4), actionRect.Width, new DrawInfo(Palette.Colors[2], 0.74f));

                usageItemY = 15;
                if (itemAction.PlayerEffect is PlayerEffect effect)
                {
                    // Items for the hands pocket lay out their effects with a Y offset; all other
                    // items use an X offset.
                    InstantEffectsFlags flags = runtimeItem.Item.Slot == EquipmentSlot.Pocket_Hands ? InstantEffectsFlags.ShowYOffset : InstantEffectsFlags.ShowXOffset;
                    usageItemY += UiServices.DrawInstantEffects(render.UiBatch, actionRect, usageItemY, effect, 0.75f, flags);
                }

                // Shrinks the panel to fit the content: 5 pixels more than the drawn height.
                actionRect = actionRect with { Y = actionRect.Y, Height = 5 + usageItemY };
            }

            // Guid.Empty means no break activity relates to this item.
            Guid relatedBreakActivity = ItemServices.GetRelatedBreakActivity(runtimeItem.AssetGuid);
            if (relatedBreakActivity != Guid.Empty)
            {
                if (Game.Data.TryGetAsset<BreakActivityAsset>(relatedBreakActivity) is { } breakAsset)
                {
                    // The break activity and the plant recipe each replace usageItemY and the
                    // panel height rather than add to them. When several sections apply, the last
                    // one drawn sets the panel size.
                    usageItemY = UiServices.DrawBreakActivity(render.UiBatch, actionRect, breakAsset, 0.74f);
                    actionRect = actionRect with { Y = actionRect.Y, Height = 10 + usageItemY - 1 };
                }
            }

            if (runtimeItem.Item.IsCrop)
            {
                if (ItemServices.GetPlantRecipeForItem(runtimeItem.AssetGuid) is CraftingRecipeAsset recipe)
                {
                    int offsetY = 5;
                    usageItemY = UiServices.DrawPlantRecipe(render.UiBatch, actionRect, offsetY, recipe, 0.74f);
                    actionRect = actionRect with { Y = actionRect.Y, Height = offsetY * 2 + usageItemY - 1 };
                }
            }


            // The paper backing is drawn only when at least one section drew content.
            if (usageItemY != 0)
            {
                render.UiBatch.Draw9Slice(skin.Paper, actionRect, new DrawInfo(0.9f));
                if (_modal is not null)
                {
                    render.UiBatch.Draw9Slice(skin.Paper, actionRect, new DrawInfo(0.1f) { Color = Murder.Core.Graphics.Color.Black * 0.3f });
                }
            }
        }
    }

    private Vector2 DrawRightSideButtons(Murder.Core.Graphics.RenderContext render, RuntimeItem selectedItem)
    {
        // Buttons are 32 pixels narrower than the right rect, centred in it, and start 6 pixels
        // from its top.
        int buttonSize = _rightRect.Width - 32;
        Vector2 initialSize = (Vector2)_rightRect.TopLeft + new Vector2(_rightRect.Width / 2f - buttonSize / 2f, 6);
        Vector2 entireOffsetVertically = Vector2.Zero;
        // Equipment never shows a use button, even when it has an OnConsumed action.
        if (selectedItem.Item.Category != ItemCategory.Equipment)
        {
            ItemAction? itemAction = selectedItem.Item.OnConsumed;
            if (itemAction is not null && itemAction.Value is ItemAction action)
            {
                // Each DrawButtonWithRectangle returns the height it used. Adding that to
                // entireOffsetVertically places the next button below.
                entireOffsetVertically.Y += UiServices.DrawButtonWithRectangle(render, buttonSize, initialSize + entireOffsetVertically, action.LocalizedActionName, false, Vector2.Zero, 0.65f);
            }
        }

        // Items that cannot be dropped show a deactivated cannot-drop button in place of Drop.
        // Droppable items show Drop, deactivated when OnStart found the player busy or the save
        // forbids item changes.
        if (!selectedItem.Item.CanBeDropped)
        {
            entireOffsetVertically.Y += UiServices.DrawButtonWithRectangle(render, buttonSize, initialSize + entireOffsetVertically, RoadGame.Resources.Items.CannotBeDropped, false, Vector2.Zero, 0.65f, ButtonSettings.Deactivated);
        }
        else
        {
            ButtonSettings deactivated = _canChangeEquipmentOrDropItems ? ButtonSettings.None : ButtonSettings.Deactivated;
            entireOffsetVertically.Y += UiServices.DrawButtonWithRectangle(render, buttonSize, initialSize + entireOffsetVertically, RoadGame.Resources.Items.Drop, false, Vector2.Zero, 0.65f, deactivated);
        }
        // Y holds the total height of the stacked buttons. DrawBoxesMenu hands this vector to
        // DrawItemDescription.
        return entireOffsetVertically;
    }
}
