using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Services.Info;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using System.Numerics;
using Road.Assets;
using Road.Assets.Inventory;
using Road.Components;
using Road.Components.Ui;
using Road.Core;
using Road.Core.Inventory;
using Road.Core.Runtime;
using Road.Core.Ui;
using Road.StateMachines;
using Road.StateMachines.Ui;
using Steamworks;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Color = Murder.Core.Graphics.Color;
using Rectangle = Murder.Core.Geometry.Rectangle;
using Murder.Assets.Input;

namespace Road.Services;

public static partial class UiServices
{
    /// <summary>
    /// A location is shown only when it has both the icon and the workbench name that are drawn.
    /// </summary>
    private static bool CanDisplay(this BreakActivityLocationInfo info) => info.SmallIcon.HasValue && info.WorkbenchName.HasValue;

    /// <summary>
    /// Bit flags that let DrawInstantEffectsBox leave out HealEffect and RecoverStamina entries
    /// while still drawing gold, item and inventory-space gains; SkipStaminaAndHealth takes the
    /// implicit value 1 after None's 0, so HasFlag tests it correctly.
    /// </summary>
    [Flags]
    public enum InstantEffectsFilter
    {
        None,
        SkipStaminaAndHealth
    }
    
    /// <summary>
    /// Draws the tired indicator above the player for 0.4 seconds of unscaled time after startTime:
    /// the icon rises with a back-out ease while its scale bounces up from 0 to full size. With no
    /// unique player entity the position is computed from Vector2.Zero instead.
    /// </summary>
    public static void DrawNoStamina(RenderContext render, Bang.World world, float startTime)
    {
                                                                                        // The time of the animation
        var tooTiredStomped = Calculator.ClampTime(Game.NowUnscaled - startTime, 0.4f);

        // Subtracted from the player position, so before the rise begins the icon already sits 24
        // pixels above the player.
        var offset = new Vector2(0, 24);  // hardcoded offset so it appears above the HUD item.
        var p = world.TryGetUniqueEntityPlayer();
        var playerPosition = p?.GetGlobalPosition() ?? Vector2.Zero;

        // At the start the ease is 0 and the icon is 24 pixels above the player; at the end it is
        // 1, putting it 32 pixels above, and the back-out curve overshoots that in between.
        var position = playerPosition - new Vector2(0, 8) * Ease.BackOut(tooTiredStomped) - offset;

        var libSkin = LibraryServices.GetUiSkin();
        // Drawn on GameUiBatch, the batch this code pairs with world positions; DrawAlertText does
        // the same.
        RenderServices.DrawSprite(render.GameUiBatch, libSkin.TooTired.Guid, position, new DrawInfo(0.6f)
        {
            Origin = new Vector2(0.5f, 0.5f),
            Scale = new Vector2(1, 1) * Ease.BounceOut(tooTiredStomped),
        });
    }

    /// <summary>
    /// Spawns a fresh entity that runs a MessagePrompt state machine built from info. Each call
    /// adds another entity; nothing here checks for a prompt that is already showing.
    /// </summary>
    public static void ShowMessagePrompt(Bang.World world, MessagePromptInfo info)
    {
        var e = world.AddEntity();

        StateMachineComponent<MessagePrompt> stateMachine = new(new MessagePrompt(info));
        e.SetStateMachine(stateMachine);

        e.SetDoNotPause();

        e.SetMessagePrompt();
    }

    [Flags]
    public enum RecipeDrawProperty
    {
        None,
        CheckForPlayerRequirements = 0x1,   // Will check for ItemRequirements, if true will darken the recipe. If the Entity and ItemRequirements are both null it will silently fail.
        ShowNew = 0x2,                      // Will show the New icon on top of the recipe.
    }


    /// <summary>
    /// Draws one scrolled page of an inventory grid: rows × columns tiles starting at the first
    /// index of the scrolled row, each a 25×25 nine-slice with the item icon, quantity and the
    /// badges that viewFlags turn on. currentSize caps how many slots are drawn while items may be
    /// shorter, so an index past items.Count draws an empty slot. Indexes at or past allowedSize
    /// get an over-capacity label.
    /// </summary>
    public static void DrawGridView(RenderContext render, Rectangle box, int rows, int columns, int allowedSize, int currentSize, IList<RuntimeItem> items, in MenuInfo menuInfo, ViewFlags viewFlags = ViewFlags.None)
    {
        // Font height picks between two layouts in several places below: fonts taller than 8
        // pixels get larger label offsets.
        int descriptionHeight = RoadFontServices.GetFontHeight(RoadFonts.PixelFont);

        var skin = LibraryServices.GetUiSkin();
        // A disabled menu uses -1, so no index matches and no tile is drawn in the selected state.
        int selection = menuInfo.Disabled ? -1 : menuInfo.Selection;

        Point tileSize = new(25, 25);
        int spacing = 3;

        // Moving the box one pixel left shifts every column, since each x position below is
        // computed from box.Left.
        box.X -= 1;

        // Tiles start 10 pixels in from the box corner, and each next tile steps by tile size plus
        // spacing, 28 pixels.
        Point startingPosition = new(10, 10);

        // Half of 25 rounds up to 13, the tile centre used to place icons and badges.
        var halfX = Calculator.CeilToInt(tileSize.X * 0.5f);
        var halfY = Calculator.CeilToInt(tileSize.Y * 0.5f);

        // Worked example: with Scroll 2 and 5 columns the page starts at item 10, and with 3 rows
        // it stops before item 25.
        int oStart = menuInfo.Scroll * columns;
        int oEnd = oStart + rows * columns;

        // Fetched once outside the loop, because every tile may check read or unlocked state on
        // it.
        var saveData = SaveServices.GetOrCreateSave();

        // The loop ends at the page end or at currentSize, whichever comes first, so slots past
        // currentSize are not drawn at all.
        for (int i = oStart; i < oEnd && i < currentSize; i++)
        {
            // Skips indexes that a negative Scroll would produce.
            if (i < 0)
                continue;

            // Column and row come from the absolute index, then the row is made relative to the
            // page: with 5 columns, item 12 at Scroll 2 lands in column 2 of page row 0.
            int x = i % columns;
            int y = Calculator.FloorToInt(i / columns) - menuInfo.Scroll;

            bool exists = i < items.Count;
            // Without ShowFadedIfDisabled every tile counts as enabled; with it, a tile is enabled
            // only when its option exists and is Enabled, so indexes beyond Options are drawn
            // faded.
            bool isEnabled = !viewFlags.HasFlag(ViewFlags.ShowFadedIfDisabled) || (i < menuInfo.Options.Length && menuInfo.Options[i].Enabled);

            // The trailing minus spacing lifts every row by 3 pixels; page row 1 has its top at
            // box.Top + 10 + 28 - 3.
            int yPos = Calculator.RoundToInt(box.Top + startingPosition.Y + (tileSize.Y + spacing) * y) - spacing;
            int xPos = Calculator.RoundToInt(box.Left + startingPosition.X + (tileSize.X + spacing) * x);

            bool selected = selection == i;

            var lastMoved = 0f;
            var lastMovedTween = 0f;

            if (selected)
            {
                // Whichever happened later, moving onto the tile or pressing it, restarts the
                // bounce.
                lastMoved = Math.Max(menuInfo.LastMoved, menuInfo.LastPressed);
                // The value runs from -2 to 0 over half a second, so the selected tile starts 2
                // pixels up and settles, dipping slightly below its resting place because the
                // back-out curve overshoots.
                lastMovedTween = Ease.BackOut(Calculator.ClampTime(Game.NowUnscaled - lastMoved, 0.5f)) * 2 - 2;

                yPos += Calculator.RoundToInt(lastMovedTween);
            }

            // The frame animation is on when selected, off for a present and enabled item, and
            // disabled for empty or faded slots; a selected slot shows on even when it is empty.
            RenderServices.Draw9Slice(render.UiBatch, skin.Box.Selectable, new Rectangle(xPos, yPos, tileSize.X, tileSize.Y), new DrawInfo(0.6f),
                new AnimationInfo(selected ? "on" : exists && isEnabled ? "off" : "disabled"));

            if (exists)
            {
                var runtimeItem = items[i];

                // Items with no small icon skip the sprite but still get their quantity and
                // badges.
                if (runtimeItem.Item.SmallInventoryIcon.Sprite != Guid.Empty)
                {
                    var spr = Game.Data.GetAsset<SpriteAsset>(runtimeItem.Item.SmallInventoryIcon.Sprite);
                    // The icon is centred one pixel left of the tile midpoint, and faded tiles
                    // tint it with the disabled interior colour.
                    RenderServices.DrawSprite(render.UiBatch, spr, new(xPos + halfX - 1, Calculator.CeilToInt(yPos + halfY)), new DrawInfo(0.58f)
                    {
                        Color = isEnabled ? Color.White : Palette.Colors[PaletteColor.InteriorDisabled]
                    }, new AnimationInfo(runtimeItem.Item.SmallInventoryIcon.AnimationId));
                }

                // A stack of one shows no number; larger stacks print the count culture-invariant,
                // with origin (1,1) placing the text's bottom-right corner 2 pixels inside the
                // tile's.
                if (runtimeItem.Quantity > 1)
                {
                    string quantity = $"{runtimeItem.Quantity}";
                    RenderServices.DrawText(render.UiBatch, 11, quantity, new Vector2(xPos + tileSize.X - 2, yPos + tileSize.Y - 2),
                        new DrawInfo(0.55f) { Origin = new Vector2(1, 1), Color = isEnabled ? Palette.Colors[PaletteColor.InteriorText] : Palette.Colors[PaletteColor.InteriorHidden], Outline = Palette.Colors[PaletteColor.InteriorOutline], CultureInvariant = true });
                }

                // Only pet-food items get the quality sticker: the good sticker for GoodQuality
                // and the bad one for any other quality.
                if (viewFlags.HasFlag(ViewFlags.ShowFoodQualityStamp) && runtimeItem.Item.PetFood is { } petFoodInfo)
                {
                    var icon = petFoodInfo.Quality == ItemFoodQuality.GoodQuality ? skin.Icons.GoodQualitySticker : skin.Icons.BadQualitySticker;

                    RenderServices.DrawPortrait(render.UiBatch, icon, new Vector2(xPos + 8, yPos + tileSize.Y - 2), new DrawInfo(0.56f));
                }

                if (selected)
                {
                    // Name label for the selected tile: the text is drawn centred above the tile,
                    // then a rounded box sized from the measured width is drawn at a nearby sort.
                    if (viewFlags.HasFlag(ViewFlags.DrawItemName))
                    {
                        var name = items[i].Item.FetchFormattedItemName();

                        // The label sits 8 pixels above the tile for fonts taller than 8 and 5
                        // pixels above for smaller ones; the backing box height follows the same
                        // switch.
                        var size = RenderServices.DrawText(render.UiBatch, 11, name,
                            new Vector2(xPos + halfX, yPos - (descriptionHeight > 8 ? 8 : 5)),
                            new DrawInfo(0.31f)
                            {
                                Origin = new Vector2(0.5f, 0),
                                Color = Palette.Colors[PaletteColor.InteriorOutline],
                                Outline = Palette.Colors[PaletteColor.InteriorText]
                            });

                        // Worked example: a name 40 pixels wide gives halfWidth 26, so the backing
                        // box is 52 pixels wide and centred on the tile's midpoint.
                        float halfWidth = size.X / 2f + 6; // padding
                        RenderServices.Draw9Slice(render.UiBatch, skin.RectRoundedSmall, new Rectangle(xPos + halfX - halfWidth - 1f, yPos - (descriptionHeight > 8 ? 9 : 7), halfWidth * 2, descriptionHeight > 8 ? 14 : 11), new DrawInfo(0.33f));
                    }

                    if (viewFlags.HasFlag(ViewFlags.ShowItemSellPrice))
                    {
                        var data = SaveServices.GetOrCreateSave();
                        // The price stays hidden until the save records that this item has been
                        // sold at least once.
                        bool playerKnowsPrice = data.HasSoldItem(items[i].AssetGuid);

                        // Produces, for example, $12 for a known sell price of 12, or ? when the
                        // price is unknown.
                        string price = $"{(playerKnowsPrice ? $"${items[i].Item.SellPrice}" : "?")}";

                        _ = RenderServices.DrawText(render.UiBatch, 11, price,
                            new Vector2(xPos + tileSize.X * 0.5f + 2, yPos + tileSize.Y + 3),
                            new DrawInfo(0.31f)
                            {
                                Origin = new Vector2(0.5f, 0),
                                Color = playerKnowsPrice ? Palette.Colors[PaletteColor.InteriorNumber] : Palette.Colors[PaletteColor.InteriorHidden],
                                Shadow = playerKnowsPrice ? Palette.Colors[PaletteColor.InteriorOutline] : Palette.Colors[PaletteColor.InteriorDisabled],
                                CultureInvariant = true
                            }).X;

                        // The price tag follows the selection bounce horizontally by adding
                        // lastMovedTween to x, while the tile itself bounced vertically.
                        RenderServices.DrawSprite(render.UiBatch, skin.ShopUi.PriceTagGridVertical, new Vector2(xPos - 5 + lastMovedTween, Calculator.CeilToInt(yPos + halfY) - 3), new DrawInfo(0.33f));
                    }
                }

                // The new-item badge needs the flag, an item not marked DoNotNotify, and no record
                // in the save of its description being read.
                if (viewFlags.HasFlag(ViewFlags.ShowNewItems) && !runtimeItem.Item.Flags.HasFlag(ItemFlags.DoNotNotify) && !saveData.HasReadItemDescription(runtimeItem.AssetGuid))
                {
                    var icon = skin.Icons.NewItemIcon;   // !NewItemIcon
                    // Offsetting each badge's animation start by its index keeps neighbouring
                    // tiles from pulsing in step.
                    RenderServices.DrawSprite(render.UiBatch, icon.Sprite, new Vector2(xPos + tileSize.X * 0.5f, Calculator.CeilToInt(yPos + halfY)), new DrawInfo(0.58f), new AnimationInfo(icon.AnimationId) { Start = i * 3.41f });
                }


                if (viewFlags.HasFlag(ViewFlags.ShowItemStatusIcon))
                {
                    // Items tied to an Aurora break activity show the question icon once Aurora's
                    // job is available and the lock icon before; items with no related activity, a
                    // missing asset or another category show nothing.
                    var breakActivityGuid = ItemServices.GetRelatedBreakActivity(runtimeItem.AssetGuid);
                    if (breakActivityGuid != Guid.Empty)
                    {
                        var asset = Game.Data.TryGetAsset<BreakActivityAsset>(breakActivityGuid);
                        if (asset is not null && asset.Category == BreakActivityCategory.Aurora)
                        {
                            var icon = saveData.IsNpcJobAvailable(NpcId.Aurora) ? skin.Icons.QuestionItemIcon : skin.Icons.LockedItemIcon;
                            RenderServices.DrawSprite(render.UiBatch, icon.Sprite, new Vector2(xPos + tileSize.X * 0.5f, Calculator.CeilToInt(yPos + halfY)), new DrawInfo(0.58f), new AnimationInfo(icon.AnimationId) { Start = i * 3.41f });
                        }
                    }
                }
                

                // allowedSize can be below currentSize, so the grid can show items held beyond
                // capacity, each with the Over label.
                if (i >= allowedSize)
                {
                    RenderServices.DrawText(render.UiBatch, 11, RoadGame.Resources.Items.Over, new Vector2(xPos + tileSize.X * 0.5f, yPos + tileSize.Y - 4),
                        new DrawInfo(0.35f)
                        {
                            Origin = new Vector2(0.5f, 0),
                            Color = Palette.Colors[PaletteColor.InteriorText],
                            Outline = Palette.Colors[PaletteColor.InteriorOutline]
                        });
                }

                // Equipped items get a label at the top of the tile, drawn whether or not they are
                // selected.
                if ( runtimeItem.IsEquipped)
                {
                    RenderServices.DrawText(render.UiBatch, 11, RoadGame.Resources.Items.Equipped, new Vector2(xPos + tileSize.X * 0.5f, yPos - 1),
                        new DrawInfo(0.35f)
                        {
                            Origin = new Vector2(0.5f, 0),
                            Color = Palette.Colors[PaletteColor.InteriorText],
                            Outline = Palette.Colors[PaletteColor.InteriorOutline]
                        });
                }
            }
        }
    }


