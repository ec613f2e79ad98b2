/*
 * Draws the list and grid views of the game's menus into a RenderContext's UI batch: instant
 * effect icons, item rows with prices and owned counts, buff tiles, recipe pages with their
 * requirements, and break activities beside an info box. Each view reads its scroll, selection and
 * time of last move from a MenuInfo. A disabled menu uses -1 as its selection, so no row matches
 * it. The selected row or tile eases with Ease.BackOut over the half second after the last move.
 */
using Murder;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Assets.Inventory;
using Road.Core;
using Road.Core.Inventory;
using Road.Core.Runtime;
using System.Collections.Immutable;
using System.Numerics;
using Color = Murder.Core.Graphics.Color;
using Rectangle = Murder.Core.Geometry.Rectangle;

namespace Road.Services;

public static partial class UiServices
{
    /// <summary>
    /// Draws the instant effects of a player effect as icons with values, starting yOffset below the
    /// top of rect: one per row with ShowYOffset, otherwise left to right, wrapping at the right
    /// edge. Returns the height used, 0 when nothing was drawn.
    /// </summary>
    public static int DrawInstantEffects(Batch2D batch, IntRectangle rect, int yOffset, PlayerEffect effect, float sort, InstantEffectsFlags flags)
    {
        // A missing or empty effect list draws nothing and takes no height.
        if (effect.Effect is not ImmutableArray<InstantEffect> effects || effects.IsDefaultOrEmpty)
        {
            return 0;
        }

        var skin = LibraryServices.GetUiSkin();
        const int rowHeight = 16;
        bool vertical = flags.HasFlag(InstantEffectsFlags.ShowYOffset);

        int x = 0;
        int y = 0;
        bool any = false;
        foreach (InstantEffect instant in effects)
        {
            // Each icon sits 13 pixels in from rect's left edge plus the running x, centered on
            // its row: with yOffset 10, on the second row (y 16), the center is at rect.Y + 34.
            Vector2 p = new(rect.X + 13 + x, rect.Y + yOffset + y + rowHeight / 2f);
            // Each known effect kind draws its icon and value and gives back the width it used;
            // MaximizeHealth shows the health value as a maximum. Other kinds, and a GainItem
            // whose item asset can't be found, give -1.
            int width = instant switch
            {
                HealEffect heal => DrawIconAndValue(batch, p, skin.Icons.Health, heal.Amount, sort, heal.MaximizeHealth ? ValueType.Max : ValueType.Number),
                RecoverStamina stamina => DrawIconAndValue(batch, p, skin.Icons.Stamina, stamina.Amount, sort),
                GainGold gold => DrawIconAndValue(batch, p, skin.Icons.Money, gold.Amount, sort),
                GainInventorySpace space => DrawIconAndValue(batch, p, skin.Icons.InventorySpace, space.Amount, sort),
                GainItem gainItem when Game.Data.TryGetAsset<ItemAsset>(gainItem.Item) is ItemAsset item =>
                    DrawIconAndValue(batch, p, item.Item.SmallInventoryIcon, gainItem.Amount, sort),
                _ => -1
            };

            if (width < 0)
            {
                continue;
            }

            any = true;
            if (vertical)
            {
                // Stacked, each drawn effect takes a row, so three effects return 3 * 16 + 2 = 50.
                y += rowHeight;
            }
            else
            {
                x += width;
                // The wrap is checked after drawing, so the effect that crosses the padding stays
                // on its row; two horizontal effects 20 wide return 16 + 2 = 18.
                if (x > rect.Width - 12 /* padding */)
                {
                    x = 0;
                    y += rowHeight;
                }
            }
        }

        // A row still being filled counts too.
        return any ? (x > 0 ? y + rowHeight : y) + 2 : 0;
    }

