/*
 * Shows a queue of banners above the player for level-ups and for found, bought or made items.
 * OnMessage appends entries to _nextInfo, and Draw shows only the first one. Its timer starts on
 * the first frame it is drawn: 0.6 s rising in, 3.3 s hold, then 0.2 s shrinking out. After that
 * Draw removes the entry and resets _startTime and _playedSound, so the next entry starts fresh.
 * Each banner plays its sound once, guarded by _playedSound. Start empties the queue.
 */
using Murder.Services;
using Murder.Utilities;
using Bang.Systems;
using Bang.Contexts;
using Road.Services;
using Road.Data;
using Murder;
using Murder.Components;
using Murder.Components.Graphics;
using Murder.Core.Graphics;
using static Microsoft.Xna.Framework.MathHelper;
using Murder.Core;
using Murder.Messages;
using Murder.Assets;
using Murder.Core.Sounds;
using Bang.Components;
using Murder.Assets.Graphics;
using Road.Components;
using Road.Assets;
using Road.Core;
using Road.Messages;
using Murder.Core.Geometry;
using System;
using Murder.Core.Input;
using System.Collections.Generic;
using System.Numerics;
using Bang.Entities;
using Murder.Diagnostics;

namespace Road.Systems.Ui;

[Filter(typeof(PlayerComponent))]
[Messager(typeof(LevelExperienceUiMessage), typeof(ItemFoundMessage))]
internal class LevelUpFanfareSystem : IMurderRenderSystem, IMessagerSystem, IStartupSystem
{
    private const int PixelFontIndex = 11;
    private const int SmallestPixelFontIndex = 12;

    /// <summary>
    /// A banner lasts 4.1 s in total.
    /// </summary>
    private readonly float _fadeInDuration = 0.6f;
    private readonly float _stayDuration = 3.3f;
    private readonly float _fadeOutDuration = 0.2f;

    private struct FanfareInfo
    {
        public FanfareStyle Style;
        public Guid Item;
        public string LevelName;
        public int Level;

        public FanfareInfo()
        {
            LevelName = string.Empty;
        }
    }

    private enum FanfareStyle
    {
        LevelUp,
        FoundItem,
        BoughtItem,
        MadeItem
    }

    /// <summary>
    /// −1 means the first queued banner has not started yet.
    /// </summary>
    private float _startTime = -1;

    private bool _playedSound = false;

    private readonly List<FanfareInfo> _nextInfo = new(4);

    public void Draw(RenderContext render, Context context)
    {
        if (Calculator.TryGet(_nextInfo, 0) is not FanfareInfo fanfareInfo)
        {
            return;
        }

        // The timer starts on first draw, so queued banners wait their turn rather than expiring
        // in the queue.
        if (_startTime == -1)
        {
            _startTime = Game.NowUnscaled;
        }

        float delta = Game.NowUnscaled - _startTime;
        // The timer is already running here, so time passes even on frames without a player
        // entity.
        if (!context.HasAnyEntity)
        {
            return;
        }

        Vector2 gPos = context.Entity.GetGlobalPosition();

        if (delta < _fadeInDuration)
        {
            float d = delta / _fadeInDuration;

            // Back-out easing of 0–1 lifts the banner toward its full 30 px rise.
            DrawLevelUpBanner(render, fanfareInfo, gPos, Ease.BackOut(d));
        }
        else if (delta < _fadeInDuration + _stayDuration)
        {
            DrawLevelUpBanner(render, fanfareInfo, gPos, 1f);
        }
        else if (delta < _fadeInDuration + _stayDuration + _fadeOutDuration)
        {
            // d falls from 1 to 0 during fade-out and also drives the scale: 0.1 s into it, d is
            // 0.5.
            float d = 1f - (delta - (_fadeInDuration + _stayDuration)) / _fadeOutDuration;

            DrawLevelUpBanner(render, fanfareInfo, gPos, Ease.BackOut(d), d);
        }
        else
        {
            // After 4.1 s the first banner is dropped; this frame draws nothing and the next
            // banner starts on the following frame.
            _nextInfo.RemoveAt(0);
            _startTime = -1;
            _playedSound = false;
        }
    }

