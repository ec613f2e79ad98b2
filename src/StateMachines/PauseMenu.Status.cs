/*
 * Runs the Status tab: a large player portrait on the left and two overlapping buff panels on the
 * right, temporary and permanent, that trade places. UpdateStatusScreen splits the save's visible
 * modifiers into the two caches whenever _buffListInitialized is false. It then switches
 * _targetStatusSubtab when the active list is confirmed, interacted with or pushed sideways.
 * _currentStatusSubtab moves toward that target, and both draw methods derive each panel's slide
 * and layer from the gap. RenderDescripionBox writes the selected buff's name, description, cached
 * text and duration. CachePlayerBigPortraitIfNeeded builds the portrait layers into a mask once
 * per menu.
 */
using Bang;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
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
using Road.Core.Npcs;
using Road.Core.Runtime;
using Road.Services;
using System.Collections.Immutable;
using System.Numerics;
using Road.Core.Input;

namespace Road.StateMachines;

public partial class PauseMenu
{
    public IEnumerator<Wait> UpdateStatusScreen()
    {
        // Buffs stay folded while this tab is updating.
        UiServices.FoldBuffs(World, true);
        RoadSaveData save = SaveServices.GetOrCreateSave();

        if (!_buffListInitialized)
        {
            // Clearing this flag, as equipping a soulbond does, rebuilds both caches and menus and
            // resets both selections.
            _buffListInitialized = true;

            // Temporary buffs exclude permanent ones and any granted by a soulbond. The permanent
            // list checks only duration, so it keeps soulbond buffs that are permanent.
            _temporaryBuffsCache = save.VisibleModifiers
                .Where(b => b.Info.Modifier.DurationStyle != DurationStyle.Permanent && !save.IsBuffFromSoulbond(b.Info.Id))
                .ToList();

            _permanentBuffsCache = save.VisibleModifiers
                .Where(b => b.Info.Modifier.DurationStyle == DurationStyle.Permanent)
                .ToList();

            // The temporary list shows six rows at a time. The permanent grid always holds 5 × 5 =
            // 25 options, however many buffs there are.
            _buffTemporaryListInfo = MenuServices.CreateMenuInfo(_temporaryBuffsCache.Count);
            _buffTemporaryListInfo.VisibleItems = 6;
            _buffPermanentListInfo = MenuServices.CreateMenuInfo(_permanentBuffColumns * _permanentBuffRows);
        }

        // Half a second after entering the tab, with the blood cosmetic in the save, the bark call
        // runs on every update; the call decides whether it repeats.
        if (_currentTabChangeTime + 0.5f < Game.NowUnscaled && save.Cosmetics.ContainsKey(Cosmetic.Blood))
        {
            PlayerServices.BarkFangMentionsFionaBloodOnPause(save, World);
        }

        if (_targetStatusSubtab == 0)
        {
            // On the temporary list, any movement, an interact press or a sideways overflow
            // switches to the permanent grid. This happens only when there are permanent buffs;
            // otherwise the list stays.
            if (Game.Input.VerticalMenu(ref _buffTemporaryListInfo) || Game.Input.Pressed(InputButtons.Interact) || _buffTemporaryListInfo.OverflowX != 0)
            {
                if (_permanentBuffsCache?.Count > 0)
                {
                    _targetStatusSubtab = 1;
                    SoundServices.Play(_menuSounds.MenuSubmit);
                }
            }
        }
        else if (Game.Input.GridMenu(ref _buffPermanentListInfo, _permanentBuffColumns, _permanentBuffRows, _buffPermanentListInfo.Length, PlayerInput.GridMenuFlags.ClampAllDirections)
            || _buffPermanentListInfo.OverflowX != 0)
        {
            // On the permanent grid, a confirm or a sideways overflow goes back to the temporary
            // list.
            _targetStatusSubtab = 0;
            SoundServices.Play(_menuSounds.MenuSubmit);
        }

        // Moves at 3 units per second, so a swap from 0 to 1 takes a third of a second.
        _currentStatusSubtab = Calculator.Approach(_currentStatusSubtab, _targetStatusSubtab, 3 * Game.UnscaledDeltaTime);

        yield break;
    }