    /// <summary>
    /// Draws a scrolled vertical list of modifier rows inside box, length rows at a time, with
    /// arrows when rows are hidden above or below. Row height spreads the box height minus 32
    /// pixels for arrows over the rows, never below 14, and the stack is centred vertically; each
    /// present row's content is drawn by UiListServices.DrawItemOnList at a sort 0.02 lower than
    /// its frame.
    /// </summary>
    public static void DrawModifierListView(RenderContext render, Rectangle box, IList<RuntimeModifierInfo> modifiers, in MenuInfo menuInfo, int length, float sort = 0.6f)
    {
        var itemsCount = modifiers.Count;
        var menuInfoLength = menuInfo.Length;

        // A mismatch is only logged: drawing goes on, with the modifier count deciding which rows
        // have content and the menu options deciding the down arrow.
        if (itemsCount != menuInfoLength)
        {
            GameLogger.Warning("Inconsistent length of modifiers and menu info.");
        }

        var skin = LibraryServices.GetUiSkin();

        // Worked example: box height 132 and length 5 give (132 - 32) / 5 = 20 pixels per row.
        var heightPerItem = Math.Max(14, Calculator.RoundToInt((box.Height - 32 /* scroll arrow height */) / length));
        // Continuing the example, five 20-pixel rows plus 2 pixels of gap each take 110 pixels,
        // and offset is (132 - 110) / 2 = 11, centring the stack in the box.
        var offset = Calculator.RoundToInt(-(heightPerItem * length + 2 * length - box.Height) / 2f);

        int selection = menuInfo.Disabled ? -1 : menuInfo.Selection;

        // Draw scroll arrows
        if (menuInfo.Scroll > 0)
        {
            RenderServices.DrawSprite(render.UiBatch, skin.ScrollArrow, new Vector2(box.Left + box.Width / 2f, box.Top + 6), new DrawInfo(0.3f),
                    new AnimationInfo("up"));
        }

        // The down arrow shows while options remain past the visible window: with 8 options and
        // length 5 it shows at Scroll 2 but not at Scroll 3.
        if (length < menuInfo.Options.Length - menuInfo.Scroll)
        {
            RenderServices.DrawSprite(render.UiBatch, skin.ScrollArrow, new Vector2(box.Left + box.Width / 2f, box.Bottom - 6), new DrawInfo(0.3f),
                new AnimationInfo("down"));
        }

        // The loop always covers length slots, so a list shorter than the window draws disabled
        // frames in the empty ones.
        for (int i = menuInfo.Scroll; i < length + menuInfo.Scroll; i++)
        {
            bool exists = i < itemsCount;

            int yPos = Calculator.RoundToInt(box.Top + offset + (heightPerItem + 2) * (i - menuInfo.Scroll));
            int xPos = Calculator.RoundToInt(box.Left);

            // An empty slot is never drawn selected, even if Selection points at it.
            bool selected = exists && selection == i;

            if (selected)
            {
                // The selected row slides from 4 pixels left of its place to 2 pixels right over
                // half a second after the last move.
                xPos += Calculator.RoundToInt(Ease.BackOut(Calculator.ClampTime(Game.NowUnscaled - menuInfo.LastMoved, 0.5f)) * 6 - 4);
            }

            // The frame is inset 16 pixels on each side, while the full row rectangle goes to
            // DrawItemOnList.
            RenderServices.Draw9Slice(render.UiBatch, skin.Box.Selectable, new Rectangle(xPos + 16, yPos, box.Width - 32, heightPerItem), new DrawInfo(sort),
                    new AnimationInfo(exists ? selected ? "on" : "off" : "disabled"));

            if (exists)
            {
                var modifier = modifiers[i];
                
                UiListServices.DrawItemOnList(render, modifier, new(xPos, yPos, box.Width, heightPerItem), selected, sort - 0.02f);
            }
        }
    }


    /// <summary>
    /// Same layout as DrawModifierListView for crafting recipes, with the frame at a fixed 0.6 sort
    /// and no length check; recipes.Length decides which slots hold content while menuInfo.Options
    /// decides the down arrow.
    /// </summary>
    public static void DrawRecipeListView(RenderContext render, Rectangle box, ImmutableArray<RecipeInfo> recipes, in MenuInfo menuInfo, int length)
    {
        var skin = LibraryServices.GetUiSkin();

        var heightPerItem = Math.Max(14, Calculator.RoundToInt((box.Height - 32 /* scroll arrow height */) / length));
        var offset = Calculator.RoundToInt(-(heightPerItem * length + 2 * length - box.Height) / 2f);

        int selection = menuInfo.Disabled ? -1 : menuInfo.Selection;

        // Draw scroll arrows
        if (menuInfo.Scroll > 0)
        {
            RenderServices.DrawSprite(render.UiBatch, skin.ScrollArrow, new Vector2(box.Left + box.Width / 2f, box.Top + 6), new DrawInfo(0.3f),
                    new AnimationInfo("up"));
        }

        if (length < menuInfo.Options.Length - menuInfo.Scroll)
        {
            RenderServices.DrawSprite(render.UiBatch, skin.ScrollArrow, new Vector2(box.Left + box.Width / 2f, box.Bottom - 6), new DrawInfo(0.3f),
                new AnimationInfo("down"));
        }

        for (int i = menuInfo.Scroll; i < length + menuInfo.Scroll; i++)
        {
            bool exists = i < recipes.Length;

            int yPos = Calculator.RoundToInt(box.Top + offset + (heightPerItem + 2) * (i - menuInfo.Scroll));
            int xPos = Calculator.RoundToInt(box.Left);

            bool selected = exists && selection == i;

            if (selected)
            {
                xPos += Calculator.RoundToInt(Ease.BackOut(Calculator.ClampTime(Game.NowUnscaled - menuInfo.LastMoved, 0.5f)) * 6 - 4);
            }

            RenderServices.Draw9Slice(render.UiBatch, skin.Box.Selectable, new Rectangle(xPos + 16, yPos, box.Width - 32, heightPerItem), new DrawInfo(0.6f),
                    new AnimationInfo(exists ? selected ? "on" : "off" : "disabled"));

            if (exists)
            {
                var recipe = recipes[i];

                // DrawItemOnList gets its default sort here, whereas the modifier list passes sort
                // minus 0.02.
                UiListServices.DrawItemOnList(render, recipe, new Rectangle(xPos, yPos, box.Width, heightPerItem), selected);
            }
        }
    }

    /// <summary>
    /// Draws the item detail panel into rect from top to bottom by moving a running text cursor:
    /// optional big icon, name banner, tier pill, wrapped description, then badges along the
    /// bottom-right whose horizontal offset accumulates so each later badge sits further left. The
    /// description falls back to the dialogue-provided text when the item carries none.
    /// </summary>
    public static void DrawItemDescription(Batch2D batch, IntRectangle rect, RuntimeItem item, Vector2 padding, ItemDescriptionFlags flags = ItemDescriptionFlags.None)
    {
        var skin = LibraryServices.GetUiSkin();
        var gifts = LibraryServices.GetGiftTracker();

        // The ornate frame uses sort 0.9, the highest value in the panel.
        RenderServices.Draw9Slice(batch, skin.Box.Ornate, rect, new DrawInfo(0.9f) /* !ItemBox */);
        // padding for the borders
        var textBottomLeft = rect.TopLeft + padding + new Vector2(18, 6);

        var descriptionHeight = RoadFontServices.GetFontHeight(RoadFonts.PixelFont);

        // Item icons
        {
            // Only items with a big icon reserve the 140×114 picture box; the cursor then moves
            // 118 pixels down, 4 more than the box height.
            if (item.Item.BigInventoryIcon.Sprite != Guid.Empty)
            {
                RenderServices.Draw9Slice(batch, skin.Box.Simple, new Rectangle(rect.Center.X - 140f / 2, textBottomLeft.Y + 2, 140, 114), new DrawInfo(0.8f) /* !ItemBox */);

                var spr = Game.Data.GetAsset<SpriteAsset>(item.Item.BigInventoryIcon.Sprite);

                RenderServices.DrawSprite(batch, spr, new Vector2(rect.Center.X, textBottomLeft.Y + 4), new DrawInfo(0.65f)
                {
                    Origin = new Vector2(0.5f, 0)
                }, new AnimationInfo(item.Item.BigInventoryIcon.AnimationId));

                textBottomLeft.Y += 118;
            }
        }

        int yOffset = descriptionHeight > 8 ? 0 : 0;

        // Item name
        var nameSize = RenderServices.DrawText(batch, 12, item.UpperCaseName, new Vector2(rect.X + (float)rect.Width / 2 - 0.5f, textBottomLeft.Y + 1 + (float)descriptionHeight / 2 + yOffset), rect.Width - 6, new DrawInfo(0.6f)
        {
            Origin = new Vector2(0.5f, 0),
            Color = Palette.Colors[PaletteColor.InteriorNumber],
            Outline = Palette.Colors[PaletteColor.InteriorOutline],
            Shadow = Palette.Colors[PaletteColor.InteriorOutline],
        });
        // The banner spans the full panel width and is as tall as the measured name plus 5 plus
        // one font height; the tier pill drawn next straddles its lower edge.
        var titleBox = new Rectangle(rect.X, textBottomLeft.Y, rect.Width, nameSize.Y + 5 + descriptionHeight);
        RenderServices.DrawRectangleOutline(batch, titleBox, Palette.Colors[PaletteColor.InteriorOutline], 1, 0.64f);
        RenderServices.DrawRectangle(batch, titleBox, Palette.Colors[PaletteColor.InteriorDisabled], 0.65f);

        textBottomLeft.Y += nameSize.Y;

        // Item tier
        {
            string itemTier = ItemServices.FetchItemTier(item.Item);
            float width = RoadFontServices.GetLineWidth(RoadFonts.PixelFont, itemTier);
            // The pill is centred about one pixel below the banner's bottom edge, 12 pixels wider
            // than the tier text and 12 pixels plus one font height tall; with an 8-pixel font and
            // 30 pixels of text it is 42×20.
            var item_tier_inner_box = IntRectangle.CenterRectangle(new Vector2(rect.X + rect.Width / 2, textBottomLeft.Y + 6 + descriptionHeight), width + 12, 12 + descriptionHeight);

            // Drawing the same rounded shape grown by one pixel in the outline colour, then the
            // normal one, gives the pill a one-pixel border.
            RenderServices.Draw9Slice(batch, skin.RectRoundedSmall, item_tier_inner_box.Expand(1), new DrawInfo(0.68f)
            {
                Color = Palette.Colors[PaletteColor.InteriorOutline]
            });

            RenderServices.Draw9Slice(batch, skin.RectRoundedSmall, item_tier_inner_box, new DrawInfo(0.61f));

            RenderServices.DrawText(batch, 11, itemTier, new Vector2(rect.X + rect.Width / 2, textBottomLeft.Y + 4 + descriptionHeight / 2), 80, new DrawInfo(0.6f)
            {
                Origin = new Vector2(0.5f, 0),
                Color = Palette.Colors[PaletteColor.InteriorOutline],
            });
            textBottomLeft.Y += descriptionHeight;
        }

        // Item description
        var inner_box = new Rectangle(textBottomLeft.X - 10, textBottomLeft.Y + 17, rect.Width - 20 /* padding */, 10 /* bottom padding */);

        // The description starts 10 pixels left of the cursor and 17 below it, and wraps at the
        // panel width minus 20 for tall fonts or minus 15 otherwise.
        RenderServices.DrawText(batch, 11, item.Description ?? RoadDialogueServices.GetItemDescription(item.Item), new Vector2(textBottomLeft.X - 10, textBottomLeft.Y + 17), rect.Width - (descriptionHeight > 8 ? 20 : 15), new DrawInfo(0.85f)
        {
            Color = Palette.Colors[PaletteColor.InteriorText],
            Shadow = Palette.Colors[PaletteColor.InteriorOutline],
        });

        // Offsets measured from the panel's bottom-right corner; each drawn badge adds to the
        // horizontal one.
        int xOffsetFromRight = 0;
        int yOffsetFromRight = 0;

        var breakActivityGuid = ItemServices.GetRelatedBreakActivity(item.AssetGuid);
        if (breakActivityGuid != Guid.Empty)
        {
            var asset = Game.Data.TryGetAsset<BreakActivityAsset>(breakActivityGuid);
            if (asset is not null && asset.Category == BreakActivityCategory.Aurora)
            {
                // The seal's returned height is not used here; a fixed 115 pixels of width is
                // reserved for the badges that follow.
                DrawAuroraSeal(batch, skin, rect.BottomRight, AuroraSealFlags.None);
                xOffsetFromRight +=  115;
            }
        }

        if (flags.HasFlag(ItemDescriptionFlags.ShowInventoryCount))
        {
            RenderServices.DrawPortrait(batch, skin.Icons.Backpack, rect.BottomRight - new Vector2(16 + xOffsetFromRight, 14), new DrawInfo(0.55f));
            // The count is read from the save, and zero is drawn in the disabled colour.
            int quantity = SaveServices.GetOrCreateSave().GetItemQuantity(item.AssetGuid);
            RenderServices.DrawText(batch, 11, $"{quantity}", rect.BottomRight - new Vector2(24, 5), new DrawInfo(0.52f)
            {
                Origin = new Vector2(1, 1),
                Color = quantity == 0 ? Palette.Colors[PaletteColor.InteriorDisabled] : Palette.Colors[PaletteColor.InteriorText],
                Outline = Palette.Colors[PaletteColor.InteriorOutline],
            });

            xOffsetFromRight += 25;
        }

        // The gift icon also needs the gift tracker to report that this item can be gifted.
        if (flags.HasFlag(ItemDescriptionFlags.ShowCanBeGifted) && gifts.CheckCanBeGifted(item.AssetGuid))
        {
            RenderServices.DrawPortrait(batch, skin.Icons.GiftIcon, rect.BottomRight - new Vector2(16 + xOffsetFromRight, 14 + yOffsetFromRight), new DrawInfo(0.55f));
        }
    }


    /// <summary>
    /// Flags for DrawAuroraSeal; CannotOverflow moves the seal 14 pixels left and 14 up and
    /// switches its frame to the simple ribbon.
    /// </summary>
    [Flags]
    public enum AuroraSealFlags
    { 
        None = 0,
        CannotOverflow = 1
    }
    
    /// <summary>
    /// Draws the Aurora seal badge hanging up and left from anchor: two right-aligned text lines, a
    /// seal icon that is locked or not depending on whether Aurora's job is available, and a frame
    /// sized from the measured text. Returns the frame height.
    /// </summary>
    public static int DrawAuroraSeal(Batch2D batch, UiSkinAsset skin, Point anchor, AuroraSealFlags flags)
    {
        bool auroraEnabled = SaveServices.GetOrCreateSave().IsNpcJobAvailable(NpcId.Aurora);

        // The local is true when CannotOverflow is set; every offset below that tests it belongs
        // to that compact variant.
        bool overflow = flags.HasFlag(AuroraSealFlags.CannotOverflow);
        int xOffset = overflow ? -14 : 0;
        // The anchor moves up 14, but the text positions add 14 back, so in the compact variant
        // the text ends only 3 pixels lower than normal while the frame and icon move up 14.
        anchor.Y += overflow ? -14 : 0; 

        Vector2 additionalSealOffset = new Vector2(xOffset + 2, -24 + (overflow ? 3 : 0));
        Vector2 aurora = RenderServices.DrawText(batch, 11, 
            RoadGame.Resources.Items.AdvancedManual, anchor + new Vector2(additionalSealOffset.X, additionalSealOffset.Y + (overflow ? 14 : 0)), new DrawInfo(0.5f)
            {
                Origin = new Vector2(1, 1),
                Color = Palette.Colors[PaletteColor.InteriorNumber],
                Outline = Palette.Colors[PaletteColor.InteriorHidden]
            });
        // The second line is placed one first-line height further down, since aurora.Y is added to
        // its y; it reads TalkToAurora when the job is open and UnlockAtUnknown otherwise.
        Vector2 talk = RenderServices.DrawText(batch, 11, 
            auroraEnabled ? RoadGame.Resources.Items.TalkToAurora : RoadGame.Resources.Items.UnlockAtUnknown, anchor + new Vector2(additionalSealOffset.X, aurora.Y + additionalSealOffset.Y + (overflow ? 14 : 0)), new DrawInfo(0.5f)
            {
                Origin = new Vector2(1, 1),
                Color = Palette.Colors[PaletteColor.InteriorText],
                Shadow = Palette.Colors[PaletteColor.InteriorHidden]

            });
        // Content size: the wider of the two lines, and their combined height plus 4.
        Vector2 end = new Vector2(Math.Max(aurora.X, talk.X), aurora.Y + talk.Y + 4);

        Point offset = new Point(end.X + 28, end.Y + (overflow ? 6 : 22)); // Padding
        var skinToUseInThisCase = overflow ? skin.Box.RibbonSimple : skin.ScrollBorder;

        RenderServices.DrawPortrait(batch, auroraEnabled ? skin.Icons.AuroraSeal : skin.Icons.AuroraSealLocked, (anchor - offset + new Point(xOffset + 6, 20)), new DrawInfo(0.55f));
        // The frame's top-left is anchor minus its size, nudged 18 plus xOffset to the right and 6
        // down, so it hangs up and to the left of the anchor.
        RenderServices.Draw9Slice(batch, skinToUseInThisCase, new IntRectangle(anchor - offset + new Point(xOffset + 18, 6), offset), new DrawInfo(0.6f));

        // DrawItemDescription discards this value.
        return offset.Y;
    }

