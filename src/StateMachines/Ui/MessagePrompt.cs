/*
 * Shows a modal message box over a paused world, and closes it on player input with a short fade.
 * A constructor given a MessagePromptInfo starts ShowMessagePrompt. That coroutine pauses the
 * world, builds the title once, plays the style's sound and registers DrawMessage as the entity's
 * custom draw, then polls input every frame. On close it plays the close sound, flips _exit and
 * restarts _startTime so DrawMessage fades out, and destroys the entity after 0.2 s. OnDestroyed
 * resumes the world and, if _pauseOnExit was set, creates the pause prefab. The coroutine, the
 * draw callback and OnDestroyed share state only through the private fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Numerics;
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Assets.Inventory;
using Road.Components;
using Road.Core;
using Road.Core.Inventory;
using Road.Services;

namespace Road.StateMachines.Ui;

public class MessagePrompt : StateMachine
{
	/// <summary>
	/// Unscaled time when the prompt opened, reset when closing starts; DrawMessage measures its
	/// fade from it and offsets the icon animation from it.
	/// </summary>
	private float _startTime;
	/// <summary>
	/// False while fading in, true once closing; it reverses the fade direction in DrawMessage.
	/// </summary>
	private bool _exit;
	/// <summary>
	/// Set only on the reward path of input 107, and read in OnDestroyed to open the pause menu
	/// after the world resumes.
	/// </summary>
	private bool _pauseOnExit;
	public MessagePromptInfo MessageInfo;

	/// <summary>
	/// Computed once in ShowMessagePrompt so DrawMessage does not rebuild the string every frame.
	/// </summary>
	private string _title = string.Empty;

	/// <summary>
	/// Without info the machine idles in None and MessageInfo keeps its default value.
	/// </summary>
	public MessagePrompt()
    {
	    State(None);
    }

    public MessagePrompt(MessagePromptInfo info)
    {
	    MessageInfo = info;
        State(ShowMessagePrompt);
    }

    /// <summary>
    /// Yields every frame forever and does nothing else.
    /// </summary>
    IEnumerator<Wait> None()
    {
	    while (true)
	    {
		    yield return Wait.NextFrame;
	    }
    }

    IEnumerator<Wait> ShowMessagePrompt()
    {
	    // When frames skip delta time, the prompt is destroyed at once without pausing or drawing,
	    // and Wait.Stop ends the coroutine.
	    if (Game.Instance.IsSkippingDeltaTimeOnUpdate)
	    {
		    Entity.Destroy();
		    yield return Wait.Stop;
	    }
	    // OnDestroyed resumes the world, so the pause lasts for the prompt's lifetime.
	    World.Pause();

	    _title = InitializeTitle();

	    UiSoundDatabaseAsset sounds = LibraryServices.GetUiSoundDatabase();

	    // The open sound depends on MessageInfo.Style.
	    SoundServices.Play(sounds.MessagePrompt.Sound(MessageInfo.Style));
	    _startTime = Game.NowUnscaled;

	    // From here on DrawMessage runs each frame and reads MessageInfo, _title, _startTime and
	    // _exit.
	    Entity.SetCustomDraw(DrawMessage);

	    while (true)
	    {
		    // Forward closes the prompt without queuing the pause menu.
		    if (RoadInputServices.PressedForward())
		    {
			    break;
		    }

		    // Input 107 is consumed, so no other reader sees this press. It closes every
		    // non-Reward prompt. A Reward prompt queues the pause menu only when no freeze-world
		    // entity exists, exactly one item was unlocked and that item is found in the save;
		    // every other case just closes.
		    if (Game.Input.PressedAndConsume(107))
		    {
			    if (MessageInfo.Style != MessageStyle.Reward)
			    {
				    break;
			    }

			    if (MessageInfo.Style == MessageStyle.Reward && World.TryGetUniqueEntityFreezeWorld() != null)
			    {
				    break;
			    }

			    if (MessageInfo.UnlockedItems.Length != 1)
			    {
				    break;
			    }

			    RoadSaveData save = SaveServices.GetOrCreateSave();

			    // A result of -1 means the item has no runtime index in the save, and the prompt
			    // closes normally.
			    int neuId = save.FetchIndexOfRuntimeItem(MessageInfo.UnlockedItems[0].AssetGuid);
			    if (neuId == -1)
			    {
				    break;
			    }

			    // Queue pause menu
			    _pauseOnExit = true;
			    // The component carries the item index; the pause prefab itself is created in
			    // OnDestroyed once _pauseOnExit is true.
			    World.AddEntity(new QueuePauseMenuOnResumeComponent( neuId));
			    break;
		    }

		    // The skip check repeats every frame, so skipping that starts while the prompt is open
		    // also removes it.
		    if (Game.Instance.IsSkippingDeltaTimeOnUpdate)
		    {
			    Entity.Destroy();
			    yield return Wait.Stop;
		    }

		    yield return Wait.NextFrame;
	    }

	    SoundServices.Play(sounds.MessagePrompt.Close);

	    // Resetting _startTime with _exit set makes DrawMessage fade from full to nothing over its
	    // 0.3 s window; the entity is destroyed after 0.2 s, inside that window.
	    _exit = true;
	    _startTime = Game.NowUnscaled;
	    yield return Wait.ForSeconds(0.2f);
	    Entity.Destroy();
    }

    /// <summary>
    /// Picks the title in priority order: an explicit localized title, then an NPC-specific string
    /// for the five styles handled when an Npc is set, then a generic string by style. An Npc
    /// paired with any other style falls through to the generic switch.
    /// </summary>
    private string InitializeTitle()
    {
	    if (MessageInfo.LocalizedTitle != null)
	    {
		    return MessageInfo.LocalizedTitle.Value;
	    }

	    // Needed only for NPC names, but fetched before the Npc check.
	    RoadSaveData save = SaveServices.GetOrCreateSave();

	    if (MessageInfo.Npc != null)
	    {
		    NpcId npcId = MessageInfo.Npc.Value;

		    switch (MessageInfo.Style)
		    {
			    case MessageStyle.Returned:
				    return StringHelper.FormatSafe(RoadGame.Resources.Items.NpcReturnedYou, save.GetNpcName(npcId));
			    case MessageStyle.Reward:
				    return StringHelper.FormatSafe(RoadGame.Resources.Items.NpcGiftedYou, save.GetNpcName(npcId));
			    case MessageStyle.YouGaveItem:
			    {
				    return StringHelper.FormatSafe(RoadGame.Resources.Items.YouGaveItem, save.GetNpcName(npcId));
			    }
			    case MessageStyle.NpcGaveItem:
			    {
				    return StringHelper.FormatSafe(RoadGame.Resources.Items.NpcGaveYou, save.GetNpcName(npcId));
			    }
			    // Money with an Npc uses the same "gave you" string as NpcGaveItem; Money without
			    // an Npc falls to YouGotItem below.
			    case MessageStyle.Money:
			    {
				    return StringHelper.FormatSafe(RoadGame.Resources.Items.NpcGaveYou, save.GetNpcName(npcId));
			    }
		    }
	    }

	    switch (MessageInfo.Style)
	    {
		    case MessageStyle.Printed:
		    {
			    return RoadGame.Resources.Items.YouPrintedItem;
		    }
		    case MessageStyle.Calendar:
		    {
			    return RoadGame.Resources.Items.CalendarEventUnlocked;
		    }
		    case MessageStyle.Map:
		    {
			    return RoadGame.Resources.Items.UnlockedGeneric;
		    }
		    case MessageStyle.Money:
		    {
			    return RoadGame.Resources.Items.YouGotItem;
		    }
		    default:
		    {
			    return RoadGame.Resources.Items.YouGotItem;
		    }
	    }
    }

    /// <summary>
    /// The world always resumes before the pause prefab is created, so the pause menu starts on a
    /// running world.
    /// </summary>
    public override void OnDestroyed()
    {
	    base.OnDestroyed();
	    World.Resume();
	    if (_pauseOnExit)
	    {
		    LibraryServices.GetPausePrefab().Create(World);
	    }
    }

    /// <summary>
    /// Per-frame draw. Each row is placed from the box's top edge (centre minus height / 2), so
    /// height must be settled before most positions are computed. closeT scales the alpha of every
    /// element.
    /// </summary>
    void DrawMessage(RenderContext render)
    {
	    float closeT;
	    if (_exit)
	    {
		    // Exit fade runs from 1 down to 0 as time passes since closing began.
		    closeT = 1 - Calculator.ClampTime(Game.NowUnscaled - _startTime, 0.3f);
	    }
	    else
	    {
		    closeT = Calculator.ClampTime(Game.NowUnscaled - _startTime, 0.3f);
	    }

	    Color color = Color.White * closeT;

	    // The box starts (1 - closeT) * 4 px above centre and settles there; for example closeT
	    // 0.5 puts it 2 px up.
	    Vector2 screenCenter = render.Camera.Size / 2 - new Vector2(0, (1 - closeT) * 4);
	    // Full-screen dimmer at half the alpha of palette colour 1, scaled by closeT.
	    RenderServices.DrawRectangle(render.UiBatch, new Rectangle(0, 0, render.Camera.Width, render.Camera.Height), Palette.Colors[1] * 0.5f * closeT, 1f);

	    UiSkinAsset skin = LibraryServices.GetUiSkin();
	    int height;
	    int width;
	    Guid tex;
	    Point itemOffset;
	    Point offset = Point.Zero;
	    Point titleOffset = Point.Zero;
	    Portrait icon;
	    int iconOffset;
	    Vector2 buttonCenter;

	    // Box size and skin come from the style: give-item 280x110, the reward family 260x74, and
	    // everything else 160x60 ornate.
	    if (MessageInfo.Style == MessageStyle.YouGaveItem ||
	        MessageInfo.Style == MessageStyle.NpcGaveItem)
	    {
		    width = 280;
		    height = 110;
		    tex = skin.Box.GiveItem;

		    offset = new Point(0, -10);
		    titleOffset = new Point(0, 26);
		    iconOffset = -8;

		    // With no item rows, the give-item icon sits lower (3 instead of -8) and the title
		    // moves 13 px down.
		    if (MessageInfo.UnlockedItems.Length == 0)
		    {
			    iconOffset = 3;
			    Point descriptionDelta = new Point(0, 13);
			    titleOffset += descriptionDelta;
		    }
		    
		    // Without a description, item rows shift 11 px down and the box loses 4 px. The icon
		    // then uses iconOffset, while with a description it sits at a fixed -13. Both bob by
		    // closeT * 6.
		    if (string.IsNullOrEmpty(MessageInfo.Description))
		    {
			    itemOffset = new Point(0, 11);
			    height -= 4;
			    RenderServices.DrawPortrait(render.UiBatch, skin.Icons.GiveItem, screenCenter + new Vector2(0, iconOffset - closeT * 6), new DrawInfo(0.8f));
		    }
		    else
		    {
			    itemOffset = Point.Zero;
			    RenderServices.DrawPortrait(render.UiBatch, skin.Icons.GiveItem, screenCenter + new Vector2(0, -13 - closeT*6 ), new DrawInfo(0.8f));
		    }
	    }
	    else if (MessageInfo.Style == MessageStyle.Reward ||
	             MessageInfo.Style == MessageStyle.Book ||
	             MessageInfo.Style == MessageStyle.Calendar ||
	             MessageInfo.Style == MessageStyle.Printed ||
	             MessageInfo.Style == MessageStyle.Returned ||
	             MessageInfo.Style == MessageStyle.Map ||
	             MessageInfo.Style == MessageStyle.Money)
	    {
		    width = 260;
		    height = 74;
		    itemOffset = Point.Zero;

		    tex = skin.Box.Reward;
	    }
	    else
	    {
		    width = 160;
		    height = 60;

		    itemOffset = Point.Zero;

		    tex = skin.Box.Ornate;
	    }

	    // Each recipe and item row adds 22 px, even though only one of the two lists is drawn. For
	    // example, a Reward with two items is 74 + 44 = 118 px tall.
	    height += 22 * (MessageInfo.UnlockedRecipes.Length + MessageInfo.UnlockedItems.Length);

	    if (!string.IsNullOrEmpty(MessageInfo.Description))
	    {
		    // The description is placed with the height from before it grows, then the box grows
		    // by the drawn text height plus 4.
		    height += RenderServices.DrawText(render.UiBatch, 11, MessageInfo.Description, screenCenter + new Vector2(0, height / 2f - 14) + offset,
			    width - 90, new DrawInfo(0.6f)
			    {
				    Origin = Vector2Helper.Center,
				    Color = Palette.Colors[1] * closeT
			    }).Y + 4;
	    }

	    // Recipes take precedence over items, and both take precedence over the calendar,
	    // custom-info, buff and money rows below.
	    if (MessageInfo.UnlockedRecipes.Length > 0)
	    {
		    for (int i = 0; i < MessageInfo.UnlockedRecipes.Length; ++i)
		    {
			    CraftingRecipeAsset recipeAsset = MessageInfo.UnlockedRecipes[i].Asset;
			    // Example: width 260 and height 118 put row 0 at (-70, 70 - 59 = 11) from the
			    // centre; each later row is 21 px lower.
			    Vector2 recipePosition = itemOffset + screenCenter.Point() + new Point(60 - width / 2f, 70 + i * 21 - height / 2);
			    Portrait portrait = recipeAsset.GetRecipeIcon();
			    RenderServices.DrawSprite(render.UiBatch, portrait.Sprite, recipePosition + new Vector2(3, 0), new DrawInfo(0.6f), new AnimationInfo(portrait.AnimationId));
			    // Each row is a 24x20 icon slot and a name bar of width - 136 starting 26 px to
			    // its right.
			    RenderServices.Draw9Slice(render.UiBatch, skin.Box.Item, new Rectangle(recipePosition.X - 10, recipePosition.Y - 10, 24, 20), new DrawInfo(0.65f));
			    RenderServices.Draw9Slice(render.UiBatch, skin.Box.Item, new Rectangle(recipePosition.X + 16, recipePosition.Y - 10, width - 136, 20), new DrawInfo(0.65f));
			    RenderServices.DrawText(render.UiBatch, 11, recipeAsset.LocalizedRecipeName, recipePosition + new Vector2(24, -0.5f), width - 134, -1, new DrawInfo(0.6f)
			    {
				    Origin = new Vector2(0, 0.5f),
				    Color = Palette.Colors[1] * closeT
			    });
		    }
	    }
	    else if (MessageInfo.UnlockedItems.Length > 0)
	    {
		    for (int i = 0; i < MessageInfo.UnlockedItems.Length; ++i)
		    {
			    Vector2 itemPosition = itemOffset + screenCenter.Point() + new Point(65 - width / 2f, 70 + i * 21 - height / 2);
			    RoadSaveData.ItemInfo runtimeItem = MessageInfo.UnlockedItems[i];
			    Item asset = Game.Data.GetAsset<ItemAsset>(runtimeItem.AssetGuid).Item;
			    RenderServices.DrawSprite(render.UiBatch, asset.SmallInventoryIcon.Sprite, itemPosition + new Vector2(2, 0),
				    new DrawInfo(0.6f), new AnimationInfo(asset.SmallInventoryIcon.AnimationId));
			    RenderServices.Draw9Slice(render.UiBatch, skin.Box.Item, new Rectangle(itemPosition.X - 10, itemPosition.Y - 10, 24, 20), new DrawInfo(0.65f));
			    RenderServices.Draw9Slice(render.UiBatch, skin.Box.Item, new Rectangle(itemPosition.X + 16, itemPosition.Y - 10, width - 136, 20), new DrawInfo(0.65f));
			    RenderServices.DrawText(render.UiBatch, 11, asset.LocalizedItemName, itemPosition + new Vector2(24, 0), width - 150, -1, new DrawInfo(0.6f)
			    {
				    Origin = new Vector2(0, 0.5f),
				    Color = Palette.Colors[1] * closeT
			    });

			    // The quantity is right-aligned (origin x = 1) so it ends inside the icon slot.
			    RenderServices.DrawText(render.UiBatch, 11, runtimeItem.Quantity.ToString(), itemPosition + new Vector2(12, 2), 16, -1, new DrawInfo(0.56f)
			    {
				    Origin = new Vector2(1, 0),
				    Color = Palette.Colors[4] * closeT,
				    Outline = Palette.Colors[1] * closeT
			    });
		    }
	    }
	    else
	    {
		    // Only the first matching branch draws. These rows sit at a fixed offset from the
		    // centre rather than from the top edge, and each adds its height only after drawing.
		    if (MessageInfo.UnlockedCalendar != null)
		    {
			    CalendarEventUnlockedInfo calendarDay = MessageInfo.UnlockedCalendar.Value;

			    Vector2 itemPosition = itemOffset + screenCenter.Point() + new Point(65 - width / 2f, 14);
			    RenderServices.DrawPortrait(render.UiBatch, calendarDay.Icon, itemPosition + new Vector2(2, 0), new DrawInfo(0.6f));
			    RenderServices.Draw9Slice(render.UiBatch, skin.Box.Item, new Rectangle(itemPosition.X - 10, itemPosition.Y - 10, 24, 20), new DrawInfo(0.65f));
			    RenderServices.Draw9Slice(render.UiBatch, skin.Box.Item, new Rectangle(itemPosition.X + 16, itemPosition.Y - 10, width - 136, 20), new DrawInfo(0.65f));
			    RenderServices.DrawText(render.UiBatch, 11, calendarDay.Description, itemPosition + new Vector2(24, 0), width - 150, -1, new DrawInfo(0.6f)
			    {
				    Origin = new Vector2(0, 0.5f),
				    Color = Palette.Colors[1] * closeT
			    });
			    // Enlarges the box after the row is drawn, so the title, icon and button below use
			    // the taller box.
			    height += 24;
		    }
		    else if (MessageInfo.UnlockedCustomInfo != null)
		    {
				CustomInfoUnlocked customInfo = MessageInfo.UnlockedCustomInfo.Value;

			    Vector2 itemPosition = itemOffset + screenCenter.Point() + new Point(65 - width / 2f, 14);
			    RenderServices.DrawPortrait(render.UiBatch, customInfo.Icon, itemPosition + new Vector2(2, 0), new DrawInfo(0.6f));
			    RenderServices.Draw9Slice(render.UiBatch, skin.Box.Item, new Rectangle(itemPosition.X - 10, itemPosition.Y - 10, 24, 20), new DrawInfo(0.65f));
			    RenderServices.Draw9Slice(render.UiBatch, skin.Box.Item, new Rectangle(itemPosition.X + 16, itemPosition.Y - 10, width - 136, 20), new DrawInfo(0.65f));
			    RenderServices.DrawText(render.UiBatch, 11, customInfo.Description, itemPosition + new Vector2(24, 0), width - 150, -1, new DrawInfo(0.6f)
			    {
				    Origin = new Vector2(0, 0.5f),
				    Color = Palette.Colors[1] * closeT
			    });
			    height += 24;
		    }
		    else if (MessageInfo.UnlockedBuffs.Length > 0)
		    {

			    for (int i = 0; i < MessageInfo.UnlockedBuffs.Length; ++i)
			    {
				    // Each buff row adds 28 px while it loops. Positions subtract the rows already
				    // added, so every row is placed from the height before the loop.
				    BuffAsset buff = Game.Data.GetAsset<BuffAsset>(MessageInfo.UnlockedBuffs[i]);
				    // With the buff formula, row 0 sits at 57 - height / 2, and each later row is
				    // 21 px below the one before it.
				    Vector2 itemPosition = itemOffset + screenCenter.Point() + new Point(65 - width / 2f, 57 + i * 21 - (height - i * 28) / 2);
				    Portrait portrait = buff.BuffIcon;
				    RenderServices.DrawSprite(render.UiBatch, portrait.Sprite, itemPosition + new Vector2(3, 0), new DrawInfo(0.6f), new AnimationInfo(portrait.AnimationId));
				    RenderServices.Draw9Slice(render.UiBatch, skin.Box.Item, new Rectangle(itemPosition.X - 10, itemPosition.Y - 10, 24, 20), new DrawInfo(0.65f));
				    RenderServices.Draw9Slice(render.UiBatch, skin.Box.Item, new Rectangle(itemPosition.X + 16, itemPosition.Y - 10, width - 136, 20), new DrawInfo(0.65f));
				    RenderServices.DrawText(render.UiBatch, 11, buff.LocalizedBuffName, itemPosition + new Vector2(24, -0.5f), width - 134, -1, new DrawInfo(0.6f)
				    {
					    Origin = new Vector2(0, 0.5f),
					    Color = Palette.Colors[1] * closeT
				    });
				    height += 28;
			    }
		    }
		    else if (MessageInfo.Style == MessageStyle.Money &&
		             MessageInfo.Quantity != 0)
		    {
			    Vector2 itemPosition = itemOffset + screenCenter.Point() + new Point(65 - width / 2f, 20);
			    RenderServices.DrawPortrait(render.UiBatch, skin.Icons.MoneyInventoryIcon, itemPosition + new Vector2(2, 0),
				    new DrawInfo(0.6f));
			    RenderServices.Draw9Slice(render.UiBatch, skin.Box.Item, new Rectangle(itemPosition.X - 10, itemPosition.Y - 10, 24, 20), new DrawInfo(0.65f));
			    RenderServices.Draw9Slice(render.UiBatch, skin.Box.Item, new Rectangle(itemPosition.X + 16, itemPosition.Y - 10, width - 136, 20), new DrawInfo(0.65f));

			    // The amount is formatted into the localized money string.
			    string text = StringHelper.FormatSafe(RoadGame.Resources.Items.XMoney, MessageInfo.Quantity);

			    RenderServices.DrawText(render.UiBatch, 11, text,
				    itemPosition + new Vector2(24, 0), width - 150, -1, new DrawInfo(0.6f)
			    {
				    Origin = new Vector2(0, 0.5f),
				    Color = Palette.Colors[5] * closeT,
					Shadow = Palette.Colors[1] * closeT
			    });

			    height += 24;
		    }
	    }

	    // The title is drawn after all height growth, 40 px below the final top edge plus
	    // titleOffset.
	    RenderServices.DrawText(render.UiBatch, 11, _title,
		    screenCenter + new Vector2(0, -height / 2f + 40) + titleOffset, width - 12, new DrawInfo(0.6f)
		    {
			    Origin = Vector2Helper.Center,
			    Color = Palette.Colors[4] * closeT,
			    Outline = Palette.Colors[1] * closeT
		    });

	    // The icon comes from the skin by style; only YouGaveItem may replace it with
	    // MessageInfo.Icon, and it sits 20 px below the top instead of 36.
	    icon = skin.MessagePrompt.Icon(MessageInfo.Style);

	    if (MessageInfo.Style == MessageStyle.YouGaveItem)
	    {
		    icon = MessageInfo.Icon ?? icon;
		    // The animation starts 0.25 s after _startTime and does not loop; resetting _startTime
		    // on close restarts it.
		    RenderServices.DrawSprite(render.UiBatch, icon.Sprite, new Vector2(screenCenter.X, screenCenter.Y - height / 2f + 20), new DrawInfo(0.75f)
		    {
			    Color = Color.White * closeT
		    }, new AnimationInfo(icon.AnimationId, _startTime + 0.25f)
		    {
			    Loop = false
		    });
	    }
	    else
	    {
		    RenderServices.DrawSprite(render.UiBatch, icon.Sprite, new Vector2(screenCenter.X, screenCenter.Y - height / 2f + 36), new DrawInfo(0.75f)
		    {
			    Color = Color.White * closeT
		    }, new AnimationInfo(icon.AnimationId, _startTime + 0.25f)
		    {
			    Loop = false
		    });
	    }

	    // The frame is drawn with the final height, so it encloses every row added above.
	    RenderServices.Draw9Slice(render.UiBatch, tex, Rectangle.CenterRectangle(screenCenter.Point(), width, height), new DrawInfo(color, depth: 0.7f));

	    // The button widens from 60 px at closeT 0 to 80 px at closeT 1; closeT 0.5 gives 70.
	    int buttonWidth = 80 - Calculator.RoundToInt((1 - closeT) * 20);

	    // The button is centred 6 px above the box's bottom edge.
	    buttonCenter = new Vector2(screenCenter.X, screenCenter.Y + height / 2f - 6).Point();
	    RenderServices.Draw9Slice(render.UiBatch, skin.Button, Rectangle.CenterRectangle(buttonCenter, buttonWidth, 18),
		    new DrawInfo(color, 0.6f), new AnimationInfo("on"));
	    
	    int fontHeight = RoadFontServices.GetFontHeight(RoadFonts.PixelFont);
	    
	    
	    // Fonts taller than 8 px lift the label by 7 instead of 4 so it stays centred on the 18 px
	    // button.
	    RenderServices.DrawText(render.UiBatch, 11, RoadGame.Resources.GotIt, buttonCenter + new Vector2(0, fontHeight > 8 ? -7 : -4), buttonWidth, new DrawInfo(0.5f)
	    {
		    Origin = new Vector2(0.5f, 0),
		    Color = Palette.Colors[5] * closeT,
		    Outline = Palette.Colors[1] * closeT
	    });
    }
}