    private void DrawStatusTab(Murder.Core.Graphics.RenderContext render, UiSkinAsset skin)
    {
        // Narrows the rectangles that DrawPauseMenu recomputes every frame, so the changes never
        // build up. The left one also takes the full height.
        _leftRect = new Rectangle(_leftRect.X + 7, _leftRect.Y, _leftRect.Width - 15, _rectFullHeight);
        _rightRect.X -= 8;
        _rightRect.Width -= 8;

        CachePlayerBigPortraitIfNeeded();

        // The portrait is centred in the left rect and outlined in palette colour 3.
        if (_cachedBigPortrait != null)
        {
            RenderServices.DrawTexture(render.UiBatch, _cachedBigPortrait.RenderTarget, _leftRect.CenterPoint - _cachedBigPortrait.Size / 2f, new DrawInfo(0.8f)
            {
                Outline = Palette.Colors[3]
            });
        }

        RenderServices.Draw9Slice(render.UiBatch, skin.Box.Ornate, _leftRect, new DrawInfo(0.9f));

        // The swaying side arrows show only when there are permanent buffs to switch to.
        if (_permanentBuffsCache is not null && _permanentBuffsCache.Count > 0)
        {
            RenderServices.DrawSprite(render.UiBatch, skin.ScrollArrow, _rightRect.Right + MathF.Sin(Game.NowUnscaled * 4), _rightRect.Top + 32, new DrawInfo(0.2f), new AnimationInfo("right"));
            RenderServices.DrawSprite(render.UiBatch, skin.ScrollArrow, _rightRect.X - MathF.Sin(Game.NowUnscaled * 4), _rightRect.Top + 32, new DrawInfo(0.2f) { ImageFlip = ImageFlip.Horizontal }, new AnimationInfo("right"));
            DrawPermanentBuffs(render, skin);
        }

        DrawTemporaryBuffs(render, skin);
    }

    private void DrawPermanentBuffs(Murder.Core.Graphics.RenderContext render, UiSkinAsset skin)
    {
        if (_permanentBuffsCache is null || _permanentBuffsCache.Count == 0)
            return;

        // distance is the unsettled gap between current and target, clamped to 0 to 1. Passed
        // through ToAndFrom and CubeIn, it slides the panel left by up to 15% of its width.
        float distance = Calculator.Clamp01(MathF.Abs(_targetStatusSubtab - _currentStatusSubtab));
        // The permanent panel takes sort 0.8 once the current subtab passes halfway toward it, and
        // 0.9 otherwise. The temporary panel uses the reverse, so the two trade layers mid-swap.
        float deepSort = _currentStatusSubtab > 0.5f ? 0.8f : 0.9f;
        float easeHorizontal = Ease.CubeIn(Ease.ToAndFrom(1 - distance));
        // The bottom 80 pixels hold the description box; the list uses the rest.
        int heightSize = 80;

        var offsetRect = new IntRectangle(MathF.Floor(_rightRect.X - _rightRect.Width * easeHorizontal * 0.15f), _rightRect.Y, _rightRect.Width, _rightRect.Height - heightSize);

        var bottomRect = new Rectangle(MathF.Floor(_rightRect.X - _rightRect.Width * easeHorizontal * 0.15f), _rightRect.Bottom - heightSize + 1, _rightRect.Width, heightSize - 1);

        RenderServices.Draw9Slice(render.UiBatch, skin.Box.Ornate, offsetRect, new DrawInfo(0.035f + deepSort));
        RenderServices.Draw9Slice(render.UiBatch, skin.Paper, bottomRect, new DrawInfo(0.035f + deepSort));
        Point headerSize = RenderServices.DrawText(render.UiBatch, FontAsset.MiniMouse, RoadGame.Resources.Buffs.PermanentsBuffTitle, (Vector2)offsetRect.TopCenter.Round() + new Vector2(0, 10), new DrawInfo(0.01f + deepSort)
        {
            Origin = new Vector2(0.5f, 0f),
            Color = Palette.Colors[5],
            Outline = Palette.Colors[1],
        });
        // The header scroll is 40 pixels wider and 14 taller than the title text.
        headerSize += new Point(40, 14);

        RenderServices.Draw9Slice(render.UiBatch, skin.ScrollHorizontal, new IntRectangle(offsetRect.TopCenter.Round().X - headerSize.X / 2f, offsetRect.Y + 2, (float)headerSize.X, headerSize.Y), new DrawInfo(0.02f + deepSort));
        
        // The grid starts below the header scroll and 5 pixels to the left.
        UiServices.DrawModifierGridView(render, offsetRect.AddPosition(-5, headerSize.Y - 4), _permanentBuffsCache, in _buffPermanentListInfo, _permanentBuffRows, _permanentBuffColumns, ViewFlags.ShowItemPlayerCount, 0.030f + deepSort);

        int selected = _buffPermanentListInfo.Selection;
        // The grid has more options than buffs, so a selection on an empty cell draws no
        // description.
        if (selected >= 0 && selected < _permanentBuffsCache.Count)
        {
            var selectedModifierInfo = _permanentBuffsCache[selected];
            var asset = selectedModifierInfo.TryGetAsset();
            if (asset is not null)
            {
                RenderDescripionBox(render, skin, deepSort, bottomRect, selectedModifierInfo, asset);
            }
        }

    }