    /// <summary>
    /// Overload with no text offset.
    /// </summary>
    public static float DrawButton(Batch2D batch, IntRectangle rect, string text, ButtonStyle style, float sort)
    {
        return DrawButton(batch, rect, text, style, sort, Point.Zero);
    }



    /// <summary>
    /// Draws a styled nine-slice button with its label and returns the button height. A height of
    /// -1 means auto-size: the label is drawn top-anchored first and the frame becomes the measured
    /// text height plus 6; otherwise the label is centred vertically in the given rect.
    /// </summary>
    public static float DrawButton(Batch2D batch, IntRectangle rect, string text, ButtonStyle style, float sort, Point textOffset)
    {
        int descriptionHeight = RoadFontServices.GetFontHeight(RoadFonts.PixelFont);

        if (rect.Height == -1)
        {
            int expectedPaddingY = descriptionHeight > 8 ? 3 : 4;
            // Label x is the inner area's left edge, 5 pixels in plus the left padding, plus
            // TextAlignment times the inner width, and the origin uses the same TextAlignment, so
            // 0 aligns left, 0.5 centres and 1 aligns right. The wrap width drops both side
            // paddings and ExtraPaddingRight; adding rect.Height adds -1 to y here.
            Point bounce = batch.DrawText(style.Font, text,
            new Vector2(rect.X + 5 + (rect.Width - 10) * style.TextAlignment + style.ExtraPaddingX.X /* is left*/, rect.Y + expectedPaddingY + rect.Height) + textOffset, rect.Width - 10 - style.ExtraPaddingX.X - style.ExtraPaddingX.Y /* is right*/ - style.ExtraPaddingRight,
            new DrawInfo(sort - 0.01f) { Origin = new Vector2(style.TextAlignment, 0), Color = style.TextColor, Shadow = style.TextShadowColor, Outline = style.TextOutlineColor });

            // Worked example: a one-line label 9 pixels tall gives a 15-pixel button, and a
            // two-line label of 18 gives 24.
            rect.Height = bounce.Y + 6;
        }
        else

            _ = batch.DrawText(style.Font, text, new Vector2(rect.X + 5 + (rect.Width - 10) * style.TextAlignment + style.ExtraPaddingX.X /* is left*/, rect.Y + rect.Height * 0.5f - (descriptionHeight > 8 ? 0.5f : 0)) + textOffset, rect.Width - 10 - style.ExtraPaddingX.X - style.ExtraPaddingX.Y /* is right*/ - style.ExtraPaddingRight,
        new DrawInfo(sort - 0.01f) { Origin = new Vector2(style.TextAlignment, 0.5f), Color = style.TextColor, Shadow = style.TextShadowColor, Outline = style.TextOutlineColor });


        // With outline we don't use 9 slice
        if (style.OutlineColor is not null)
        {
            // Both branches draw the same nine-slice; they differ only in whether the style's
            // outline colour goes into DrawInfo.
            batch.Draw9Slice(style.Sprite.Sprite, rect, new DrawInfo(sort)
            {
                Outline = style.OutlineColor
            }, new AnimationInfo(style.Sprite.AnimationId));
        }
        else
        {
            batch.Draw9Slice(style.Sprite.Sprite, rect, new DrawInfo(sort), new AnimationInfo(style.Sprite.AnimationId));
        }

        // After the auto-size branch this is the computed height, not -1.
        return rect.Height;
    }

    /// <summary>
    /// Overload with no ButtonSettings.
    /// </summary>
    public static float DrawButton(RenderContext render, float width, Vector2 topLeft, string actionName, bool selected, Vector2 extraBounce, float sort)
    {
        return DrawButton(render, width, topLeft, actionName, selected, extraBounce, sort, ButtonSettings.None);
    }

    /// <summary>
    /// Draws the standard selectable menu button at topLeft plus extraBounce and returns 16 as the
    /// row advance whatever the font. The frame is 14 pixels tall, or 16 with fonts taller than 8,
    /// and the label is centred 2 pixels left of the frame's midpoint.
    /// </summary>
    public static float DrawButton(RenderContext render, float width, Vector2 topLeft, string actionName, bool selected, Vector2 extraBounce, float sort, ButtonSettings settings)
    {
        var libSkin = LibraryServices.GetUiSkin();
        var box9SliceSelectable = new CachedNineSlice(libSkin.Box.Selectable);

        int descriptionHeight = RoadFontServices.GetFontHeight(RoadFonts.PixelFont);

        box9SliceSelectable.Draw(render.UiBatch, new Rectangle(topLeft.X + extraBounce.X, topLeft.Y + 1 + extraBounce.Y, width, 14 + (descriptionHeight > 8 ? 2 : 0)), new DrawInfo(sort + 0.01f),
            new AnimationInfo(selected ? "on" : "off"));

        // Deactivated decides the colour before selection does; otherwise selected labels use the
        // number colour and the rest the plain text colour.
        RenderServices.DrawText(render.UiBatch, 11, actionName, new Vector2(topLeft.X - 2 + extraBounce.X, topLeft.Y + extraBounce.Y - (descriptionHeight > 8 ? 2 : 0)) + new Vector2(width / 2, 4),
            new DrawInfo(sort)
            {
                Origin = new Vector2(0.5f, 0),
                Color = settings.HasFlag(ButtonSettings.Deactivated) ? Palette.Colors[PaletteColor.InteriorDisabled] : Palette.Colors[selected ? PaletteColor.InteriorNumber : PaletteColor.InteriorText],
                Shadow = Palette.Colors[PaletteColor.InteriorOutline]
            });

        return 16;
    }

    /// <summary>
    /// Overload with no ButtonSettings.
    /// </summary>
    public static float DrawButtonWithRectangle(RenderContext render, float width, Vector2 topLeft, string actionName, bool selected, Vector2 extraBounce, float sort)
    {
        return DrawButtonWithRectangle(render, width, topLeft, actionName, selected, extraBounce, sort, ButtonSettings.None);
    }

    /// <summary>
    /// When extraBounce has a value, a filled rectangle 2 pixels beyond each side and 18 tall is
    /// drawn at sort + 0.05 before the button itself.
    /// </summary>
    public static float DrawButtonWithRectangle(RenderContext render, float width, Vector2 topLeft, string actionName, bool selected, Vector2 extraBounce, float sort, ButtonSettings settings)
    {
        if (extraBounce.HasValue())
        {
            RenderServices.DrawRectangle(render.UiBatch, new Rectangle(topLeft.X - 2, topLeft.Y - 1, width + 4, 18), Palette.Colors[PaletteColor.InteriorHidden], sort + 0.05f);
        }

        return DrawButton(render, width, topLeft, actionName, selected, extraBounce, sort, settings);
    }

    /// <summary>
    /// Draws one item tile for an item asset id with the same selection bounce as DrawGridView,
    /// driven by the caller's selectionTime. An id with no item asset gets a disabled empty frame,
    /// or an on frame when selected, and nothing else.
    /// </summary>
    internal static void DrawItemTile(Batch2D batch, Guid itemGuid, Vector2 position, bool isSelected, float selectionTime)
    {
        var libSkin = LibraryServices.GetUiSkin();
        // The tile is 28 by 28 pixels; the icon is centred at half of that, 14,14.
        Point halfSize = new(28, 28);
        var itemData = Game.Data.TryGetAsset<ItemAsset>(itemGuid);

        bool exists = itemData is not null;

        if (isSelected)
        {
            float lastMoved = Calculator.ClampTime(Game.NowUnscaled - selectionTime, 0.5f);
            var lastMovedTween = Ease.BackOut(lastMoved) * 2 - 2;

            // Same -2 to 0 lift over half a second as the grid, rounded to whole pixels.
            position.Y += Calculator.RoundToInt(lastMovedTween);
        }

        RenderServices.Draw9Slice(batch, libSkin.Box.Selectable, new(position.X, position.Y, halfSize.X, halfSize.Y), new DrawInfo(0.6f),
        new AnimationInfo(isSelected ? "on" : exists ? "off" : "disabled"));

        if (itemData is null)
        {
            return;
        }

        if (itemData.Item.SmallInventoryIcon.Sprite != Guid.Empty)
        {
            var spr = Game.Data.GetAsset<SpriteAsset>(itemData.Item.SmallInventoryIcon.Sprite);
            RenderServices.DrawSprite(batch, spr, position + new Vector2(14, 14), new DrawInfo(0.35f), new AnimationInfo(itemData.Item.SmallInventoryIcon.AnimationId));
        }
    }

    /// <summary>
    /// Draws the control hints in the bottom-right corner, one boxed row per entry stacked 39
    /// pixels upward, each with its bound input icon; tweenIn slides the stack in from the right
    /// and tweenOut pushes it out further.
    /// </summary>
    public static void DrawButtonsTutorial(RenderContext render, ImmutableArray<ButtonTutorialInfo> infos, float tweenIn = 1, float tweenOut = 0, float addedAt = 0)
    {
        // Nothing is drawn in recording mode.
        if (RoadGame.RecordingMode)
            return;

        // Skipped when not yet tweened in at all or fully tweened out.
        if ((tweenIn == 0 || tweenOut == 1) )
            return;

        int descriptionHeight = RoadFontServices.GetFontHeight(RoadFonts.PixelFont);

        for (int i = 0; i < infos.Length; i++)
        {
            // At tweenIn 0 this is -20 and at 1 it is 0; since it is subtracted from x, the rows
            // start 20 pixels to the right and ease into place.
            float tweenX = -(1 - Ease.CubeOut(tweenIn)) * 20;

            // HUD going out
            if (tweenOut != 0)
            {
                // At tweenOut 1 the rows would be 75 pixels further right, but that case returned
                // above, so this only moves the partial exit.
                tweenX -= tweenOut * 75;    // Further move it to the right
            }

            var info = infos[i];

            // Box width is the text width plus 10, at least 84: a 50-pixel hint still gets an
            // 84-pixel box.
            int rectWidth = Math.Max(84, Calculator.RoundToInt(MurderFontServices.GetLineWidth(11, info.Text) + 10));
            // The first row sits 100 pixels above the camera's bottom and its box width plus 10
            // from the right edge; row i is 39 × i pixels higher.
            var position = render.Camera.Size - new Point(rectWidth + 10, 100) - new Point(tweenX, i * 39);
            // Box height is 19 for fonts taller than 8, else 18, and the box starts 8 pixels right
            // of the text anchor.
            var rect = new Rectangle(position.X + 8, position.Y, Math.Max(84, rectWidth), descriptionHeight > 8 ? 19 : 18);

            // With a gamepad the anchor moves up one pixel; the box rectangle is already built, so
            // only the text and icon move.
            if (!Game.Input.UsingKeyboard)
                position.Y -= 1;

            bool alwaysNotify = info.AlwaysNotify;

            // A hint uses the bright text colour and a blinking outline when it always notifies,
            // or when it is the first row and was added less than a second ago, unless it set
            // SkipNotify.
            if (!alwaysNotify && !info.SkipNotify)
            {
                alwaysNotify = i == 0 && Game.NowUnscaled - addedAt < 1f;
            }

            var skin = LibraryServices.GetUiSkin();

            RenderServices.DrawText(render.UiBatch, 11, info.Text, new Vector2(position.X + 14, position.Y + 9), new DrawInfo(0.28f)
            {
                Color = Palette.Colors[alwaysNotify ? PaletteColor.InteriorText : PaletteColor.InteriorDisabled],
                Shadow = Palette.Colors[PaletteColor.InteriorOutline],
                Origin = new Vector2(0, 0.5f)
            });
            RenderServices.Draw9Slice(render.UiBatch, skin.Box.Simple, rect, new DrawInfo(0.3f)
            {
                Outline = alwaysNotify ? (Calculator.Blink(6) ? Palette.Colors[PaletteColor.InteriorText] : null) : null
            });

            // The icon drawer depends on the input type: a button, a four-direction axis, or a
            // single axis drawn as its up and down inputs.
            if (info.InputType is InputType.Button)
            {
                DrawLastUsedButtonIcon(render.UiBatch, info.Button, position + new Point(10, -11), 0.39f);
            }
            else if (info.InputType is InputType.Axis)
            {
                DrawLastUsedAxisIcon(render.UiBatch, info.Button, position + new Point(10, -11), 0.39f);
            }
            else if (info.InputType is InputType.AxisX)
            {
                DrawLastUsedSingleAxisIcon(render.UiBatch, info.Button, position + new Point(10, -11), 0.39f);
            }
        }
    }

    /// <summary>
    /// Darkens the screen behind a menu. With blur on and a RoadRenderContext it sets the context's
    /// blur strength and darkening and draws nothing; at fade 1 those are 0.3 and 0.5. Otherwise it
    /// draws a full-screen black rectangle at 40% of fade.
    /// </summary>
    public static void DrawUiBackgroundFade(RenderContext render, float fade, bool blur = true)
    {
        if (blur && render is RoadRenderContext roadRenderContext)
        {
            roadRenderContext.Blur = Ease.BackOut(fade) * 0.3f;
            roadRenderContext.BlurDarken = fade * 0.5f;

            return;
        }

        RenderServices.DrawRectangle(render.UiBatch, new Rectangle(0, 0, render.Camera.Width, render.Camera.Height), Color.Black * 0.4f * fade, 1f);
    }

    /// <summary>
    /// A lighter black wash at 15% of fade, limited to the camera's safe bounds and drawn on the
    /// game UI batch.
    /// </summary>
    public static void DrawGameUiBackgroundFade(RenderContext render, float fade)
    {
        RenderServices.DrawRectangle(render.GameUiBatch, render.Camera.SafeBounds, Color.Black * 0.15f * fade, 1f);
    }