    /// <summary>
    /// Draws a scrolling list of items, one row each, in the layout of DrawModifierListView. The
    /// flags add the buy price, how many the player has, and fade rows the player can't afford.
    /// </summary>
    public static void DrawListView(RenderContext render, Rectangle box, IList<RuntimeItem> items, in MenuInfo menuInfo, ViewFlags viewFlags = ViewFlags.None)
    {
        var skin = LibraryServices.GetUiSkin();
        var save = SaveServices.GetOrCreateSave();

        // length is the number of rows drawn: MenuInfo.VisibleItems, cut to the item count when
        // there are fewer items, and never below one, so an empty list still shows a single row.
        int length = Math.Max(1, Math.Min(menuInfo.VisibleItems, Math.Max(items.Count, 1)));
        // Rows split the box height left after the 32 pixels of arrows, at least 14 pixels each: a
        // 120-pixel box with 4 rows gives (120 - 32) / 4 = 22.
        int heightPerItem = Math.Max(14, Calculator.RoundToInt((box.Height - 32 /* scroll arrow height */) / length));
        // offset centers the rows and their 2-pixel gaps in the box: 4 rows of 22 in 120 pixels
        // give -(88 + 8 - 120) / 2 = 12.
        int offset = Calculator.RoundToInt(-(heightPerItem * length + 2 * length - box.Height) / 2f);
        int selection = menuInfo.Disabled ? -1 : menuInfo.Selection;

        DrawScrollArrows(render, box, menuInfo, length);

        // Slots past the item list still draw their box, disabled, so the list keeps the same
        // number of rows.
        for (int i = menuInfo.Scroll; i < length + menuInfo.Scroll; i++)
        {
            bool exists = i < items.Count;
            int yPos = Calculator.RoundToInt(box.Top + offset + (heightPerItem + 2) * (i - menuInfo.Scroll));
            int xPos = Calculator.RoundToInt(box.Left);
            bool selected = exists && selection == i;

            if (selected)
            {
                // The selected row slides right: during the half second after the last move the
                // offset eases from -4 to 2 pixels, overshooting on the way.
                xPos += Calculator.RoundToInt(Ease.BackOut(Calculator.ClampTime(Game.NowUnscaled - menuInfo.LastMoved, 0.5f)) * 6 - 4);
            }

            bool enabled = true;
            int price = 0;
            if (exists)
            {
                price = save.GetItemBuyPrice(items[i].AssetGuid, items[i].Item);
                // Without ShowFadedIfCantAfford every row is enabled whatever the gold; the price
                // is still read, as the price label shows it.
                enabled = !viewFlags.HasFlag(ViewFlags.ShowFadedIfCantAfford) || save.GoldPoints >= price;
            }

            // The box shows on for the selected row, off for other enabled rows, and disabled for
            // faded or empty slots.
            RenderServices.Draw9Slice(render.UiBatch, skin.Box.Selectable, new Rectangle(xPos + 16, yPos, box.Width - 32, heightPerItem), new DrawInfo(0.6f),
                new AnimationInfo(exists && enabled ? selected ? "on" : "off" : "disabled"));

            if (!exists)
            {
                continue;
            }

            RuntimeItem item = items[i];
            Color textColor = enabled ? Palette.Colors[4] : Palette.Colors[PaletteColor.InteriorDisabled];
            float centerY = yPos + heightPerItem / 2f;

            RenderServices.DrawPortrait(render.UiBatch, item.Item.SmallInventoryIcon, new Vector2(xPos + 30, Calculator.RoundToInt(centerY)), new DrawInfo(0.58f));
            RenderServices.DrawText(render.UiBatch, (int)RoadFonts.PixelFont, item.Item.FetchFormattedItemName(), new Vector2(xPos + 43, centerY - 0.5f), (int)box.Width - 60, new DrawInfo(0.58f)
            {
                Origin = new Vector2(0, 0.5f),
                Color = textColor,
                Outline = selected ? Palette.Colors[1] : null,
                Shadow = selected ? null : Palette.Colors[1],
            });

            // right walks leftward from 22 pixels inside the box: the price is drawn right-aligned
            // at it, then right moves past the price's width plus 4 pixels so the owned count
            // lands to its left.
            float right = xPos + box.Width - 22;
            if (viewFlags.HasFlag(ViewFlags.ShowItemPrice))
            {
                right -= RenderServices.DrawText(render.UiBatch, 11, $"${price}", new Vector2(right, centerY), new DrawInfo(0.57f)
                {
                    Origin = new Vector2(1, 0.5f),
                    Color = enabled ? Palette.Colors[PaletteColor.InteriorNumber] : Palette.Colors[PaletteColor.InteriorDisabled],
                    Outline = Palette.Colors[PaletteColor.InteriorOutline],
                    CultureInvariant = true
                }).X + 4;
            }

            if (viewFlags.HasFlag(ViewFlags.ShowItemPlayerCount))
            {
                RenderServices.DrawText(render.UiBatch, 11, $"x{save.GetItemQuantity(item.AssetGuid)}", new Vector2(right, centerY), new DrawInfo(0.57f)
                {
                    Origin = new Vector2(1, 0.5f),
                    Color = Palette.Colors[PaletteColor.InteriorHidden],
                    CultureInvariant = true
                });
            }
        }
    }

