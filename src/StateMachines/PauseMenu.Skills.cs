/*
 * Skills tab. On the first update it builds a menu of level data, one entry per library attribute
 * in library order, and then moves its selection in a two-column grid. DrawSkillInPlaceDescription
 * draws one skill's box: a ribbon with the total bonus at the current level, then a line with the
 * bonus per level. The box slides up after each selection move, and the method returns its full
 * content height. CreateSkillsMenu also resizes _previousHeights to hold one row per pair of
 * attributes.
 */
using Bang;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Components;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Services;
using System.Numerics;

namespace Road.StateMachines;

public partial class PauseMenu
{
    public IEnumerator<Wait> UpdateSkillsScreen()
    {
        if (!_initializedSkills)
        {
            _skillsMenuInfo = CreateSkillsMenu();
            _initializedSkills = true;
        }

        // Two columns and as many rows as entries; the routine ends the same frame.
        Game.Input.GridMenu(ref _skillsMenuInfo, 2, _skillsMenuInfo.Length);
        yield break;
    }


    public int DrawSkillInPlaceDescription(Murder.Core.Graphics.Batch2D batch, IntRectangle rect, TraceAsset trace, LevelData data)
    {
        UiSkinAsset skin = LibraryServices.GetUiSkin();

        Vector2 boxOriginalPosition = new Vector2(rect.X + 3, rect.Y + rect.Height - 5);
        Vector2 boxSize = new Vector2(rect.Width - 6, 22);

        int fontHeight = RoadFontServices.GetFontHeight(RoadFonts.PixelFont, false);


        const float zSortOne = 0.75f;
        const float zSortTwo = 0.77f;

        Rectangle box = new Rectangle(boxOriginalPosition, boxSize);
        const float zSortRibbon = 0.65f;
        const float zSortRibbonShadow = 0.66f;

        // Smoothly slides the skill box up
        float ease = Calculator.ClampTime(Game.NowUnscaled - _skillsMenuInfo.LastMoved, 0.2f, EaseKind.BackIn);

        // We draw the first line of text, and use it to define the new height of the box.
        Vector2 topDifferenceLineOffset = new Vector2(box.Center.X, box.Top + 3);
        // The first line shows the total bonus at the current level. Level 0 uses palette entries
        // 4 and 2 for text and shadow; higher levels use 6 and 1.
        Point size = batch.DrawText(FontAsset.MiniMouse, $"+{UiServices.GetSkillValue(trace, trace.GetTotal(data.Level))} {trace.OneWordModifier}", topDifferenceLineOffset + new Vector2(0, fontHeight > 8 ? -2 : 0),
            maxWidth: rect.Width - 14,
            new DrawInfo(zSortRibbon) { Origin = new Vector2(0.5f, 0f), Color = Palette.Colors[data.Level == 0 ? 4 : 6], Shadow = Palette.Colors[data.Level == 0 ? 2 : 1] }
        );

        Vector2 skillTypeOffset = new Vector2(size.X + 6, size.Y + (fontHeight > 8 ? 0 : 2));
        // The ribbon behind the first line is 6 pixels wider than the text and centred on it.
        Rectangle ribbonShadowRect = new Rectangle(topDifferenceLineOffset - new Vector2(skillTypeOffset.X / 2, 1), skillTypeOffset);
        RenderServices.Draw9Slice(batch, skin.RectRoundedSmall, ribbonShadowRect, new DrawInfo(zSortRibbonShadow) { Outline = Palette.Colors[1] });

        box.Height = size.Y;

        // The bottom line starts 5 pixels lower and rises into place as ease reaches 1.
        Vector2 bottomLinePosition = new Vector2(box.X + 4, box.Y + box.Height + (fontHeight > 8 ? 4 : 6) - 5 * (1 - ease));

        Point bottomSize = RenderServices.DrawText(batch, FontAsset.MiniMouse, StringHelper.FormatSafe(trace.AttributeModifier, "<c=#76FFF4>" + UiServices.GetSkillValue(trace, trace.PerLevelModifier) + "</c>"), bottomLinePosition, maxWidth: rect.Width - 14,
            new DrawInfo(zSortOne)
            {
                Color = Palette.Colors[4],
                Shadow = Palette.Colors[1]
            }
        );

        box.Height += bottomSize.Y + 8;
        // The returned height is taken before the ease scales the box, so callers get the full
        // height even mid-animation. The drawn box never shrinks below 75% of its height.
        int height = Calculator.RoundToInt(box.Height) - 8;
        box.Height = box.Height * Math.Max(0.75f, ease);
        RenderServices.Draw9Slice(batch, skin.Box.Label, box, new DrawInfo(zSortTwo));

        return height;
    }

    private GenericMenuInfo<LevelData> CreateSkillsMenu()
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        RoadLibraryAsset library = LibraryServices.GetRoadLibrary();

        // One LevelData per attribute, in the library's order; the menu indexes them the same way.
        var levels = new LevelData[library.Attributes.Length];
        for (int i = 0; i < library.Attributes.Length; i++)
        {
            Guid attribute = library.Attributes[i];
            levels[i] = save.GetLevelData(attribute);
        }

        // Resized when the element count, which is rows × 2, differs from the attribute count. The
        // new row count is half of the attribute count, rounded up.
        if (levels.Length != _previousHeights.Length)
        {
            int newArraySize = (levels.Length + 1) / 2;
            _previousHeights = new float[newArraySize, 2];
        }

        return MenuServices.CreateMenuInfo(levels);
    }
}