    /// <summary>
    /// Draws a centred message box sized to its wrapped text, with an optional full-screen backdrop
    /// and one or two buttons on its bottom edge, and returns the box rectangle. render must be a
    /// RoadRenderContext: the cast below throws InvalidCastException for any other context.
    /// </summary>
    public static Rectangle DrawBoxInCenter(RenderContext render, string text, MurderUiServices.BoxUiInfo boxInfo, MurderUiServices.ButtonInfo? buttonInfo = null)
    {
        int width = boxInfo.Width;

        if (boxInfo.BackgroundFadeColor is { } color)
        {
            RenderServices.DrawRectangle(render.UiBatch, new(0, 0, render.Camera.Width, render.Camera.Height), color, 1f);
        }

        // Let's create another text data here for it to have the correct height so we can center.
        var textData = RoadRenderServices.GetTextData(text, width - 30, 11, 3);

        int height = 14 + boxInfo.ExtraHeight;
        // The box starts 4 pixels higher when BoxFade is 0 and settles at the camera centre as
        // BoxFade reaches 1.
        var center = render.Camera.Size / 2f - new Vector2(0, (1f - boxInfo.BoxFade) * 4f);

        // Text moves 4 pixels down with no buttons, 2 with buttons on a short box, and 5 up with
        // buttons on a taller one; height is still 14 plus ExtraHeight at this point, before the
        // text is added.
        int offset = buttonInfo == null ? 4 : height < 20 ? 2 : -5;


        var roadRender = (RoadRenderContext)render; // Just a shortcut!
        // The box height becomes 14 plus ExtraHeight plus the measured text height; the text wraps
        // at width minus 30.
        height += RoadRenderServices.DrawText(roadRender.UiBatch, roadRender.HdUiBatch, textData, center + new Vector2(0, offset), width - 30, new DrawInfo(0.5f)
        {
            Origin = new Vector2(0.5f, 0.5f),
            Color = boxInfo.TextColor,
            Outline = boxInfo.BorderColor
        }).Y;

        var box = Rectangle.CenterRectangle(center.Point(), width, height);
        RenderServices.Draw9Slice(render.UiBatch, boxInfo.NineSliceGuid, box, new DrawInfo()
        {
            Color = boxInfo.WhiteFadeColor,
            Sort = 0.7f
        });


        if (buttonInfo is { } info)
        {
            if (info.ButtonsText.Count > 0)
            {
                // Buttons share a row 40 pixels narrower than the box.
                int rowWidth = width - 40;

                if(info.ButtonsText.Count == 1)
                {
                    // A single button spans the whole row, 18 tall, with its top 4 pixels above
                    // the box's bottom edge, and shows on when the button is valid.
                    IntRectangle buttonRect = new(box.BottomCenter.Point() - new Point(rowWidth / 2, 4), rowWidth, 18);
                    RenderServices.Draw9Slice(render.UiBatch, info.Sprite, buttonRect, new DrawInfo(boxInfo.WhiteFadeColor, 0.6f),
                        new AnimationInfo(info.IsButtonValid ? "on" : "off"));

                    // TextFade moves the label: at TextFade 0 it sits one pixel lower than at 1.
                    _ = RenderServices.DrawText(render.UiBatch, 11, info.ButtonsText[0], buttonRect.Center.Point() - new Point(0, -(1f - boxInfo.TextFade) * 1), width - 12, new DrawInfo(0.56f)
                    {
                        Origin = Vector2Helper.Center,
                        Color = info.ButtonTextColor,
                        Outline = boxInfo.BorderColor
                    });
                }
                else
                {
                    // Let's treat this only case scenario for now
                    if(info.MenuInfo is { } menuInfo)
                    {
                        int textCount = info.ButtonsText.Count;

                        // More than two buttons are not laid out: the error is logged and the box
                        // returns with no button drawn. With no MenuInfo, no buttons are drawn
                        // either.
                        if (textCount != 2)
                        {
                            GameLogger.Error("I still don't know how to do more than two buttons.");
                            return box;
                        }

                        int spacing = 5;
                        // Worked example: a 200-wide box gives a 160-pixel row and two 77-pixel
                        // buttons.
                        int individualWidth = (rowWidth - spacing) / textCount;

                        for (int i = 0; i < textCount; i++)
                        {
                            bool increase = i < textCount / 2;
                            // The first half of the buttons ends 5 pixels left of centre and the
                            // rest starts 5 pixels right of it, a 10-pixel gap; both tops sit 8
                            // pixels above the box bottom.
                            IntRectangle buttonRect = new(box.BottomCenter.Point() - new Point(increase ? individualWidth + spacing : -spacing, 8), individualWidth, 18);
                            
                            // Highlighting follows menuInfo.Selection here, whereas the single
                            // button follows IsButtonValid.
                            RenderServices.Draw9Slice(render.UiBatch, info.Sprite, buttonRect, new DrawInfo(boxInfo.WhiteFadeColor, 0.6f),
                                new AnimationInfo(menuInfo.Selection == i ? "on" : "off"));

                            _ = RenderServices.DrawText(render.UiBatch, 11, info.ButtonsText[i], buttonRect.Center - new Point(0, -(1f - boxInfo.TextFade) * 1), width - 12, new DrawInfo(0.56f)
                            {
                                Origin = Vector2Helper.Center,
                                Color = info.ButtonTextColor,
                                Outline = info.ButtonBorderColor
                            });
                        }
                    }
                }
            }
        }

        return box;
    }

    /// <summary>
    /// Draws a titled box of buffs and returns its height, or 0 with nothing drawn when no buff
    /// passes the style's display filter. Without a description style the icons run in one
    /// horizontal strip 24 pixels apart; with one, each buff is a row whose height comes from its
    /// measured text. Permanent buffs show as stars, and if any of them is not yet owned the frame
    /// takes the highlight colour.
    /// </summary>
    public static int DrawBuffsBox(Batch2D batch, Point position, int width, string title, IList<Guid> buffs, float sort, BuffListStyle style)
    {
        var buffsToDisplay = Road.Services.BuffServices.BuffsToBeDisplayed(buffs, style);
        if (buffsToDisplay.Count == 0)
            return 0;

        var data = SaveServices.GetOrCreateSave();

        // height starts at the title height, grows as rows are added, and doubles as each row's y
        // offset.
        int height = StartBox(batch, position, width, title, sort);

        int yOffset = 0;

        int distanceFromTopLeft = 6;
        // The inner box is inset 6 pixels on each side; its height is set once every row has been
        // measured.
        IntRectangle inner_box = new(position + new Point(distanceFromTopLeft, 0), new Point(width - distanceFromTopLeft * 2, 0));

        // 24 pixels: both the horizontal step between icons and the minimum height of a described
        // row.
        int verticalOffset = 18 + distanceFromTopLeft;

        int descriptionHeight = RoadFontServices.GetFontHeight(RoadFonts.PixelFont);

        // The fewer-than-three test counts the buffs passed in, before filtering.
        var hasDescription = style.HasFlag(BuffListStyle.WithDescription) || (style.HasFlag(BuffListStyle.WithDescriptionIfLessThanThree) && buffs.Count < 3);
        var hasModifiersDescription = style.HasFlag(BuffListStyle.WithModifiersDescription);

        bool anyPermanentBuffNotPresent = false;

        foreach (var buff in buffsToDisplay)
        {
            // First position
            var position1 = new Point(inner_box.X + 13 + yOffset, inner_box.Y + height + 7);

            bool isPermanent = buff.Modifier.DurationStyle == DurationStyle.Permanent;

            // Permanent buffs sit 10 pixels higher than the rest, at height - 3 instead of height
            // + 7.
            if (isPermanent)
            {
                position1.Y = inner_box.Y + height - 3;
            }

            bool mustPermanentBePresent = false;
            // A permanent buff the save does not have turns the whole frame to the highlight
            // colour.
            if ( !data.HasBuff(buff.Guid) && isPermanent)
            {
                anyPermanentBuffNotPresent = true;
                mustPermanentBePresent = true;
            }

            bool isFading = false;
            float iconOpacity = 1f;

            // Fading only applies under FadeIfAlreadyPresent: a non-stacking buff the save already
            // has, or a stack-all buff whose recorded count already exceeds its maximum; icon and
            // text then draw at half opacity.
            if (style.HasFlag(BuffListStyle.FadeIfAlreadyPresent) && ((buff.Modifier.Stack is PassiveModifier.StackStyle.DoNotStack && data.HasBuff(buff.Guid))
                || (buff.Modifier.Stack is PassiveModifier.StackStyle.StackAll && data.UniqueModifiers.TryGetValue(buff.Guid, out int count) && count > buff.Modifier.MaximumStackAllowed)))
            {
                isFading = true;
                iconOpacity = 0.5f;
            }

            var skin = LibraryServices.GetUiSkin();

            // Permanent buffs show a star, the checked one when fading, in place of their own
            // icon.
            if (isPermanent)
            {
                // Star with check
                RenderServices.DrawPortrait(batch, isFading ? skin.Icons.StarChecked : skin.Icons.Star, position1 + new Point(0, 0), new DrawInfo(sort - 0.05f));
            }
            else
            {
                RenderServices.DrawPortrait(batch, buff.BuffIcon, position1, new DrawInfo(sort) { Color = Color.White * iconOpacity /* !ItemBox */ });

                // The Removed style lays a crossed-out mark over each non-permanent icon.
                if (style.HasFlag(BuffListStyle.Removed))
                    RenderServices.DrawPortrait(batch, skin.Icons.CrossedOutIcon, position1 - new Point(0, 0), new DrawInfo(sort - 0.05f));
            }

            bool hasFilledModifierDescription = false;
            int initialHeight = height;
            // A described row stacks a name line, for non-permanent buffs only, and the modifier's
            // own description; yOffset2 starts at 6, so each row gets that much spacing on top of
            // its text.
            if (hasDescription)
            {
                int yOffsetFont = descriptionHeight > 8 ? 2 : 0;
                int yOffset2 = distanceFromTopLeft;

                if (buff.Modifier.DurationStyle != DurationStyle.Permanent) // Permanent buffs do not have names
                {
                    // The name is bottom-anchored at the icon's y, and its measured height is
                    // added to the row.
                    yOffset2 += RenderServices.DrawText(batch, 11, buff.LocalizedBuffName, position1 + new Point(14, yOffsetFont), new DrawInfo(Palette.Colors[PaletteColor.InteriorNumber] * iconOpacity, sort - 0.05f)
                    {
                        Origin = new Vector2(0, 1),
                        Outline = Palette.Colors[PaletteColor.InteriorOutline],
                    }).Y;
                }

                if (buff.Modifier.Description is { } description)
                {
                    hasFilledModifierDescription = true;

                    // The description wraps at the inner width minus 24 for padding and 13 for the
                    // icon.
                    yOffset2 += RenderServices.DrawText(batch, 11, description,
                        position1 + new Point(13, yOffsetFont), inner_box.Width - distanceFromTopLeft * 4 /* padding */ - 13, new DrawInfo(Palette.Colors[PaletteColor.InteriorText] * iconOpacity, sort - 0.05f)
                        {
                            Origin = new Vector2(0f, 0),
                        }).Y;
                }

                height += yOffset2;
            }

            // The cached description is drawn when the style asks for it, or in place of the
            // modifier description for a described buff whose modifier has none.
            if (hasModifiersDescription || (hasDescription && !hasFilledModifierDescription))
            {
                int yOffsetFont = descriptionHeight > 8 ? 2 : 0;
                Point size = RenderServices.DrawText(batch, 11, buff.CachedDescription,
                    position1 + new Vector2(14, yOffsetFont), inner_box.Width - distanceFromTopLeft * 4 /* padding */ - 13,
                    new DrawInfo(sort - 0.05f)
                    {
                        Color = Palette.Colors[isPermanent ? PaletteColor.InteriorNumber : PaletteColor.InteriorText]
                    });

                height += size.Y;

                if (!isPermanent)
                {
                    // Non-permanent rows are at least 24 pixels tall, so icons placed at each
                    // row's start stay at least 24 pixels apart.
                    if (height - initialHeight < verticalOffset) // Makes the bar have a minimum height
                        height = initialHeight + verticalOffset;
                }
            }

            // In icon-only mode yOffset grows by 24 and is added to x, so the next icon sits 24
            // pixels to the right.
            if (!hasDescription && !hasModifiersDescription)
            {
                yOffset += verticalOffset;
            }
        }

        // Icon-only boxes get a single 24-pixel row for the whole strip.
        if (!hasDescription)
        {
            height += verticalOffset;
        }

        // The inner height drops the 6-pixel offset; the return adds 2 for the gap below the box.
        inner_box.Height = height - distanceFromTopLeft;
        EndBox(batch, inner_box, Palette.Colors[anyPermanentBuffNotPresent ? PaletteColor.InteriorNumber : PaletteColor.InteriorText], sort);

        return inner_box.Height + 2;

    }
    /// <summary>
    /// Lists break activities in a titled box, each row with its icon and name and, when a
    /// displayable location is known, the location's icon and localised workbench name on a second
    /// line; returns the box height. Ids with no BreakActivityAsset add no row, and an empty
    /// sequence prints None.
    /// </summary>
    public static int DrawActivitiesBox(Batch2D batch, Point position, int width, string title, IEnumerable<Guid> recipes, float sort)
    {
        int height = StartBox(batch, position, width, title, sort);

        int distanceFromTopLeft = 6;
        IntRectangle inner_box = new(position + new Point(distanceFromTopLeft, 0), new Point(width - distanceFromTopLeft * 2, distanceFromTopLeft));

        foreach (var id in recipes)
        {
            var breakActivityAsset = Game.Data.TryGetAsset<BreakActivityAsset>(id);

            if (breakActivityAsset is not null)
            {
                // Load the box.
                var offset = new Point(inner_box.X + 12, inner_box.Y + height + 7);
                // Each row is at least 22 pixels tall.
                int verticalOffset = 16 + distanceFromTopLeft;

                batch.DrawPortrait(breakActivityAsset.SmallIcon, offset, new DrawInfo(sort));

                // textHeight starts at the 6-pixel inset, so every row's height includes that
                // spacing.
                int textHeight = distanceFromTopLeft;

                textHeight += batch.DrawText(11, breakActivityAsset.FetchName(), offset + new Point(12, -4), new DrawInfo(Palette.Colors[PaletteColor.InteriorNumber], sort - 0.05f)
                {
                    Origin = new Vector2(0, 0.5f),
                    Outline = Palette.Colors[PaletteColor.InteriorOutline]
                }).Y;

                // The location line needs an id that maps to a location, info for that location,
                // and info with both icon and name.
                if (ItemServices.TryGetLocationForBreakActivity(id) is { } location)
                {
                    if (ItemServices.GetBreakActivityLocationInfo(location) is { } locationInfo)
                    {
                        if (locationInfo.CanDisplay())
                        {
                            var skin = LibraryServices.GetUiSkin();

                            Vector2 itemPositionCenter = offset + new Point(9, -4 + textHeight - distanceFromTopLeft + 2);
                            batch.DrawPortrait(locationInfo.SmallIcon.Value, itemPositionCenter, new DrawInfo(sort));

                            // Missing localisation falls back to an empty string, which still adds
                            // its line height plus 2.
                            textHeight += batch.DrawText(11,

                                Murder.Services.LocalizationServices.GetLocalizedString(locationInfo.WorkbenchName.Value) ?? "", itemPositionCenter + new Point(13, 0), new DrawInfo(sort - 0.05f)
                                {
                                    Origin = new Vector2(0, 0.5f),
                                    Color = Palette.Colors[PaletteColor.InteriorText],
                                }).Y + 2;
                        }
                    }
                }

                // Worked example: a name 9 tall gives textHeight 15, so the row takes the 22-pixel
                // minimum; a 9-tall location line makes it 26, above the minimum.
                height += Math.Max(textHeight, verticalOffset);
            }



        }

        // The sequence is enumerated again to test for emptiness; an empty one prints None and
        // adds its height plus 1.
        if (!recipes.Any())
        {
            height += batch.DrawText(11, "None", inner_box.TopLeft + new Point(width / 2, height), new DrawInfo(sort - 0.05f)
            {
                Color = Palette.Colors[PaletteColor.InteriorText],
                Origin = new(0.5f, 0f)
            }).Y + 1;
        }

        // The inner height is the accumulated height minus the inset plus 2.
        inner_box.Height = height - distanceFromTopLeft + 2;

        EndBox(batch, inner_box, Palette.Colors[PaletteColor.InteriorText], sort);

        return inner_box.Height + 2;
    }
    /// <summary>
    /// Like DrawActivitiesBox but for crafting recipes: each row shows the recipe icon and wrapped
    /// name, then the workbench icon and localised name when the recipe maps to a workbench with
    /// info.
    /// </summary>
    public static int DrawRecipesBox(Batch2D batch, Point position, int width, string title, IEnumerable<Guid> recipes, float sort)
    {
        int height = StartBox(batch, position, width, title, sort);

        int distanceFromTopLeft = 6;
        IntRectangle inner_box = new(position + new Point(distanceFromTopLeft, 0), new Point(width - distanceFromTopLeft * 2, distanceFromTopLeft));

        int verticalOffset = 16 + distanceFromTopLeft;
        int descriptionHeight = RoadFontServices.GetFontHeight(RoadFonts.PixelFont);

        foreach (var id in recipes)
        {
            var recipe = Game.Data.TryGetAsset<CraftingRecipeAsset>(id);

            if (recipe is not null)
            {
                // Load the box.
                var offset = new Point(inner_box.X + 12, inner_box.Y + height + 6);
                
                batch.DrawPortrait(recipe.GetRecipeIcon(), offset, new DrawInfo(sort));
                

                int textHeight = distanceFromTopLeft;

                // The name is top-anchored 8 pixels above the icon centre and wraps at the inner
                // width minus 27, so a long name pushes the workbench line down.
                textHeight += batch.DrawText(11, recipe.LocalizedRecipeName, offset + new Point(12, -8), inner_box.Width - 12 - distanceFromTopLeft * 2 - 3 /*right bounds */, new DrawInfo(Palette.Colors[PaletteColor.InteriorNumber], sort - 0.05f)
                {
                    Origin = new Vector2(0, 0),
                    Outline = Palette.Colors[PaletteColor.InteriorOutline]
                }).Y;

                if (ItemServices.TryGetWorkbenchForRecipe(id) is { } workbench)
                {
                    if (ItemServices.GetWorkbenchInfo(workbench) is { } location)
                    {
                        var skin = LibraryServices.GetUiSkin();

                        // textHeight holds 6 plus the name height, so removing the 6 puts the
                        // workbench line right under the name.
                        Vector2 itemPositionCenter = offset + new Point(9, -4 + textHeight - distanceFromTopLeft+1);
                        batch.DrawPortrait(location.SmallIcon, itemPositionCenter + new Vector2(0, -1), new DrawInfo(sort));

                        textHeight += batch.DrawText(11,

                            Murder.Services.LocalizationServices.GetLocalizedString(location.WorkbenchName) ?? "", itemPositionCenter + new Point(13, 0), new DrawInfo(sort - 0.05f)
                            {
                                Origin = new Vector2(0, 0.5f),
                                Color = Palette.Colors[PaletteColor.InteriorText],
                            }).Y + 2;
                    }
                }



                height += Math.Max(textHeight, verticalOffset);
            }



        }

        if (!recipes.Any())
        {
            height += batch.DrawText(11, "None", inner_box.TopLeft + new Point(width / 2, height), new DrawInfo(sort - 0.05f)
            {
                Color = Palette.Colors[PaletteColor.InteriorText],
                Origin = new(0.5f, 0f)
            }).Y + 1;
        }

        inner_box.Height = height - distanceFromTopLeft + 2;

        EndBox(batch, inner_box, Palette.Colors[PaletteColor.InteriorText], sort);

        return inner_box.Height + 2;
    }