    /// <summary>
    /// delta lifts the banner by up to 30 px. scaleFactor scales the text and narrows the box to
    /// minWidth × (0.5 + 0.5 × scaleFactor).
    /// </summary>
    private void DrawLevelUpBanner(RenderContext render, FanfareInfo fanfareInfo, Vector2 position, float delta, float scaleFactor = 1)
    {
        Vector2 scaleV = new(scaleFactor, scaleFactor);

        var ui = LibraryServices.GetUiSkin();

        int pixelFontHeight = RoadFontServices.GetFontHeight(RoadFonts.PixelFont);
        // Base width is 95 for a font taller than 8 px, else 76. Only the taller font re-measures
        // the text below.
        float minWidth = pixelFontHeight > 8 ? 95 : 76;

        float itemSort = 0.95f;

        float fanfareBgSort = 0.98f;
        float innerContainer = 0.99f;

        ItemAsset? item = null;
        if (fanfareInfo.Style == FanfareStyle.LevelUp)
        {
            if (pixelFontHeight > 8)
            {
                // Widest of the title and level name plus 30 px margin.
                minWidth = Math.Max(
                        RoadFontServices.GetLineWidth(
                            RoadFonts.PixelFont, RoadGame.Resources.LevelUp),
                        RoadFontServices.GetLineWidth(
                            RoadFonts.PixelFont, fanfareInfo.LevelName)) + 30;
            }
        }
        else
        {
            item = Game.Data.TryGetAsset<ItemAsset>(fanfareInfo.Item);
            if (item != null)
            {
                if (pixelFontHeight > 8)
                {
                    // Item name width, at least 40, plus 24 px margin.
                    minWidth = Math.Max(40, RoadFontServices.GetLineWidth(
                            RoadFonts.PixelFont, item.Item.LocalizedItemName)) + 24;
                }
            }
        }

        // The box is 100 tall and centred above the player. With minWidth 76 and scaleFactor 0.5
        // it is 57 wide.
        Rectangle pos = (Rectangle)IntRectangle.CenterRectangle(position + new Vector2(0, -30 * delta),
            minWidth * (0.5f + scaleFactor * 0.5f), 100);

        // Level-up banners draw title, name, wings and level number, then return before the item
        // path.
        if (fanfareInfo.Style == FanfareStyle.LevelUp)
        {
            if (!_playedSound)
            {
                UiSoundDatabaseAsset soundAssets = LibraryServices.GetUiSoundDatabase();
                SoundServices.Play(soundAssets.LevelUp);
                SoundServices.Play(soundAssets.LevelUpSkill);
                _playedSound = true;
            }
            // Banner size (-> _)
            int bannerWidth = (int)Math.Max(RenderServices.DrawText(render.GameUiBatch, PixelFontIndex,
                    RoadGame.Resources.LevelUp, pos.TopCenter + new Vector2(0, pixelFontHeight > 8 ? 3 : 4),
                    new DrawInfo(itemSort)
                    {
                        Color = Palette.Colors[1],
                        Outline = Palette.Colors[4],
                        Origin = new Vector2(0.5f, 0),
                        Scale = scaleV
                    }).X + 28, pos.Width);

            // Draw outlines
            RenderServices.Draw9Slice(render.GameUiBatch, ui.LevelUpFanfare.Title,
                new Rectangle(pos.Center.X - bannerWidth / 2f, pos.Y, bannerWidth, pixelFontHeight > 8 ? 24 : 20),
                    new DrawInfo(fanfareBgSort));

            // Draw texts

            Point levelSize = RenderServices.DrawText(render.GameUiBatch, PixelFontIndex,
                fanfareInfo.LevelName, pos.TopCenter + new Vector2(1, pixelFontHeight > 8 ? 23 : 18),
                new DrawInfo(itemSort)
                {
                    Color = Palette.Colors[1],
                    Origin = new Vector2(0.5f, 0.5f),
                    Scale = scaleV
                });

            // The label fits the level name plus 10, or else the smaller of banner − 20 and box −
            // 20, whichever is larger.
            int innerWidth = (int)Math.Max(levelSize.X + 10, Math.Min(bannerWidth - 20, pos.Width - 20));

            RenderServices.Draw9Slice(render.GameUiBatch, ui.Box.Label,
                new Rectangle(pos.Center.X - innerWidth / 2f, pos.Y + 4, innerWidth, (pixelFontHeight > 8 ? 15 : 12) + levelSize.Y),
                    new DrawInfo(innerContainer));

            // Wings and the level number sit just below the label.
            float levelNumPos = levelSize.Y + (pixelFontHeight > 8 ? 26 : 23);

            RenderServices.DrawSprite(render.GameUiBatch, ui.LevelUpFanfare.Wings, pos.TopCenter + new Vector2(0, levelNumPos),
                new DrawInfo(fanfareBgSort) { Scale = scaleV },
                new AnimationInfo("open", _startTime) { Loop = false });

            RenderServices.DrawText(render.GameUiBatch, SmallestPixelFontIndex,
                fanfareInfo.Level.ToString(), pos.TopCenter + new Vector2(0, levelNumPos + 2),
                (int)pos.Width - 24, new DrawInfo(itemSort)
                {
                    Color = Palette.Colors[4],
                    Outline = Palette.Colors[1],
                    Origin = new Vector2(0.5f, 0.5f),
                    Scale = scaleV,
                    CultureInvariant = true
                });

            return;
        }

        // A missing item asset draws nothing, but the timer still runs and the entry is removed on
        // schedule.
        if (item == null)
        {
            return;
        }

        if (!_playedSound)
        {
            UiSoundDatabaseAsset soundAssets = LibraryServices.GetUiSoundDatabase();
            // The item's own pickup sound wins over the default.
            SoundServices.Play(item.Item.OnPickupSound ?? soundAssets.NewItemFound);
            _playedSound = true;
        }

        Vector2 titleContainerPos = new(0, 22);

        string text = fanfareInfo.Style switch
        {
            FanfareStyle.BoughtItem => RoadGame.Resources.YouBought,
            FanfareStyle.MadeItem => RoadGame.Resources.YouMade,
            _ => RoadGame.Resources.YouFound
        };

        // Banner size (-> _)
        int titleWidth = (int)Math.Max(RenderServices.DrawText(
                render.GameUiBatch,
                PixelFontIndex,
                text, pos.TopCenter + new Vector2(1, pixelFontHeight > 8 ? 10 : 9) + titleContainerPos,
                new DrawInfo(itemSort)
                {
                    Color = Palette.Colors[1],
                    Origin = new Vector2(0.5f, 0.5f),
                    Scale = scaleV,
                    Shadow = Palette.Colors[2]
                }).X + 28, pos.Width);

        RenderServices.Draw9Slice(render.GameUiBatch, ui.ItemFoundFanfare.Title,
            new Rectangle(pos.Center.X - titleWidth / 2, pos.Y + titleContainerPos.Y, titleWidth, pixelFontHeight > 8 ? 24 : 21),
                new DrawInfo(fanfareBgSort));

        // Text Title
        Point textSize = RenderServices.DrawText(render.GameUiBatch,
            PixelFontIndex, item.ItemName,
            pos.TopCenter + new Vector2(1, pixelFontHeight > 8 ? 19 : 18) + titleContainerPos,
            (int)pos.Width - 24, new DrawInfo(itemSort)
            {
                Color = Palette.Colors[1],
                Origin = new Vector2(0.5f, 0),
                Outline = Palette.Colors[4],
                Scale = scaleV
            });
        // The container is the item name width plus 14 px.
        int innerContainerWidth = textSize.X + 14;

        RenderServices.Draw9Slice(render.GameUiBatch, ui.ItemFoundFanfare.Container,
            new Rectangle(pos.X + pos.Width / 2 - Calculator.CeilToInt(innerContainerWidth / 2f) + titleContainerPos.X + 1,
                pos.Y + 5 + titleContainerPos.Y, innerContainerWidth,
                (pixelFontHeight > 8 ? 19 : 18) + textSize.Y),
                    new DrawInfo(innerContainer));

        // The icon bobs ±1 px at 10 rad/s over its holder.
        RenderServices.DrawSprite(render.GameUiBatch, item.Item.SmallInventoryIcon.Sprite,
            pos.TopLeft + new Vector2(pos.Width / 2, 12 + MathF.Sin(Game.NowUnscaled * 10)),
            new DrawInfo(itemSort) { Scale = scaleV },
            new AnimationInfo(item.Item.SmallInventoryIcon.AnimationId));

        RenderServices.DrawSprite(render.GameUiBatch, ui.ItemFoundFanfare.ItemHolder, pos.TopLeft + new Vector2(pos.Width / 2, 12),
            new DrawInfo(itemSort) { Scale = scaleV, Origin = new Vector2(0.5f, 0) });
    }