    /// <summary>
    /// Draws modifiers as a grid of icon tiles, in the layout of DrawGridView; a selected tile shows
    /// the modifier name above it. Cells past the modifiers are drawn as empty tiles.
    /// </summary>
    public static void DrawModifierGridView(RenderContext render, Rectangle box, IList<RuntimeModifierInfo>? modifiers, in MenuInfo menuInfo, int rows, int columns, ViewFlags viewFlags, float sort)
    {
        var skin = LibraryServices.GetUiSkin();
        // A null list counts as empty, so every cell draws an empty tile.
        int count = modifiers?.Count ?? 0;
        int selection = menuInfo.Disabled ? -1 : menuInfo.Selection;

        Point tileSize = new(25, 25);
        int spacing = 3;
        // Scroll counts rows here, so the first cell drawn is Scroll * columns: with 4 columns and
        // scroll 2, index 8.
        int start = menuInfo.Scroll * columns;

        for (int i = start; i < start + rows * columns; i++)
        {
            // Cell i sits in column i % columns and, taking away the scrolled rows, row i /
            // columns - Scroll: index 9 with 4 columns and scroll 2 is column 1 of the top row.
            int x = i % columns;
            int y = i / columns - menuInfo.Scroll;
            int xPos = Calculator.RoundToInt(box.Left + 10 + (tileSize.X + spacing) * x);
            int yPos = Calculator.RoundToInt(box.Top + 10 + (tileSize.Y + spacing) * y) - spacing;

            bool exists = i < count;
            // Selection isn't checked against the count, so a selected cell past the modifiers
            // still shows the on box.
            bool selected = selection == i;
            if (selected)
            {
                // The selected tile starts 2 pixels up and eases back down over the half second
                // after the later of the last move or press.
                yPos += Calculator.RoundToInt(Ease.BackOut(Calculator.ClampTime(Game.NowUnscaled - Math.Max(menuInfo.LastMoved, menuInfo.LastPressed), 0.5f)) * 2 - 2);
            }

            // With ShowFadedIfDisabled a cell is enabled only when a menu option at its index
            // exists and is enabled; without it every cell is.
            bool enabled = !viewFlags.HasFlag(ViewFlags.ShowFadedIfDisabled) || (i < menuInfo.Options.Length && menuInfo.Options[i].Enabled);
            RenderServices.Draw9Slice(render.UiBatch, skin.Box.Selectable, new Rectangle(xPos, yPos, tileSize.X, tileSize.Y), new DrawInfo(sort),
                new AnimationInfo(selected ? "on" : exists && enabled ? "off" : "disabled"));

            // Empty cells and modifiers whose asset isn't a BuffAsset keep just their box; count
            // is zero for a null list, so modifiers is non-null past this check.
            if (!exists || modifiers![i].TryGetAsset() is not BuffAsset asset)
            {
                continue;
            }

            Vector2 center = new(xPos + tileSize.X / 2f, yPos + tileSize.Y / 2f);
            RenderServices.DrawSprite(render.UiBatch, asset.BuffIcon.Sprite, center, new DrawInfo(sort - 0.02f)
            {
                Color = enabled ? Color.White : Palette.Colors[PaletteColor.InteriorDisabled]
            }, new AnimationInfo(asset.BuffIcon.AnimationId));

            if (selected && viewFlags.HasFlag(ViewFlags.DrawItemName))
            {
                RenderServices.DrawText(render.UiBatch, 11, modifiers[i].Info.LocalizedName, new Vector2(center.X, yPos - 5), new DrawInfo(sort - 0.03f)
                {
                    Origin = new Vector2(0.5f, 1),
                    Color = Palette.Colors[PaletteColor.InteriorText],
                    Outline = Palette.Colors[PaletteColor.InteriorOutline]
                });
            }
        }
    }