    /// <summary>
    /// Single-entry box for an unlocked calendar event: its icon and description, then a calendar
    /// icon with the Calendar label under it, framed in the disabled colour.
    /// </summary>
    public static int DrawCalendarBox(Batch2D batch, Point position, int width, string title, CalendarEventUnlockedInfo info, float sort)
    {
        int height = StartBox(batch, position, width, title, sort);

        int distanceFromTopLeft = 6;
        IntRectangle inner_box = new(position + new Point(distanceFromTopLeft, 0), new Point(width - distanceFromTopLeft * 2, distanceFromTopLeft));

        var offset = new Point(inner_box.X + 12, inner_box.Y + height + 7);
        int verticalOffset = 16 + distanceFromTopLeft;

        var skin = LibraryServices.GetUiSkin();
        batch.DrawPortrait(info.Icon, offset, new DrawInfo(sort));

        int textHeight = distanceFromTopLeft;

        textHeight += batch.DrawText(11, info.Description, offset + new Point(12, -4), new DrawInfo(Palette.Colors[PaletteColor.InteriorText], sort - 0.05f)
        {
            Origin = new Vector2(0, 0.5f),
            Outline = Palette.Colors[PaletteColor.InteriorOutline]
        }).Y;

        // The label line is placed below the measured description, the same way the activity boxes
        // place their location line.
        Vector2 itemPositionCenter = offset + new Point(9, -4 + textHeight - distanceFromTopLeft + 2);
        batch.DrawPortrait(skin.Calendar.SmallIcon, itemPositionCenter + new Vector2(0, -1), new DrawInfo(sort));

        textHeight += batch.DrawText(11, RoadGame.Resources.Items.Calendar, itemPositionCenter + new Point(13, 0), new DrawInfo(sort - 0.05f)
        {
            Origin = new Vector2(0, 0.5f),
            Color = Palette.Colors[PaletteColor.InteriorDisabled],
        }).Y + 2;

        height += Math.Max(textHeight, verticalOffset);

        inner_box.Height = height - distanceFromTopLeft + 2;

        EndBox(batch, inner_box, Palette.Colors[PaletteColor.InteriorDisabled], sort);

        return inner_box.Height + 2;
    }

    /// <summary>
    /// Single-entry box with an icon and a description line, framed in the disabled colour and
    /// sized by the same formula as the other boxes.
    /// </summary>
    public static int DrawCustomInfoBox(Batch2D batch, Point position, int width, string title, CustomInfoUnlocked info, float sort)
    {
        int height = StartBox(batch, position, width, title, sort);

        int distanceFromTopLeft = 6;
        IntRectangle inner_box = new(position + new Point(distanceFromTopLeft, 0), new Point(width - distanceFromTopLeft * 2, distanceFromTopLeft));

        var startPosition = new Point(inner_box.X + 12, inner_box.Y + height + 7);
        int verticalOffset = 16 + distanceFromTopLeft;

        var skin = LibraryServices.GetUiSkin();
        batch.DrawPortrait(info.Icon, startPosition, new DrawInfo(sort));

        int textHeight = distanceFromTopLeft;
        // Unlike the calendar box, the description is centred on the icon's height with no upward
        // shift.
        textHeight += batch.DrawText(11, info.Description, startPosition + new Point(12, 0), new DrawInfo(Palette.Colors[PaletteColor.InteriorText], sort - 0.05f)
        {
            Origin = new Vector2(0, 0.5f),
            Outline = Palette.Colors[PaletteColor.InteriorOutline]
        }).Y;

        height += Math.Max(textHeight, verticalOffset);

        inner_box.Height = height - distanceFromTopLeft + 2;

        EndBox(batch, inner_box, Palette.Colors[PaletteColor.InteriorDisabled], sort);

        return inner_box.Height + 2;
    }


    /// <summary>
    /// Box describing a crop recipe: icon and name, the days it takes to grow, and when the crop
    /// renews, how many times and after how many days. Returns 0 without drawing a title when
    /// FarmServices has no crop data for the recipe.
    /// </summary>
    public static int DrawCropBox(Batch2D batch, Point position, int width, string title, CraftingRecipeAsset recipe, float sort)
    {
        if (!FarmServices.TryGetCropData(recipe.Guid, out var cropData))
            return 0;

        int height = StartBox(batch, position, width, title, sort);

        int distanceFromTopLeft = 6;
        IntRectangle inner_box = new(position + new Point(distanceFromTopLeft, 0), new Point(width - distanceFromTopLeft * 2, distanceFromTopLeft));

        var offset = new Point(inner_box.X + 12, inner_box.Y + height + 7);
        int verticalOffset = 16 + distanceFromTopLeft;

        batch.DrawPortrait(recipe.GetRecipeIcon(), offset, new DrawInfo(sort));

        int textHeight = distanceFromTopLeft;

        textHeight += batch.DrawText(11, recipe.LocalizedRecipeName, offset + new Point(12, -4), new DrawInfo(Palette.Colors[PaletteColor.InteriorNumber], sort - 0.05f)
        {
            Origin = new Vector2(0, 0.5f),
            Outline = Palette.Colors[PaletteColor.InteriorOutline]
        }).Y;

        var skin = LibraryServices.GetUiSkin();
        Vector2 itemPositionCenter = offset + new Point(9, -4 + textHeight - distanceFromTopLeft + 2);
        // The clock icon goes directly under the measured name.
        batch.DrawPortrait(skin.Icons.TimeSmall, itemPositionCenter, new DrawInfo(sort));

        int descriptionHeight = RoadFontServices.GetFontHeight(RoadFonts.PixelFont);

        int day = cropData.DurationInDays;
        // Singular text for exactly one day, plural for any other count, zero included.
        var days = day == 1 ? StringHelper.FormatSafe(RoadGame.Resources.Crafting.XDay, day) : StringHelper.FormatSafe(RoadGame.Resources.Crafting.XDayPlural, day);

        // The day text is top-anchored 7 pixels above the clock icon for tall fonts and 4 for
        // small ones.
        textHeight += batch.DrawText(11, days, itemPositionCenter + new Point(descriptionHeight > 8 ? 14 : 13, descriptionHeight > 8 ? -7 : -4), new DrawInfo(sort - 0.05f)
        {
            Origin = new Vector2(0, 0),
            Color = Palette.Colors[PaletteColor.InteriorText]
        }).Y + 2;

        // The renew line, when present, sits 11 pixels below the duration line.
        itemPositionCenter += new Vector2(0, 11);

        if (cropData.RenewCropAfter is { } renewCrop)
        {
            batch.DrawPortrait(skin.Icons.RenewSmall, itemPositionCenter + new Vector2(0, 0), new DrawInfo(sort));

            day = renewCrop.DurationAfterRenewInDays;
            string text;
            // Four strings cover singular and plural for both the renew count and the days; for
            // example Total 3 and 2 days picks XTimesAfterYDays.
            if (renewCrop.Total == 1)
            {
                if (day == 1)
                {
                    text = StringHelper.FormatSafe(RoadGame.Resources.Crafting.XTimeAfterYDay, renewCrop.Total, day);
                }
                else
                {
                    text = StringHelper.FormatSafe(RoadGame.Resources.Crafting.XTimeAfterYDays, renewCrop.Total, day);
                }
            }
            else
            {
                if (day == 1)
                {
                    text = StringHelper.FormatSafe(RoadGame.Resources.Crafting.XTimesAfterYDay, renewCrop.Total, day);
                }
                else
                {
                    text = StringHelper.FormatSafe(RoadGame.Resources.Crafting.XTimesAfterYDays, renewCrop.Total, day);
                }
            }

            textHeight += batch.DrawText(11, text, itemPositionCenter + new Point(descriptionHeight > 8 ? 14 : 13, descriptionHeight > 8 ? -6 : -4), new DrawInfo(sort - 0.05f)
            {
                Origin = new Vector2(0, 0),
                Color = Palette.Colors[PaletteColor.InteriorText]
            }).Y + 2;

        }

        // Crop boxes add 2 more pixels than the other boxes.
        height += Math.Max(textHeight, verticalOffset) + 2;

        // The inner height subtracts the 6-pixel inset, then removes 4 more pixels for fonts
        // taller than 8 or adds 2 for smaller ones.
        inner_box.Height = height - distanceFromTopLeft + (descriptionHeight > 8 ? -4 : 2);

        

        EndBox(batch, inner_box, Palette.Colors[PaletteColor.InteriorText], sort);

        return inner_box.Height + 2;
    }

    /// <summary>
    /// Draws the Plant crop box yOffset pixels below the rect's top-left and returns its height, 0
    /// when the recipe has no crop data.
    /// </summary>
    internal static int DrawPlantRecipe(Batch2D batch, IntRectangle rect, int yOffset, CraftingRecipeAsset recipe, float sort)
    {
        int height = 0;

        height += DrawCropBox(batch, rect.TopLeft + new Point(0, height + yOffset), rect.Width, RoadGame.Resources.Crafting.Plant, recipe, sort);
        
        return height;
    }

    /// <summary>
    /// Draws a break activity's instant effects and then a line saying where it can be used,
    /// returning the total height. Without an Effect nothing is drawn. The location comes from the
    /// category for Study and Aurora and from the lookup otherwise; with no location the method
    /// returns 0.
    /// </summary>
    internal static int DrawBreakActivity(Batch2D batch, IntRectangle rect, BreakActivityAsset breakActivityAsset, float sort)
    {
        var skin = LibraryServices.GetUiSkin();
        
        int height = 0;
        
        if (breakActivityAsset.Effect is { } effect)
        {
            // The effects height only counts when nonzero.
            int heightOffset  = DrawInstantEffects(batch, rect, 5, effect, sort, InstantEffectsFlags.None);
            if (heightOffset != 0)
            {
                height += heightOffset;
            }


            BreakActivityLocationId locationId;

            if (breakActivityAsset.Category is BreakActivityCategory.Study)
            {
                locationId = BreakActivityLocationId.Bookshop;
            }
            else if (breakActivityAsset.Category is BreakActivityCategory.Aurora)
            {
                locationId = BreakActivityLocationId.Aurora;
            }
            else if (ItemServices.TryGetLocationForBreakActivity(breakActivityAsset.Guid) is { } id)
            {
                locationId = id;
            }
            else
            {
                return 0;
            }

            if (ItemServices.GetBreakActivityLocationInfo(locationId) is { } info)
            {
                if (info.CanDisplay())
                {

                    // The location's usage text is a format string whose one argument is the text
                    // colour in string form.
                    string text = info.LocalizedCanBeUsed ?? string.Empty;
                    if (!string.IsNullOrEmpty(text))
                    {
                        text = StringHelper.FormatSafe(text, Palette.Colors[PaletteColor.InteriorText].ToString());
                    }

                    bool canUse = true;

                    var data = SaveServices.GetOrCreateSave();

                    // An Aurora activity before Aurora's job is available swaps the text for the
                    // unknown-station message.
                    if (locationId is BreakActivityLocationId.Aurora && !data.IsNpcJobAvailable(NpcId.Aurora))
                    {
                        canUse = false;
                    }

                    if (!canUse)
                    {
                        text = StringHelper.FormatSafe(RoadGame.Resources.TakeABreak.UseAtUnknownStation, Palette.Colors[PaletteColor.InteriorText].ToString());
                    }

                    // Taller fonts add 3 pixels to the 9-pixel line advance.
                    int yoffset = RoadFontServices.GetFontHeight(RoadFonts.PixelFont) > 8 ? 3 : 0;

                    // The line starts 7 pixels in and 5 below whatever the effects used.
                    var pos = (rect.TopLeft.ToVector2() + new Vector2(7, 5 + height));
                    RenderServices.DrawText(batch, 11, text, pos, rect.Width, new DrawInfo(sort)
                    {
                        Color = Palette.Colors[PaletteColor.InteriorDisabled],
                        Origin = new Vector2(0, 0)
                    });

                    height += 9 + yoffset;
                }
            }
        }

        return height;
    }

    /// <summary>
    /// How DrawIconAndValue renders the number: signed, the MAX word in its place, or the absolute
    /// value without a sign.
    /// </summary>
    enum ValueType
    {
        Number,
        Max,
        NumberWithoutSign
    }


    /// <summary>
    /// Lays out instant-effect icons with their values in rows, wrapping when the running x passes
    /// the width minus 12, and only then, if any effect was recognised, draws the title and frame.
    /// Returns 0 when nothing qualifies, so callers can skip the section. Effect types not listed,
    /// and filtered ones, add nothing.
    /// </summary>
    internal static int DrawInstantEffectsBox(Batch2D batch, Point position, int width, string title, ImmutableArray<InstantEffect> effects, float sort, InstantEffectsFilter filter = InstantEffectsFilter.None)
    {
        int distanceFromTopLeft = 6;
        IntRectangle inner_box = new(position + new Point(distanceFromTopLeft, 0), new Point(width - distanceFromTopLeft * 2, 0));

        // Starts at font height plus 5, the allowance for the title, because StartBox's measured
        // height is discarded below; icons sit 7 pixels lower than this.
        int descriptionHeight = RoadFontServices.GetFontHeight(RoadFonts.PixelFont) + 5;
        bool anyEffect = false;

        int verticalOffset = 18 + distanceFromTopLeft;

        var skin = LibraryServices.GetUiSkin();

        int x = 0;

        foreach (var effect in effects)
        {
            // Every icon in a row shares this y, and x advances by the width DrawIconAndValue
            // returns.
            var p = new Point(inner_box.X + 13 + x, inner_box.Y + descriptionHeight + 7);

            switch (effect)
            {
                case HealEffect heal:
                    {
                        // continue moves to the next effect and skips the wrap check for this one.
                        if (filter.HasFlag(InstantEffectsFilter.SkipStaminaAndHealth))
                            continue;
                        
                        // Health shows MAX when the effect maximises health, otherwise the signed
                        // amount.
                        x += DrawIconAndValue(batch, p, skin.Icons.Health, heal.Amount, sort, heal.MaximizeHealth ? ValueType.Max : ValueType.Number);

                        anyEffect = true;
                    }
                    break;
                case RecoverStamina stam:
                    {
                        if (filter.HasFlag(InstantEffectsFilter.SkipStaminaAndHealth))
                            continue;
                        
                        x += DrawIconAndValue(batch, p, skin.Icons.Stamina, stam.Amount, sort);

                        anyEffect = true;
                    }
                    break;
                case GainGold gold:
                    {
                        x += DrawIconAndValue(batch, p, skin.Icons.Money, gold.Amount, sort);

                        anyEffect = true;
                    }
                    break;
                case GainItem gainItem:
                    {
                        var item = Game.Data.TryGetAsset<ItemAsset>(gainItem.Item);

                        if (item is not null)
                        {
                            x += DrawIconAndValue(batch, p, item.Item.SmallInventoryIcon, gainItem.Amount, sort);
                        }

                        anyEffect = true;
                    }
                    break;
                case GainInventorySpace space:
                    {
                        x += DrawIconAndValue(batch, p, skin.Icons.InventorySpace, space.Amount, sort);
                        anyEffect = true;
                    }
                    break;
            }

            // Worked example: with width 120, once an icon pushes x past 108, x goes back to 0 and
            // the following icons move 24 pixels lower.
            if (x > width - 12 /* padding */)
            {
                x = 0;
                descriptionHeight += verticalOffset;
            }
        }

        if (!anyEffect)
            return 0;

        // Adds the height of the last row of icons.
        descriptionHeight += verticalOffset;

        _ = StartBox(batch, position, width, title, sort);

        inner_box.Height = descriptionHeight - distanceFromTopLeft;
        EndBox(batch, inner_box, Palette.Colors[PaletteColor.InteriorDisabled], sort);

        return inner_box.Height + 2;
    }