    private void DrawTemporaryBuffs(Murder.Core.Graphics.RenderContext render, UiSkinAsset skin)
    {
        if (_temporaryBuffsCache is null)
            return;


        float distance = Calculator.Clamp01(MathF.Abs(_targetStatusSubtab - _currentStatusSubtab));
        float deepSort = _currentStatusSubtab > 0.5f ? 0.9f : 0.8f;
        // Uses distance directly rather than 1 - distance, and slides right by up to 25% of its
        // width.
        float easeHorizontal = Ease.CubeIn(Ease.ToAndFrom(distance));

        int heightSize = 80;

        var offsetRect = new Rectangle(_rightRect.X + _rightRect.Width * easeHorizontal * 0.25f, _rightRect.Y, _rightRect.Width, _rightRect.Height - heightSize);

        var bottomRect = new Rectangle(_rightRect.X + _rightRect.Width * easeHorizontal * 0.25f, _rightRect.Bottom - heightSize + 1, _rightRect.Width, heightSize - 1);

        // When the temporary cache is empty and the permanent menu has no options, only a 30-pixel
        // paper strip at the top is drawn, which holds the empty text.
        if (_temporaryBuffsCache.Count > 0 || _buffPermanentListInfo.Length != 0)
        {
            RenderServices.Draw9Slice(render.UiBatch, skin.Box.Ornate, offsetRect, new DrawInfo(0.035f + deepSort));
            RenderServices.Draw9Slice(render.UiBatch, skin.Paper, bottomRect, new DrawInfo(0.035f + deepSort));

            UiServices.DrawModifierListView(render, offsetRect, _temporaryBuffsCache, in _buffTemporaryListInfo, 7, 0.030f + deepSort);
        }
        else
        {
            bottomRect = new Rectangle(_rightRect.X, _rightRect.Y, _rightRect.Width, 30);
            RenderServices.Draw9Slice(render.UiBatch, skin.Paper, bottomRect, new DrawInfo(0.035f + deepSort));
        }

        // Without a valid selection, for example on an empty list, the empty-buffs text is centred
        // in the box.
        int selected = _buffTemporaryListInfo.Selection;
        if (selected >= 0 && selected < _temporaryBuffsCache.Count)
        {
            var selectedModifierInfo = _temporaryBuffsCache[selected];
            var asset = selectedModifierInfo.TryGetAsset();
            if (asset is not null)
            {
                RenderDescripionBox(render, skin, deepSort, bottomRect, selectedModifierInfo, asset);
            }
        }
        else
        {
            RenderServices.DrawText(render.UiBatch, FontAsset.MiniMouse, _emptyBuffsText, bottomRect.TopLeft + new Vector2(bottomRect.Width / 2, bottomRect.Height / 2), new DrawInfo(0.01f + deepSort)
            {
                Origin = new Vector2(0.5f, 0.5f),
                Color = Palette.Colors[4],
            });
        }
    }