    /// <summary>
    /// Draws a page of recipes in itemsRect (rows of rowHeight) and, in rightSideRect, the selected
    /// recipe's description and required items with how many the player and the chests hold.
    /// </summary>
    public static void DrawRecipeList(RenderContext render, IntRectangle itemsRect, IntRectangle rightSideRect, ImmutableArray<RecipeInfo> recipes,
        ItemServices.InventoryInformation chestInfo, in MenuInfo menuInfo, int itemsPerPage, RecipeDrawProperty properties, int rowHeight)
    {
        var skin = LibraryServices.GetUiSkin();
        var save = SaveServices.GetOrCreateSave();
        int selection = menuInfo.Disabled ? -1 : menuInfo.Selection;

        // Rows cover one page from the scroll index and stop at the last recipe, so unlike
        // DrawListView no empty boxes are drawn.
        for (int i = menuInfo.Scroll; i < menuInfo.Scroll + itemsPerPage && i < recipes.Length; i++)
        {
            RecipeInfo recipe = recipes[i];
            bool selected = selection == i;
            bool available = !properties.HasFlag(RecipeDrawProperty.CheckForPlayerRequirements) || recipe.CanComplete;

            int xPos = itemsRect.X + (selected ? Calculator.RoundToInt(Ease.BackOut(Calculator.ClampTime(Game.NowUnscaled - menuInfo.LastMoved, 0.5f)) * 6 - 4) : 0);
            // Rows start 6 pixels below itemsRect's top; each box is 2 pixels shorter than
            // rowHeight to leave a gap.
            Rectangle row = new(xPos, itemsRect.Y + 6 + (i - menuInfo.Scroll) * rowHeight, itemsRect.Width, rowHeight - 2);

            RenderServices.Draw9Slice(render.UiBatch, skin.Box.Selectable, new Rectangle(row.X + 16, row.Y, row.Width - 32, row.Height), new DrawInfo(0.6f),
                new AnimationInfo(available ? selected ? "on" : "off" : "disabled"));
            UiListServices.DrawItemOnList(render, recipe, row, selected);

            if (properties.HasFlag(RecipeDrawProperty.ShowNew) && !save.SawRecipe(recipe.Guid))
            {
                RenderServices.DrawPortrait(render.UiBatch, skin.Icons.NewRecipeIcon, new Vector2(row.X + 22, row.Y + 3), new DrawInfo(0.55f));
            }
        }

        // The side details need a selection inside the recipes, so a disabled menu draws only the
        // list.
        if (selection < 0 || selection >= recipes.Length)
        {
            return;
        }

        CraftingRecipeAsset asset = recipes[selection].Asset();
        Vector2 position = new(rightSideRect.X + 8, rightSideRect.Bottom + 6);

        // DrawText returns the drawn size, so the requirements start below the wrapped description
        // plus 6 pixels.
        position.Y += RenderServices.DrawText(render.UiBatch, 11, asset.LocalizedDescription, position, rightSideRect.Width - 16, new DrawInfo(0.6f)
        {
            Color = Palette.Colors[PaletteColor.InteriorText]
        }).Y + 6;

        foreach (ItemStack requirement in asset.Requirements)
        {
            if (Game.Data.TryGetAsset<ItemAsset>(requirement.Item.Guid) is not ItemAsset item)
            {
                continue;
            }

            int has = ItemServices.TotalItems(save, requirement.Item.Guid, chestInfo);
            RenderServices.DrawPortrait(render.UiBatch, item.Item.SmallInventoryIcon, position + new Vector2(6, 6), new DrawInfo(0.6f));
            // The line reads the name and owned over required; short of the quantity it turns to
            // the disabled color, as with 2 of 3 showing 2/3 faded.
            RenderServices.DrawText(render.UiBatch, 11, $"{item.Item.FetchFormattedItemName()} {has}/{requirement.Quantity}", position + new Vector2(16, 6), new DrawInfo(0.6f)
            {
                Origin = new Vector2(0, 0.5f),
                Color = has >= requirement.Quantity ? Palette.Colors[PaletteColor.InteriorText] : Palette.Colors[PaletteColor.InteriorDisabled],
                CultureInvariant = true
            });
            position.Y += rowHeight;
        }
    }