    /// <summary>
    /// Same layout as DrawInstantEffectsBox, limited to experience gains: each shows the experience
    /// icon, the trace's localised attribute name and the whole-number amount, in a frame of the
    /// daylight colour. Gains whose TraceAsset is missing are skipped.
    /// </summary>
    internal static int DrawInstantExperienceBox(Batch2D batch, Point position, int width, string title, ImmutableArray<InstantEffect> effects, float sort)
    {
        int distanceFromTopLeft = 6;
        IntRectangle inner_box = new(position + new Point(distanceFromTopLeft, 0), new Point(width - distanceFromTopLeft * 2, 0));

        int descriptionHeight = RoadFontServices.GetFontHeight(RoadFonts.PixelFont) + 5;
        bool anyEffect = false;

        int verticalOffset = 18 + distanceFromTopLeft;

        var skin = LibraryServices.GetUiSkin();

        int x = 0;

        foreach (var effect in effects)
        {
            var p = new Point(inner_box.X + 13 + x, inner_box.Y + descriptionHeight + 7);

            switch (effect)
            {
                case GainExperience exp:
                    {
                        var trace = Game.Data.TryGetAsset<TraceAsset>(exp.Experience);
                        if (trace is not null)
                        {
                            // The amount is converted to an integer first, so it prints without
                            // decimals.
                            x += DrawIconAndNameAndValue(batch, p, skin.Icons.ExperiencePoints, trace.LocalizedAttributeName, exp.Amount.Int, sort);

                            anyEffect = true;
                        }
                    }
                    break;
            }

            if (x > width - 12 /* padding */)
            {
                x = 0;
                descriptionHeight += verticalOffset;
            }
        }

        if (!anyEffect)
            return 0;

        descriptionHeight += verticalOffset;

        _ = StartBox(batch, position, width, title, sort);

        inner_box.Height = descriptionHeight - distanceFromTopLeft;
        EndBox(batch, inner_box, Palette.Colors[PaletteColor.InteriorDaylight], sort);

        return inner_box.Height + 2;
    }

    /// <summary>
    /// Draws an icon and its value text to the right and returns where the next icon should start:
    /// the text width plus 18, plus 1 for MAX. A Number of zero draws only the icon and returns 0,
    /// so the next icon starts at the same x.
    /// </summary>
    private static int DrawIconAndValue(Batch2D batch, Vector2 position, Murder.Core.Portrait icon, float value, float sort, ValueType type = ValueType.Number)
    {
        RenderServices.DrawPortrait(batch, icon, position, new DrawInfo(sort));

        int maxWordWidth = 0;
        int xPos = 0;
        string? moreText = null;

        if (type == ValueType.Max)
        {
            maxWordWidth += 1;
            moreText = RoadGame.Resources.Buffs.MAX;
        }

        if (type == ValueType.Number)
        {
            if (value != 0)
            {
                // For example 5 prints +5 and -3 prints -3; the plus is only added for values of
                // zero or more.
                moreText = $"{(value < 0 ? "" : "+")}{value}";
            }
        }

        if (type == ValueType.NumberWithoutSign)
        {
            moreText = $"{Math.Abs(value)}";
        }

        if (moreText is not null)
        {
            xPos = RenderServices.DrawText(batch, 11, moreText, position + new Point(7 + maxWordWidth, 2), new DrawInfo(Palette.Colors[PaletteColor.InteriorText], sort - 0.05f)
            {
                Origin = new Vector2(0, 0.5f),
                Outline = Palette.Colors[PaletteColor.InteriorOutline],
                CultureInvariant = true
            }).X + maxWordWidth + 18;
        }

        return xPos;
    }

    /// <summary>
    /// Draws the icon with the name bottom-anchored and the signed value top-anchored at the same
    /// point, so they stack as two lines beside the icon; the returned advance is the name width
    /// plus 18, not counting the value's width.
    /// </summary>
    private static int DrawIconAndNameAndValue(Batch2D batch, Vector2 position, Murder.Core.Portrait icon, string name, float value, float sort)
    {
        RenderServices.DrawPortrait(batch, icon, position, new DrawInfo(sort));

        int maxWordWidth = 0;
        int xPos;

        var moreText = $"{(value < 0 ? "" : "+")}{value}";

        int yOffset = RoadFontServices.GetFontHeight(RoadFonts.PixelFont) > 8 ? 2 : 0;

        xPos = RenderServices.DrawText(batch, 11, name, position + new Point(14 + maxWordWidth, yOffset), new DrawInfo(Palette.Colors[PaletteColor.InteriorText], sort - 0.05f)
        {
            Origin = new Vector2(0, 1),
            Outline = Palette.Colors[PaletteColor.InteriorOutline],
            CultureInvariant = true
        }).X;


        _ = RenderServices.DrawText(batch, 11, moreText, position + new Point(14 + maxWordWidth, yOffset), new DrawInfo(Palette.Colors[PaletteColor.InteriorDisabled], sort - 0.05f)
        {
            Origin = new Vector2(0, 0),
            CultureInvariant = true
        });

        return xPos + maxWordWidth + 18;
    }

    /// <summary>
    /// Draws the title centred across width, one pixel lower for fonts of 8 pixels or less, and
    /// returns its height plus 5, where a box's content begins.
    /// </summary>
    private static int StartBox(Batch2D batch, Point position, int width, string title, float sort)
    {
        int yOffset = RoadFontServices.GetFontHeight(RoadFonts.PixelFont) <= 8 ? 1 : 0;

        return RenderServices.DrawText(batch, 11, title, position + new Point(width / 2f, yOffset), new DrawInfo(sort - 0.01f)
        {
            Color = Palette.Colors[PaletteColor.InteriorHidden],
            Origin = new Vector2(0.5f, 0)
        }).Y + 5;
    }

    /// <summary>
    /// Outlines rect and fills a strip one font height tall across its top in the same colour, the
    /// band the title text sits on.
    /// </summary>
    private static void EndBox(Batch2D batch, IntRectangle rect, Color color, float sort)
    {
        int descriptionHeight = RoadFontServices.GetFontHeight(RoadFonts.PixelFont);

        RenderServices.DrawRectangleOutline(batch, rect, color, 1, sort);
        RenderServices.DrawRectangle(batch, new Rectangle(rect.X, rect.Y, rect.Width, descriptionHeight), color, sort);
    }

    /// <summary>
    /// Draws a remaining-time label: with time left, a clock icon, the number and a label frame
    /// sized to the number; at zero or below, the ready icon centred in a fixed frame. alpha fades
    /// every part.
    /// </summary>
    internal static void DrawTimeSlots(Batch2D batch, Point position, int remainingTime, float sort, float alpha)
    {
        var skin = LibraryServices.GetUiSkin();
        var icon = remainingTime > 0 ? skin.Icons.TimeSmall : skin.Icons.TimeReady;

        Point size = Point.Zero;

        if (remainingTime > 0)
        {
            RenderServices.DrawPortrait(batch, icon, position - new Point(9, 0), new DrawInfo(sort - 0.0005f)
            {
                Color = Color.White * alpha
            });

            // The number is centred 6 pixels right of position, and its measured size then sizes
            // the frame, which reaches 6 plus the text width to the left and 8 up.
            size = RenderServices.DrawText(batch, 11, $"{remainingTime}", position + new Point(6, 0), new DrawInfo(Palette.Colors[PaletteColor.InteriorText], sort - 0.0005f)
            {
                Origin = new Vector2(0.5f, 0.5f),
                Outline = Palette.Colors[PaletteColor.InteriorOutline],
                CultureInvariant = true,
                Color = Color.White * alpha
            });

            RenderServices.Draw9Slice(batch, skin.Box.Label, new Rectangle(position - new Point(6 + size.X, 8), size + new Point(18, 6)), new DrawInfo(sort)
            {
                Color = Color.White * alpha
            });

            return;
        }

        RenderServices.DrawPortrait(batch, icon, position, new DrawInfo(sort - 0.0005f)
        {
            Color = Color.White * alpha,
            Origin = new Vector2(0.5f, 0)
        });

        size = new Point(0, 10);

        // The ready-state frame is 18 by 16, its left edge 10 pixels before position.
        RenderServices.Draw9Slice(batch, skin.Box.Label, new Rectangle(position - new Point(10, 8), size + new Point(18, 6)), new DrawInfo(sort)
        {
            Color = Color.White * alpha
        });
    }

    /// <summary>
    /// Sets the unique buff-panel entity to Unfolded, creating it if missing. An entity already
    /// unfolded keeps its original time, so its animation does not restart; any other style
    /// switches with the current time.
    /// </summary>
    public static void UnfoldBuffs(Bang.World world)
    {
        var style = UnfoldBuffComponent.FoldStyle.Unfolded;

        if (world.TryGetUniqueEntityUnfoldBuff() is { } entity)
        {
            var unfoldBuff = entity.GetUnfoldBuff();
            entity.SetUnfoldBuff(UnfoldBuffComponent.FoldStyle.Unfolded, unfoldBuff.Style == style ? unfoldBuff.Time : Game.NowUnscaled);

            return;
        }

        world.AddEntity(new UnfoldBuffComponent(UnfoldBuffComponent.FoldStyle.Unfolded, Game.NowUnscaled));
    }

    /// <summary>
    /// Sets the Folded style, or Hide when hide is true, on the unique buff-panel entity. Going
    /// from Hide to Folded keeps the old time and stamps RetractTime with now; otherwise the time
    /// only resets when the style actually changes. With no entity, a Folded one is created even
    /// when hide was requested.
    /// </summary>
    public static void FoldBuffs(Bang.World world, bool hide = false)
    {
        var style = hide ? UnfoldBuffComponent.FoldStyle.Hide : UnfoldBuffComponent.FoldStyle.Folded;

        if (world.TryGetUniqueEntityUnfoldBuff() is { } entity)
        {
            var unfoldBuff = entity.GetUnfoldBuff();

            if (!hide && unfoldBuff.Style == UnfoldBuffComponent.FoldStyle.Hide)
            {
                entity.SetUnfoldBuff(new UnfoldBuffComponent(style, unfoldBuff.Time) { RetractTime = Game.NowUnscaled });
                return;
            }

            if (entity.GetUnfoldBuff().Style != style)
            {
                entity.SetUnfoldBuff(style, Game.NowUnscaled);
            }
        }
        else
        {
            world.AddEntity(new UnfoldBuffComponent(UnfoldBuffComponent.FoldStyle.Folded, Game.NowUnscaled));
        }
    }

    public static void UnfoldTodo(Bang.World world)
    {
        if (world.TryGetUniqueEntityShowTodo() is { } entity)
        {
            if (entity.GetShowTodo().Style == ShowTodoComponent.FoldStyle.Folded)
            {
                entity.SetShowTodo(ShowTodoComponent.FoldStyle.Unfolded, Game.NowUnscaled);
            }
        }
        else
        {
            world.AddEntity(new ShowTodoComponent(ShowTodoComponent.FoldStyle.Unfolded, Game.NowUnscaled));
        }
    }

    public static void FoldTodo(Bang.World world)
    {
        if (world.TryGetUniqueEntityShowTodo() is { } entity)
        {
            if (entity.GetShowTodo().Style != ShowTodoComponent.FoldStyle.Folded)
            {
                entity.SetShowTodo(ShowTodoComponent.FoldStyle.Folded, Game.NowUnscaled);
            }
        }
        else
        {
            world.AddEntity(new ShowTodoComponent(ShowTodoComponent.FoldStyle.Folded, Game.NowUnscaled));
        }
    }

    /// <summary>
    /// Draws the on-screen keyboard from KeyboardLayout with keys 22 pixels apart and each row 7
    /// pixels further right than the one above, animates the pressed key from when, and shows a
    /// bobbing hand cursor on the cursor's key only while not using a keyboard.
    /// </summary>
    internal static void DrawKeyboard(Batch2D batch, UiSkinAsset skin, char keyPressed, float when, Point cursorPosition, Vector2 position, DrawInfo drawInfo)
    {
        // Picks the key sprite, space for ' ', backspace for the null character, submit for '!'
        // and newline, single for the rest, and draws the upper-case label except on the null
        // character, space and '!'.
        static void DrawKeycap(Batch2D batch, UiSkinAsset skin, char keyPressed, float when, Vector2 position, DrawInfo drawInfo, char key)
        {
            var animation = new AnimationInfo("up")
            {
                UseScaledTime = false,
            };

            var animationKeyPressed = new AnimationInfo("press")
            {
                Start = when,
                Loop = false,
                UseScaledTime = false,
            };

            bool drawTextAndShadow = key is not ('\0' or ' ' or '!');

            Guid guid = key switch
            {
                ' ' => skin.VirtualKeyboard.KeySpace,
                '\0' => skin.VirtualKeyboard.KeyBackspace,
                '!' => skin.VirtualKeyboard.KeySubmit,
                '\n' => skin.VirtualKeyboard.KeySubmit,
                _ => skin.VirtualKeyboard.KeySingle,
            };

            // Animate or not?
            if (key == char.ToLowerInvariant(keyPressed))
            {
                // The pressed character is lowercased before comparing, so an upper-case press
                // animates the key. Its label starts 4 pixels lower and, after a 0.1 second delay,
                // rises to rest over half a second with a back-out ease.
                float pressed = Calculator.ClampTime((Game.NowUnscaled - when) - 0.1f, 0.5f);

                float easeIn = Ease.BackOut(pressed);

                // The press animation plays once from when, in unscaled time.
                RenderServices.DrawSprite(batch, guid, position, new DrawInfo(drawInfo.Sort), animationKeyPressed);

                if (drawTextAndShadow)
                    RenderServices.DrawText(batch, 11, key.ToString().ToUpper(), position + new System.Numerics.Vector2(-1, -1 + (1 - easeIn) * 4), new DrawInfo(drawInfo.Sort - 0.01f) { Origin = new System.Numerics.Vector2(0.5f, 0.5f), Color = drawInfo.Color, Outline = drawInfo.Outline, Shadow = drawInfo.Shadow });
            }
            else
            {
                RenderServices.DrawSprite(batch, guid, position, new DrawInfo(drawInfo.Sort), animation);
                if (drawTextAndShadow)
                    RenderServices.DrawText(batch, 11, key.ToString().ToUpper(), position + new System.Numerics.Vector2(-1, -1), new DrawInfo(drawInfo.Sort - 0.01f) { Origin = new System.Numerics.Vector2(0.5f, 0.5f), Color = drawInfo.Color, Outline = drawInfo.Outline, Shadow = drawInfo.Shadow });
            }
        }

        var k = KeyboardLayout;
        int i = 0;

        for (int y = 0; y < KeyboardLayout.Length; y++)
        {
            var line = k[y];
            for (int x = 0; x < line.Length; x++)
            {
                // Worked example: key 3 on row 1 is drawn at position + (73, 22).
                DrawKeycap(batch, skin, keyPressed, when, position + new Vector2(x * 22 + y * 7, y * 22), drawInfo, line[x]);

                if (!Game.Input.UsingKeyboard && y == cursorPosition.Y && x == cursorPosition.X)
                {
                    // Draw cursor
                    var cursorOffset = new Vector2(-10, -9);

                    Vector2 cursorPoint = position + new Vector2(x * 22 + y * 7, y * 22) + cursorOffset;
                    // The hand is placed at the key's centre offset by (-2, -5) and bobs 2 pixels
                    // on a sine of the unscaled time.
                    RenderServices.DrawSprite(batch, skin.HandCursorDown, cursorPoint + new Vector2(8, 4 + 2 * MathF.Sin(Game.NowUnscaled)), new DrawInfo(drawInfo.Sort - 0.12f));
                }

                i++;
            }

        }
    }