    private void RenderDescripionBox(Murder.Core.Graphics.RenderContext render, UiSkinAsset skin, float sort, Rectangle descriptionRect, RuntimeModifierInfo buff, BuffAsset buffAsset)
    {
        int fontHeight = RoadFontServices.GetFontHeight(RoadFonts.PixelFont, false);
        // Text starts 5 pixels down for fonts taller than 8 and 8 pixels otherwise. fontOffset
        // then grows by each drawn block plus 2.
        int fontOffset = fontHeight > 8 ? 5 : 8;

        int maxWidth = Calculator.RoundToInt(descriptionRect.Width) - 20;
        Point finalSize = render.UiBatch.DrawText(FontAsset.MiniMouse, buffAsset.LocalizedBuffName,
            (Vector2)descriptionRect.TopLeft + new Vector2(10, fontOffset),
            maxWidth,
            new DrawInfo(0.01f + sort)
            {
                Color = Palette.Colors[5],
                Outline = Palette.Colors[1],
            }
         );

        if (buffAsset.LocalizedBuffDescription is LocalizedString description)
        {
            // The description is optional. Without one, the name's height is what steps the cursor
            // past.
            fontOffset += finalSize.Y + 2;
            finalSize.Y = render.UiBatch.DrawText(FontAsset.MiniMouse, description, (Vector2)descriptionRect.TopLeft + new Vector2(10, fontOffset),
                maxWidth: maxWidth,
                new DrawInfo(0.01f + sort)
                {
                    Color = Palette.Colors[4]
                }
            ).Y;
        }

        fontOffset += finalSize.Y + 2;

        string durationText = buffAsset.CachedDescription;

        var textSize = RenderServices.DrawText(render.UiBatch, FontAsset.MiniMouse, durationText, (Vector2)descriptionRect.TopLeft + new Vector2(10, fontOffset),
            (int)descriptionRect.Width - 20,
            new DrawInfo(0.01f + sort)
            {
                Color = Palette.Colors[4],
                Shadow = Palette.Colors[1]
            }
        );

        // A null duration ends the box. Otherwise a clock icon and the duration follow 4 pixels
        // below the cached text.
        string? timeDuration = BuffServices.GenerateDuration(buff);
        if (timeDuration is not null)
        {
            fontOffset += textSize.Y + 4;
            render.UiBatch.DrawPortrait(skin.Icons.TimeDuration, descriptionRect.TopLeft + new Vector2(8, fontOffset + (fontHeight / 2f)),
                new DrawInfo(0.01f + sort)
            );

            RenderServices.DrawText(render.UiBatch, FontAsset.MiniMouse, timeDuration, (Vector2)descriptionRect.TopLeft + new Vector2(21, fontOffset),
                (int)descriptionRect.Width - 30,
                new DrawInfo(0.01f + sort)
                {
                    Color = Palette.Colors[3]
                }
            );
        }
    }