    /// <summary>
    /// Lists break activities (each with whether it can be picked and how many of its book the
    /// linked chest holds) in itemsBox, and draws the selected one's effects and location in sideBox.
    /// </summary>
    public static void DrawRecipeListWithInfoBox(RenderContext render, IntRectangle sideBox, IntRectangle itemsBox, ImmutableArray<(bool Available, Guid Guid)> recipes,
        Guid linkedChest, in MenuInfo menuInfo, int length)
    {
        var skin = LibraryServices.GetUiSkin();
        var save = SaveServices.GetOrCreateSave();
        // Unlike DrawListView, length is used as given: an itemsBox 100 pixels high with length 4
        // gives rows of (100 - 32) / 4 = 17.
        int heightPerItem = Math.Max(14, Calculator.RoundToInt((itemsBox.Height - 32 /* scroll arrow height */) / (float)length));
        int selection = menuInfo.Disabled ? -1 : menuInfo.Selection;

        DrawScrollArrows(render, itemsBox, menuInfo, length);

        for (int i = menuInfo.Scroll; i < menuInfo.Scroll + length && i < recipes.Length; i++)
        {
            // An activity whose asset can't be found is skipped but keeps its slot, since row
            // positions come from the index.
            if (Game.Data.TryGetAsset<BreakActivityAsset>(recipes[i].Guid) is not BreakActivityAsset activity)
            {
                continue;
            }

            bool selected = selection == i;
            int xPos = itemsBox.X + (selected ? Calculator.RoundToInt(Ease.BackOut(Calculator.ClampTime(Game.NowUnscaled - menuInfo.LastMoved, 0.5f)) * 6 - 4) : 0);
            // Rows start 16 pixels down, below the up arrow, and step by row height plus a 2-pixel
            // gap.
            int yPos = itemsBox.Y + 16 + (heightPerItem + 2) * (i - menuInfo.Scroll);

            RenderServices.Draw9Slice(render.UiBatch, skin.Box.Selectable, new Rectangle(xPos + 16, yPos, itemsBox.Width - 32, heightPerItem), new DrawInfo(0.6f),
                new AnimationInfo(recipes[i].Available ? selected ? "on" : "off" : "disabled"));
            RenderServices.DrawPortrait(render.UiBatch, activity.SmallIcon, new Vector2(xPos + 30, yPos + heightPerItem / 2), new DrawInfo(0.58f));
            RenderServices.DrawText(render.UiBatch, (int)RoadFonts.PixelFont, activity.FetchName(), new Vector2(xPos + 43, yPos + heightPerItem / 2f - 0.5f), itemsBox.Width - 60, new DrawInfo(0.58f)
            {
                Origin = new Vector2(0, 0.5f),
                Color = recipes[i].Available ? Palette.Colors[4] : Palette.Colors[PaletteColor.InteriorDisabled],
                Outline = selected ? Palette.Colors[1] : null,
                Shadow = selected ? null : Palette.Colors[1],
            });

            // How many of the activity's first required item (its book) the linked chest holds.
            if (!activity.Requirements.IsDefaultOrEmpty)
            {
                int count = ItemServices.TotalItems(save, activity.Requirements[0].Item.Guid, new ItemServices.InventoryInformation { Chest = linkedChest });
                RenderServices.DrawText(render.UiBatch, 11, $"x{count}", new Vector2(xPos + itemsBox.Width - 22, yPos + heightPerItem / 2f), new DrawInfo(0.57f)
                {
                    Origin = new Vector2(1, 0.5f),
                    Color = Palette.Colors[PaletteColor.InteriorHidden],
                    CultureInvariant = true
                });
            }
        }

        if (selection >= 0 && selection < recipes.Length && Game.Data.TryGetAsset<BreakActivityAsset>(recipes[selection].Guid) is BreakActivityAsset selectedActivity)
        {
            DrawBreakActivity(render.UiBatch, sideBox, selectedActivity, 0.58f);
        }
    }

    /// <summary>
    /// Draws the up arrow once the list has scrolled and the down arrow while options remain below
    /// the visible rows, both centered across the box, 6 pixels inside its top and bottom edges.
    /// </summary>
    private static void DrawScrollArrows(RenderContext render, Rectangle box, in MenuInfo menuInfo, int length)
    {
        var skin = LibraryServices.GetUiSkin();
        if (menuInfo.Scroll > 0)
        {
            RenderServices.DrawSprite(render.UiBatch, skin.ScrollArrow, new Vector2(box.Left + box.Width / 2f, box.Top + 6), new DrawInfo(0.3f), new AnimationInfo("up"));
        }

        // Counts come from the menu's options, not the drawn items: with 10 options and 5 rows the
        // down arrow shows at scroll 4 (6 left) and hides at scroll 5.
        if (length < menuInfo.Options.Length - menuInfo.Scroll)
        {
            RenderServices.DrawSprite(render.UiBatch, skin.ScrollArrow, new Vector2(box.Left + box.Width / 2f, box.Bottom - 6), new DrawInfo(0.3f), new AnimationInfo("down"));
        }
    }
}