    /// <summary>
    /// Three rows of 11, 10 and 8 keys; the same table drives DrawKeyboard and
    /// GetKeyboardIndexForCursor, so drawn positions and hit boxes stay in step.
    /// </summary>
    public static readonly ImmutableArray<ImmutableArray<char>> KeyboardLayout = new ImmutableArray<char>[]{
                        [ 'q', 'w', 'e', 'r', 't', 'y', 'u', 'i', 'o', 'p', char.MinValue ],     // char(0) stands for backspace
                        [ 'a', 's', 'd', 'f', 'g', 'h', 'j', 'k', 'l', '\n' ],
                        [ 'z', 'x', 'c', 'v', 'b', 'n', 'm',  ' ' ],
                    }.ToImmutableArray();

    /// <summary>
    /// Maps a raw cursor position to a key by dividing it by the viewport scale and testing each
    /// key's 20×20 box, returning the first hit as (column, row). On a miss it returns false with
    /// (0, 0), which is also the first key's position, so only the bool tells them apart.
    /// </summary>
    public static bool GetKeyboardIndexForCursor(RenderContext render, Vector2 keyboardPosition, Point cursoRawPosition, out Point rownAndCollumn)
    {
        var k = KeyboardLayout;
        int i = 0;

        // Dividing by the viewport scale brings the raw cursor into the coordinates the keyboard
        // is drawn in.
        Point scaledCursor = (cursoRawPosition.ToVector2() / render.Viewport.Scale).Point();

        for (int y = 0; y < KeyboardLayout.Length; y++)
        {
            var line = k[y];
            for (int x = 0; x < line.Length; x++)
            {
                // Worked example: with the keyboard at (100, 50), key 2 on row 1 is drawn at (151,
                // 72) and hit by points from (140, 62) to 20 pixels right and down.
                Rectangle rectangle = new Rectangle(keyboardPosition.X + x * 22 + y * 7 - 11, keyboardPosition.Y + y * 22 - 10, 20, 20);
                if (rectangle.Contains(scaledCursor))
                {
                    rownAndCollumn = new Point(x, y);
                    return true;
                }

                i++;
            }
        }

        rownAndCollumn = Point.Zero;
        return false;
    }

    /// <summary>
    /// Shows floating text at position for duration seconds through a custom draw closure that
    /// fades it and drops it up to 12 pixels with a cube-in ease. The entity destroys itself once
    /// 110% of the duration has passed. Nothing happens in recording mode.
    /// </summary>
    public static void DrawAlertText(Bang.World world, string text, Vector2 position, float duration)
    {
        if (RoadGame.RecordingMode)
            return;

        var e = world.AddEntity();
        float time = Game.NowUnscaled;

        e.SetCustomDraw((RenderContext render) =>
        {
            // time is captured when the alert is created, so each frame measures elapsed unscaled
            // time from that moment.
            float delta = (Game.NowUnscaled - time) / duration;

            // Destroy the entity after time
            if (delta > 1.1f)
            {
                // The frame that requests Destroy still draws, fully faded, because delta is
                // clamped to 1 below.
                e.Destroy();
            }

            delta = Calculator.Clamp01(delta);

            RenderServices.DrawText(render.GameUiBatch, 11, text, position, new DrawInfo(Palette.Colors[PaletteColor.InteriorText] * (1 - delta), 0f)
            {
                Shadow = Palette.Colors[PaletteColor.InteriorOutline] * (1 - delta),
                Outline = Palette.Colors[PaletteColor.InteriorOutline] * (1 - delta),
                Origin = Vector2Helper.Center,
                Offset = new(0, (int)(Ease.CubeIn(delta) * 12))
            });
        });
    }

    /// <summary>
    /// Renders the month calendar into a new Mask2D sized to the calendar's total area and returns
    /// it for the caller to draw: frame, weekday letters, grid lines, 21 day cells with past-day
    /// shading, the today marker and event icons, and a title with the date and season decorations.
    /// days is indexed by day number from 1 to 21, so it needs at least 22 entries.
    /// </summary>
    public static Murder.Core.Mask2D CreateCalendarBackground(UiCalendarSizes calendarSizes, int currentDay, List<CalendarEvent>[] days)
    {
        int descriptionHeight = RoadFontServices.GetFontHeight(RoadFonts.PixelFont);

        // Re-align day
        currentDay = TimeServices.ToDayOfMonth(currentDay);

        var skin = LibraryServices.GetUiSkin();
        var data = SaveServices.GetOrCreateSave();

        var totalSize = calendarSizes.TotalArea;

        // Everything is drawn relative to the mask, so the area is moved to the origin.
        var totalRect = (IntRectangle)totalSize.AtZero();

        // Taller fonts shift the whole layout 3 pixels down instead of 1.
        int yOffset = descriptionHeight > 8 ? 3 : 1;

        totalRect.Y += yOffset;

        // Content sits 6 pixels in from each side and 30 pixels below the top, leaving the header
        // band for the weekday letters.
        var contentRectangle = (IntRectangle)new Rectangle(totalRect.X + 6 /* PADDING */, totalRect.Y + 24 + 6, totalRect.Width - 12, totalRect.Height - 30 - 6);
        // Cell size is a seventh of the content width by a third of its height: 210 pixels of
        // width gives 30-pixel columns.
        var dayRectangle = new Vector2(contentRectangle.Width / 7f, contentRectangle.Height / 3f);

        // Everything between Begin and End below draws into this mask; End is called before it is
        // returned.
        var mask = new Murder.Core.Mask2D(totalRect.Size);

        var maskBatch = mask.Begin();

        maskBatch.Draw9Slice(skin.Calendar.Base, totalRect, new DrawInfo(0.95f));
        maskBatch.Draw9Slice(skin.Calendar.Interior, contentRectangle + new IntRectangle(-1, -calendarSizes.InteriorHeaderSize, 3, calendarSizes.InteriorHeaderSize + 2), new DrawInfo(0.94f));

        int seedVerticalOffset = descriptionHeight > 8 ? -2 : 0;

        // i runs from 1 to 7 and index is i mod 7, so the columns take names 1 through 6 and then
        // 0; every column but the first gets a vertical line at its left edge.
        for (int i = 1; i < 8; i++)
        {
            int index = i % 7;

            string letter = Assets.RoadSaveData.FirstLetterDaysOfWeekNames[index];
            _ = maskBatch.DrawText(12, letter, new Vector2(contentRectangle.X + (i - 1 + 0.5f) * dayRectangle.X, contentRectangle.Y - 12 + seedVerticalOffset), new DrawInfo(Palette.Colors[PaletteColor.InteriorDisabled], 0.8f)
            {
                Outline = Palette.Colors[PaletteColor.InteriorText],
                Origin = new Vector2(0.5f, 0),
            });

            if (i != 1)
            {
                maskBatch.DrawVerticalLine((int)(contentRectangle.X + (i - 1) * dayRectangle.X), contentRectangle.Y, contentRectangle.Height, Palette.Colors[PaletteColor.InteriorDisabled], 0.7f);
            }
        }

        // Two horizontal lines split the three weeks.
        for (int i = 1; i < 3; i++)
        {
            maskBatch.DrawHorizontalLine(contentRectangle.X + 1, (int)(dayRectangle.Y * i + contentRectangle.Y), contentRectangle.Width - 1, Palette.Colors[PaletteColor.InteriorDisabled], 0.7f);
        }

        int indexOffset = 2;

        // This is horrible Could we improve it?
        for (int x = 0; x < 7; x++)
        {
            for (int y = 0; y < 3; y++)
            {
                // The 1 == Monday is hardcoded
                var index = (y * 7) + (x % 7) + 1;

                // Worked example: on day 9, cells 1 to 8 are past; the cell at x 3, y 1 is day 1 ×
                // 7 + 3 + 1 = 11.
                bool past = index < currentDay;

                // Cell rectangles come from calendarSizes in the outer layout's coordinates, so
                // the total area's top-left is subtracted to make them mask-relative.
                var rect = calendarSizes.GetDayGridRect(index);
                var offset = rect - totalSize.TopLeft;
                offset.Y += yOffset;

                // background

                if (past)
                {
                    // Past days get a fully shaded cell and a shaded footer strip; other days only
                    // a footer strip in the background colour.
                    maskBatch.DrawRectangle(offset.Expand(-1), new DrawInfo(Palette.Colors[PaletteColor.InteriorDisabled], 0.9f));
                    maskBatch.DrawRectangle(new Rectangle(offset.X + 1, offset.Bottom - 12, offset.Width - 2, 11), new DrawInfo(Palette.Colors[PaletteColor.InteriorDisabled], 0.89f));
                }
                else
                {
                    maskBatch.DrawRectangle(new Rectangle(offset.X + 1, offset.Bottom - 12, offset.Width - 2, 11), new DrawInfo(Palette.Colors[PaletteColor.InteriorBackground], 0.9f));
                }

                if (index == currentDay)
                {
                    maskBatch.DrawPortrait(skin.Calendar.Today, offset.CenterPoint, new DrawInfo(0.78f));
                }

                int elementOffset = 0;
                // Background icons are centred in the cell; the others line up from the top-left
                // 16 pixels apart, outlined in the disabled colour on past days.
                foreach (var element in days[index])
                {
                    if (element.IconIsBackground)
                    {
                        maskBatch.DrawPortrait(element.Icon, offset.CenterPoint + new Point(0, 0), new DrawInfo(0.2f));
                    }
                    else
                    {
                        maskBatch.DrawPortrait(element.Icon, (Vector2)offset.TopLeft + new Vector2(elementOffset + 10, 10), new DrawInfo(0.2f)
                        {
                            Outline = Palette.Colors[past ? PaletteColor.InteriorDisabled : PaletteColor.InteriorHidden]
                        });
                        elementOffset += 16;
                    }
                }

                // The number is placed from the cell's lower-left grid point, (x, y + 1) times the
                // cell size floored, then moved 3 pixels right and 9 up.
                maskBatch.DrawText(descriptionHeight > 8 ? 12 : 11, $"{index}", (totalSize.TopLeft.ToVector2() + Vector2Extensions.Floor(new Vector2(x, y + 1) * dayRectangle)).Point() + new Point(1 + indexOffset, -7 - indexOffset), new DrawInfo(past ? Palette.Colors[PaletteColor.InteriorNumber] : Palette.Colors[PaletteColor.InteriorText], 0.6f)
                {
                    Outline = past ? null : Palette.Colors[PaletteColor.InteriorNumber],
                    CultureInvariant = true
                });
            }
        }

        // Title
        {
            // While StoryProgression is 0 the title shows the fixed value 77 in place of the
            // save's year.
            int saveDay = (data.GameplayBlackboard.StoryProgression == 0 ? 77 : data.Time.Year);
            
            // Month and year are wrapped in colour tags so they render in the disabled-field
            // colour inside the DayXOfY text.
            var text = StringHelper.FormatSafe(RoadGame.Resources.Time.DayXOfY, data.DayOnMonth, $"<c=#{Palette.Colors[PaletteColor.InteriorDisabledField]}>{data.Month}</c>", $"<c=#{Palette.Colors[PaletteColor.InteriorDisabledField]}>{saveDay}</c>");

            var bottom = totalRect.TopCenter + new Vector2(0, -calendarSizes.InteriorHeaderSize - 5);

            var size = (Vector2)maskBatch.DrawText(12, text, bottom + new Vector2(0, 1), new DrawInfo(Palette.Colors[PaletteColor.InteriorBackground], 0.7f)
            {
                Outline = Palette.Colors[PaletteColor.InteriorOutline],
                Origin = new Vector2(0.5f, 1)
            });


            var offset = new Vector2(8, 3);
            // The eroded frame is 8 pixels wider than the text on each side and runs from 2 pixels
            // above the text to 5 below it.
            var hud = new Rectangle(bottom.X - size.X / 2f - offset.X, bottom.Y - size.Y - 1, size.X + offset.X * 2, size.Y + 1 + offset.Y * 2);
            RenderServices.Draw9Slice(maskBatch, skin.Box.Eroded, hud, new DrawInfo(0.8f));

            var seasonHeaderColor = skin.Calendar.SeasonHeader;
            // A season decoration is drawn only when SeasonHeader has an entry for the month
            // index, and the left copy is mirrored with a negative x scale.
            var currentSeasonColor = seasonHeaderColor.TryGet((int)data.Time.Month);

            if (currentSeasonColor is { } seasonColor)
            {
                RenderServices.DrawPortrait(maskBatch, seasonColor, new Vector2(hud.Right, hud.Center.Y), new DrawInfo(0.81f));
                maskBatch.DrawPortrait(seasonColor, new Vector2(hud.Left, hud.Center.Y), new DrawInfo(0.81f)
                {
                    Scale = new Vector2(-1, 1)
                });
            }
        }

        maskBatch.End();

        return mask;
    }
    
    /// <summary>
    /// Formats a skill value for display: Trickster, Charm and Scavenger show the raw value with up
    /// to two decimals, the other five listed skills show a rounded percentage, and any other trace
    /// gives an empty string.
    /// </summary>
    public static string GetSkillValue(TraceAsset trace, float value)
    {
        var guid = trace.Guid;

        var lib = LibraryServices.GetRoadLibrary();

        if (guid == lib.Skills.Trickster)
        {
            // For example 1.5 prints 1.5 and 2 prints 2, with the current culture's decimal
            // separator.
            return $"{(value):0.##}";
        }
        else if (guid == lib.Skills.Charm)
        {
            return $"{(value):0.##}";
        }
        else if (guid == lib.Skills.Scavenger)
        {
            return $"{(value):0.##}";
        }
        else if (guid == lib.Skills.Technique)
        {
            // For example 0.256 prints 26%.
            return $"{Calculator.RoundToInt(value * 100)}%";
        }
        else if (guid == lib.Skills.Violence)
        {
            return $"{Calculator.RoundToInt(value * 100)}%";
        }
        else if (guid == lib.Skills.Scholar)
        {
            return $"{Calculator.RoundToInt(value * 100)}%";
        }
        else if (guid == lib.Skills.Industry)
        {
            return $"{Calculator.RoundToInt(value * 100)}%";
        }
        else if (guid == lib.Skills.Cultivation)
        {
            return $"{Calculator.RoundToInt(value * 100)}%";
        }
        
        return string.Empty;
    }