    /// <summary>
    /// Render target needs to be disposed.
    /// </summary>
    private void CachePlayerBigPortraitIfNeeded()
    {
        // Portrait sets are keyed by clothes level, and a level missing from a set draws nothing
        // for that layer.
        void DrawPortraitSafe(
            Batch2D batch,
            ImmutableDictionary<PlayerClothesStatus, Portrait> portraits,
            PlayerClothesStatus clothes,
            Vector2 position,
            float alpha)
        {
            if (portraits.TryGetValue(clothes, out var portrait))
            {
                RenderServices.DrawPortrait(batch, portrait, position, new DrawInfo(alpha));
            }
        }

        // Built once into a 128 by 272 mask. Later changes to clothes, buffs or equipment do not
        // show until a new menu is created, and OnDestroyed disposes the mask.
        if (_cachedBigPortrait == null)
        {
            _cachedBigPortrait = new Mask2D(128, 272);
            Batch2D batch = _cachedBigPortrait.Begin();

            var save = SaveServices.GetOrCreateSave();
            var skin = LibraryServices.GetUiSkin();

            // The dress level draws one fixed portrait and skips every other layer, closing the
            // batch itself.
            if (save.GameplayBlackboard.FionaClothes == (int)ClothesLevel.Dress)
            {
                batch.DrawPortrait(skin.BigPortrait.Virtual, Vector2.Zero, new DrawInfo(0.9f));
                batch.End();
                return;
            }

            // Hoodie covers every clothes level other than Full, Base and Dress, including Naked.
            PlayerClothesStatus level = PlayerClothesStatus.Hoodie;
            if (save.GameplayBlackboard.FionaClothes == (int)ClothesLevel.Full)
            {
                level = PlayerClothesStatus.City;
            }
            else if (save.GameplayBlackboard.FionaClothes == (int)ClothesLevel.Base)
            {
                level = PlayerClothesStatus.Pajamas;
            }

            var playerBase = skin.BigPortrait.Base;
            DrawPortraitSafe(batch, playerBase, level, Vector2.Zero, 0.9f);

            // Blood is layered for the blood cosmetic or the Naked level.
            if (save.Cosmetics.ContainsKey(Cosmetic.Blood) || save.GameplayBlackboard.FionaClothes == (int)ClothesLevel.Naked)
            {
                DrawPortraitSafe(batch, skin.BigPortrait.Blood, level, Vector2.Zero, 0.1f);
            }

            RoadLibraryAsset book = LibraryServices.GetRoadLibrary();
            if (save.HasBuff(book.Buffs.Bandage) || save.HasBuff(book.Buffs.BandageVisible))
            {
                DrawPortraitSafe(batch, skin.BigPortrait.Bandaid, level, Vector2.Zero, 0.85f);
            }

            // Inventory limits of 5 or less use the small backpack; larger limits use the other
            // one.
            if (save.InventoryLimit <= 5)
            {
                DrawPortraitSafe(batch, skin.BigPortrait.BackpackSmall, level, Vector2.Zero, 0.8f);
            }
            else
            {
                DrawPortraitSafe(batch, skin.BigPortrait.BackpackVelora, level, Vector2.Zero, 0.8f);
            }

            // With the sword slot equipped, the broken sword shows until sword quest progress
            // reaches 2, or a stick shows when the blackboard Sword flag is off. An empty slot
            // draws the no-weapon layer.
            if (save.IsSlotEquipped(EquipmentSlot.Sword))
            {
                if (save.GameplayBlackboard.Sword)
                {
                    ImmutableDictionary<PlayerClothesStatus, Portrait> weapon = save.QuestBlackboard.SwordQuestProgress < 2
                        ? skin.BigPortrait.SwordBroken
                        : skin.BigPortrait.Sword;

                    DrawPortraitSafe(batch, weapon, level, Vector2.Zero, 0.75f);
                }
                else
                {
                    DrawPortraitSafe(batch, skin.BigPortrait.Stick, level, Vector2.Zero, 0.75f);
                }
            }
            else
            {
                DrawPortraitSafe(batch, skin.BigPortrait.NoWeapon, level, Vector2.Zero, 0.75f);
            }
            batch.End();
        }
    }
}