    public void OnMessage(Bang.World world, Entity entity, IMessage message)
    {
        switch (message)
        {
            // Only a new level gets a banner; plain experience is shown by the experience bar.
            case LevelExperienceUiMessage experience when experience.LeveledUp:
                // Without a trace asset no banner is queued. The level is read from the save when
                // the message arrives.
                if (Game.Data.TryGetAsset<TraceAsset>(experience.Attribute) is TraceAsset trace)
                {
                    _nextInfo.Add(new FanfareInfo
                    {
                        Style = FanfareStyle.LevelUp,
                        LevelName = trace.LocalizedAttributeName,
                        Level = SaveServices.GetOrCreateSave().GetLevelForTrace(experience.Attribute)
                    });
                }
                break;

            // Items flagged SkipNotification queue nothing; any found type other than Bought or
            // Made shows as FoundItem.
            case ItemFoundMessage found when !found.Properties.HasFlag(ItemFoundProperties.SkipNotification):
                _nextInfo.Add(new FanfareInfo
                {
                    Style = found.FoundType switch
                    {
                        ItemFoundType.Bought => FanfareStyle.BoughtItem,
                        ItemFoundType.Made => FanfareStyle.MadeItem,
                        _ => FanfareStyle.FoundItem
                    },
                    Item = found.Item
                });
                break;
        }
    }

    public void Start(Context context)
    {
        // Drops any banners still queued from before this start.
        _nextInfo.Clear();
    }
}