    /// <summary>
    /// Draws the input bindings menu: option labels in columns of 14 rows, each followed by the
    /// icons of its bound inputs according to the option's style, plus divider lines. Returns the
    /// current, previous and eased selector positions for the caller to draw the selector with.
    /// </summary>
    public static DrawMenuInfo DrawBindingsMenu(Batch2D batch, in Point position, in GenericMenuInfo<InputMenuOption> menuInfo, int totalMenuWidth, float sort = 0.1f)
    {
        var font = Game.Data.GetFont(11);

        // Rows are one font line plus 14 pixels apart.
        var lineHeight = font.LineHeight + 14;
        var columnSize = 14;

        // Negative positions are clamped to 0 on both axes.
        var finalPosition = new Point(Math.Max(position.X, 0), Math.Max(position.Y, 0));
        var textFinalPosition = new Point(Math.Max(position.X, 0), Math.Max(position.Y, 0));

        var itemMaxWidth = totalMenuWidth;

        // line is y axis
        Vector2 CalculateText(int line, int column)
        {
            // Columns are itemMaxWidth apart, which equals totalMenuWidth, starting half a width
            // left of position; rows start 1.25 lines down. With width 400, column 1 begins 200
            // pixels right of position.
            return new Point(Calculator.RoundToInt(column * itemMaxWidth - (totalMenuWidth / 2f)), Calculator.FloorToInt(lineHeight * (line + 1.25f))) + textFinalPosition;
        }

        Vector2 CalculateSelector(int line, int column)
        {
            // The selector sits 4 pixels left of the text and bobs 2 pixels on a sine of the
            // unscaled time.
            return new Point(column * itemMaxWidth - (totalMenuWidth / 2f + 4 + 2 * MathF.Sin(Game.NowUnscaled * 1)), lineHeight * (line + 1.25f)) + finalPosition;
        }

        var asset = Game.Data.GetAsset<InputGraphicsAsset>(Game.Profile.InputGraphics);

        var skin = LibraryServices.GetUiSkin();
        // The icons column starts at 30% of the width plus 2, never before 140: width 400 gives
        // 140 and width 600 gives 182.
        var _uiInputMenuXOffsetStart = Math.Max((int)(itemMaxWidth * 0.3f) + 2, 140);

        // The vertical divider at the icons column spans the option count minus 3 rows, at most
        // one full column.
        RenderServices.DrawVerticalLine(batch, _uiInputMenuXOffsetStart, finalPosition.Y + 14, lineHeight * Math.Min(menuInfo.Length - 3, columnSize), Palette.Colors[PaletteColor.InteriorOutline], sort);

        for (int i = 0; i < menuInfo.Length; i++)
        {
            int columnsUsed = Calculator.FloorToInt(i / (float)columnSize);
            int lines = i % columnSize;

            var text = menuInfo.Options[i].Text;

            // Draw choice and then the controls
            var uiMenuText = CalculateText(lines, columnsUsed);

            var uiMenuTextColor = i == menuInfo.Selection ? Palette.Colors[PaletteColor.InteriorNumber] : Palette.Colors[PaletteColor.InteriorText];
            var outline = Palette.Colors[PaletteColor.InteriorOutline];

            // Labels wrap before reaching the icons column.
            var width = batch.DrawText(11, text ?? string.Empty, uiMenuText + new Vector2(0, -2), (_uiInputMenuXOffsetStart - (int)uiMenuText.X), new DrawInfo(sort)
            {
                Origin = new Vector2(0f, 0.5f),
                Color = uiMenuTextColor,
                Shadow = outline,
                Debug = false,   // Dont debug size, we already do that on outer batches
            });

            var option = menuInfo.Options[i];

            // This is an option with no input
            if (asset is null)
            {
                // A missing input graphics asset logs this error once per option, leaving only the
                // labels.
                GameLogger.Error("Input information not set in the GameProfile asset!");
                continue;
            }

            int? id = option.Id;

            // Options without an Id draw only their label, with no icons and no separator.
            if (id.HasValue)
            {
                switch (option.Style)
                {
                    case InputMenuOption.InputStyle.SaveOption:
                        {
                            // The save option shows the checked icon while mouse submit is on,
                            // otherwise the objective icon.
                            batch.DrawPortrait(RoadGame.Preferences.UseMouseSubmit ? skin.Icons.Checked : skin.Icons.Objective, new(uiMenuText.X + width.X + 20, uiMenuText.Y - 3), new DrawInfo(0.5f)
                            {
                                Origin = new(0.5f, 0f)
                            });

                            break;
                        }
                    case InputMenuOption.InputStyle.BlockNone:
                        {
                            // BlockNone always shows the bindings of button 105 rather than the
                            // option's own Id.
                            DrawVirtualButtonIcons(batch, sort, new Vector2(Math.Max(width.X + 16, _uiInputMenuXOffsetStart), uiMenuText.Y),
                                Game.Input.GetOrCreateButton(105));
                            break;
                        }
                    case InputMenuOption.InputStyle.ButtonPositive:
                        {
                            var action = Game.Input.GetOrCreateButton(id.Value);

                            if (action is not null)
                            {
                                // Icons start 16 pixels after the label's measured width, or at
                                // the icons column if that is further right.
                                _ = DrawVirtualButtonIcons(batch, sort,
                                    new Vector2(Math.Max(width.X + 16, _uiInputMenuXOffsetStart), uiMenuText.Y), action);
                            }

                            break;
                        }
                    case InputMenuOption.InputStyle.AxisAnalogueNegative:
                        {
                            var virtualAxis = Game.Input.GetOrCreateAxis(id.Value);

                            if (virtualAxis is not null)
                            {
                                DrawVirtualAxisAnalogueIcons(batch, sort,
                                    new Vector2(Math.Max(width.X + 16, _uiInputMenuXOffsetStart), uiMenuText.Y),
                                    virtualAxis);
                            }

                            break;
                        }

                    case InputMenuOption.InputStyle.AxisDigitalNegative:
                        {
                            var virtualAxis = Game.Input.GetOrCreateAxis(id.Value);

                            if (virtualAxis is not null)
                            {
                                DrawVirtualAxisDigitalIcons(batch, sort,
                                    new Vector2(Math.Max(width.X + 16, _uiInputMenuXOffsetStart), uiMenuText.Y),
                                    virtualAxis);
                            }
                            else
                            {
                                if (option.Style != InputMenuOption.InputStyle.None)
                                {
                                    GameLogger.Error($"Input option {option.Text} has an invalid style {option.Style}");
                                }
                            }

                            break;
                        }
                }

                // The last two options get no separator line.
                if (i < menuInfo.Length - 2)
                {
                    RenderServices.DrawHorizontalLine(batch, (int)uiMenuText.X, (int)(uiMenuText.Y + 8), itemMaxWidth, Palette.Colors[PaletteColor.InteriorOutline], sort);
                }
            }
        }

        // Draw selector after everything, for optimization reasons.
        {
            // Selector column and row use the same division as the labels: selection 17 is row 3
            // of column 1.
            int selectedPreviousColumn = Calculator.FloorToInt(menuInfo.Selection / (float)columnSize);
            var selectorPosition = CalculateSelector(menuInfo.Selection % (columnSize), selectedPreviousColumn) + new Vector2(0, MathF.Floor(lineHeight / 2) - 3);

            int previousPreviousColumn = Calculator.FloorToInt(menuInfo.PreviousSelection / (float)columnSize);
            Vector2 previousSelectorPosition = CalculateSelector(menuInfo.PreviousSelection % (columnSize), previousPreviousColumn) + new Vector2(0, (lineHeight / 2) - 2);

            // The selector slides from the previous position to the current one over 0.1 seconds
            // with an expo-out ease.
            var easedPosition = Vector2.Lerp(previousSelectorPosition, selectorPosition, Ease.Evaluate(Calculator.ClampTime(Game.NowUnscaled - menuInfo.LastMoved, 0.1f), EaseKind.ExpoOut));

            return new()
            {
                SelectorPosition = selectorPosition,
                PreviousSelectorPosition = previousSelectorPosition,
                SelectorEasedPosition = easedPosition.Point(),
                MaximumSelectionWidth = Calculator.RoundToInt(totalMenuWidth)
            };
        }
    }

    /// <summary>
    /// Draws the four-direction bindings of every axis entry without a single button: up, left if
    /// it differs from up, down, and right if it differs from down, each followed by 6 pixels, with
    /// a comma between entries.
    /// </summary>
    private static void DrawVirtualAxisDigitalIcons(Batch2D batch, float sort, Vector2 position, Murder.Core.Input.VirtualAxis virtualAxis)
    {
        int xOffset = 0;

        var skin = LibraryServices.GetUiSkin();

        for (int i = 0; i < virtualAxis.ButtonAxis.Length; i++)
        {
            int width = 0;
            var axis = virtualAxis.ButtonAxis[i];

            // This case matches with an analog axis
            if (axis.Single is null)
            {
                // Up
                width += DrawInputButtonIcon(batch, axis.Up, new(position.X + xOffset + 4, position.Y - 4), sort);
                width += 6;

                if (!axis.Up.Equals(axis.Left))
                {
                    width += DrawInputButtonIcon(batch, axis.Left, new(position.X + xOffset + 4 + width, position.Y - 4), sort);
                    width += 6;
                }

                width += DrawInputButtonIcon(batch, axis.Down, new(position.X + xOffset + 4 + width, position.Y - 4), sort);

                width += 6;

                if (!axis.Down.Equals(axis.Right))
                {
                    width += DrawInputButtonIcon(batch, axis.Right, new(position.X + xOffset + 4 + width, position.Y - 4), sort);
                    width += 6;
                }

                if (i < virtualAxis.ButtonAxis.Length - 1)
                {
                    RenderServices.DrawPortrait(batch, skin.Comma, new(position.X + width + xOffset - 1, position.Y), new DrawInfo(sort - 0.01f));
                }

                xOffset += width + 1;
            }
        }
    }

    /// <summary>
    /// Draws only the single buttons of an axis's entries, each followed by 6 pixels; entries
    /// without one still advance 6 pixels.
    /// </summary>
    private static void DrawVirtualAxisAnalogueIcons(Batch2D batch, float sort, Vector2 position, Murder.Core.Input.VirtualAxis virtualAxis)
    {
        int xOffset = 0;

        var skin = LibraryServices.GetUiSkin();

        for (int i = 0; i < virtualAxis.ButtonAxis.Length; i++)
        {
            int width = 0;

            var axis = virtualAxis.ButtonAxis[i];

            // This case matches with an analog axis
            if (axis.Single is { } button)
            {
                xOffset += DrawInputButtonIcon(batch, button, new(position.X + xOffset + 4, position.Y - 4), sort);
            }

            xOffset += width + 6;
        }
    }



    /// <summary>
    /// Draws every binding of a virtual button in a row, 6 pixels apart with commas between, and
    /// returns the total width used.
    /// </summary>
    private static int DrawVirtualButtonIcons(Batch2D batch, float sort, Vector2 position, Murder.Core.Input.VirtualButton virtualButton)
    {
        int xOffset = 0;

        var skin = LibraryServices.GetUiSkin();
        for (int i = 0; i < virtualButton.Buttons.Length; i++)
        {
            Murder.Core.Input.InputButton button = virtualButton.Buttons[i];

            var width = DrawInputButtonIcon(batch, button, new(position.X + xOffset + 4, position.Y - 4), sort);

            xOffset += width + 6;

            if (i < virtualButton.Buttons.Length - 1)
            {
                RenderServices.DrawPortrait(batch, skin.Comma, new(position.X + xOffset - 1, position.Y), new DrawInfo(sort - 0.01f));
            }
        }

        return xOffset;
    }

    /// <summary>
    /// Draws the binding pressed last on the current kind of device, keyboard or not; an unknown id
    /// logs an error and draws nothing.
    /// </summary>
    public static void DrawLastUsedButtonIcon(Batch2D batch, int buttonId, Point position, float sort, Vector2 origin = default)
    {
        var virtualButton = Game.Input.GetOrCreateButton(buttonId);
        if (virtualButton is null)
        {
            GameLogger.Error($"Input button {buttonId} not found!");
            return;
        }

        Murder.Core.Input.InputButton inputButton = virtualButton.LastPressedButton(Game.Input.UsingKeyboard);
        DrawInputButtonIcon(batch, inputButton, position, sort, origin);
    }

    /// <summary>
    /// Draws the last-used axis as up, left, down and right icons placed edge to edge using each
    /// icon's returned width.
    /// </summary>
    public static void DrawLastUsedAxisIcon(Batch2D batch, int axisId, Point position, float sort)
    {
        var virtualAxis = Game.Input.GetOrCreateAxis(axisId);
        if (virtualAxis is null)
        {
            GameLogger.Error($"Input button {axisId} not found!");
            return;
        }

        Murder.Core.Input.InputButtonAxis inputButton = virtualAxis.LastPressedAxes(Game.Input.UsingKeyboard);

        Point offset = new(0, 0);
        offset.X += DrawInputButtonIcon(batch, inputButton.Up, position + offset, sort);
        offset.X += DrawInputButtonIcon(batch, inputButton.Left, position + offset, sort);
        offset.X += DrawInputButtonIcon(batch, inputButton.Down, position + offset, sort);
        offset.X += DrawInputButtonIcon(batch, inputButton.Right, position + offset, sort);
    }

    /// <summary>
    /// Same as DrawLastUsedAxisIcon but with only the up and down bindings.
    /// </summary>
    public static void DrawLastUsedSingleAxisIcon(Batch2D batch, int axisId, Point position, float sort)
    {
        var virtualAxis = Game.Input.GetOrCreateAxis(axisId);
        if (virtualAxis is null)
        {
            GameLogger.Error($"Input button {axisId} not found!");
            return;
        }

        Murder.Core.Input.InputButtonAxis inputButton = virtualAxis.LastPressedAxes(Game.Input.UsingKeyboard);

        Point offset = new(0, 0);
        offset.X += DrawInputButtonIcon(batch, inputButton.Up, position + offset, sort);
        offset.X += DrawInputButtonIcon(batch, inputButton.Down, position + offset, sort);
    }

    /// <summary>
    /// Draws one input's graphic and returns its width. Inputs with text get a label frame sized to
    /// the text and at least 20 wide; inputs with only a portrait draw it and return its width plus
    /// 4; inputs with neither draw nothing and return 0.
    /// </summary>
    public static int DrawInputButtonIcon(Batch2D batch, Murder.Core.Input.InputButton inputButton, Vector2 position, float sort, Vector2 origin = default)
    {
        var skin = LibraryServices.GetUiSkin();

        (var portrait, var text) = RoadInputServices.GetGraphicsFor(inputButton);

        int xPos = 0;

        if (text is not null)
        {
            Point extraPadding = new Point(6, 11);

            Point font = MurderFontServices.MeasureText(11, text, true);
            // Worked example: text 10 wide and 9 tall gives a 25 by 20 frame, and text 2 wide
            // still gets the 20-pixel minimum.
            Point totalSize = new(Math.Max(20, font.X + extraPadding.X * 2 + 3), font.Y + extraPadding.Y);

            xPos = totalSize.X;

            // origin shifts the frame by its own size, so (1, 0) right-aligns it on position.
            var pos = position - new Vector2(xPos * origin.X, totalSize.Y * origin.Y);

            RenderServices.DrawText(batch, 11, text, pos + new Vector2(8, 0), new DrawInfo(sort - 0.02f)
            {
                Origin = new Vector2(0f, 0.5f),
                Color = Palette.Colors[PaletteColor.InteriorOutline],
                Outline = Palette.Colors[PaletteColor.InteriorText],
                Debug = false,
                CultureInvariant = true
            });

            if (portrait is not null)
            {
                // The frame starts 7 pixels above the text's centre line.
                RenderServices.Draw9Slice(batch, portrait.Value.Sprite, new(pos + new Vector2(0, -7), totalSize), new DrawInfo(sort - 0.01f)
                {
                    Debug = false
                });
            }
        }
        else if (portrait is not null)
        {
            // Portrait-only inputs are spaced by the portrait's own width plus 4.
            xPos = portrait.Value.GetSize().X + 4 /* padding */ ;

            batch.DrawPortrait(portrait.Value, position + new Vector2(10, 2), new DrawInfo(sort - 0.01f)
            {
                Origin = origin,
            });
        }

        return xPos;

    }

    /// <summary>
    /// Attaches the options state machine to the owner's child named options, creating and
    /// registering that child on first use, and returns it. A later call reuses the child and sets
    /// the new state machine on it.
    /// </summary>
    public static Bang.Entities.Entity CreateOptionsUi(Bang.World world, Bang.Entities.Entity owner, OptionsStateMachine options)
    {
        var optionsChild = owner.TryFetchChild("options");

        if (optionsChild is null)
        {
            optionsChild = world.AddEntity(new PositionComponent());
            owner.AddChild(optionsChild.EntityId, "options");
        }

        // DoNotPause is set on every call, on a reused child as well as a new one.
        optionsChild.SetDoNotPause();

        StateMachineComponent<OptionsStateMachine> stateMachine = new(options);

        optionsChild.SetStateMachine(stateMachine);

        return optionsChild;
    }
}
