/*
 * Draws the crafting station's window each frame from state the state machine keeps: the open and
 * close times, the recipe list, chest info and the menu selection. Row height and row count come
 * from the font height and the number of recipes. From those, the banner, the recipe list and the
 * side panel are laid out around the camera centre. The list and the side panel are then drawn by
 * the shared recipe-list drawer.
 */
using Murder;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Services;
using Murder.Utilities;
using Road.Core;
using Road.Services;
using System.Numerics;

namespace Road.Interactions
{
    public partial class GemsCraftingStateMachine
    {
        /// <summary>
        /// Draws the station in the crafting UI's layout: a banner with the icon, name and
        /// description, the offered recipes below it and the selected recipe's needs beside them.
        /// It slides in over 0.5 s after opening and out over 0.1 s after closing.
        /// </summary>
        private void Draw(RenderContext render)
        {
            var skin = LibraryServices.GetUiSkin();

            float openTime = Calculator.ClampTime(Game.NowUnscaled - _open, 0.5f);
            float closeTime = Calculator.ClampTime(Game.NowUnscaled - _close, 0.1f);
            // The fade multiplies opening progress by one minus closing progress, so the backdrop
            // fades back out once closing starts.
            UiServices.DrawUiBackgroundFade(render, openTime * (1 - closeTime), true);

            int fontHeight = RoadFontServices.GetFontHeight(RoadFonts.PixelFont);
            // A pixel font taller than 8 gets 21-pixel rows; otherwise rows are 19 pixels high.
            int rowHeight = fontHeight > 8 ? 21 : 19;
            // Between 3 and 8 rows are shown: 2 recipes still get 3 rows and 12 recipes get 8.
            // With 5 recipes and 21-pixel rows, the height is 62 + 105 = 167.
            int itemsPerPage = Math.Min(8, Math.Max(3, _recipes.Length));
            Point totalSize = new(340, Math.Max(80, 62 + itemsPerPage * rowHeight));
            // The window starts 25 pixels low, eases up to rest as it opens, and sinks back by up
            // to 25 while closing.
            float animationOffset = 25f - Ease.BackOut(openTime) * 25f + closeTime * 25f;

            Point bannerSize = new(totalSize.X, 43);
            // The left column takes 55% of the 340-pixel width (187) and the height left under the
            // 43-pixel banner.
            Point leftSize = new(totalSize.X * 0.55f, totalSize.Y - bannerSize.Y);
            float x = render.Camera.Width / 2f - totalSize.X / 2f;

            // The banner spans only the left column's width, even though bannerSize.X is the full
            // width.
            var banner = new IntRectangle(x, render.Camera.Height / 2f - totalSize.Y / 2f + animationOffset, leftSize.X, bannerSize.Y);
            var itemsRect = new IntRectangle(x, banner.Bottom, leftSize.X, leftSize.Y);
            // The side panel starts at the list's right edge and the banner's top, and takes the
            // remaining width (340 - 187 = 153).
            var rightSideRect = new IntRectangle(itemsRect.Right, banner.Y, totalSize.X - leftSize.X, 16);

            // The DrawInfo values set the layering between the boxes, the icon and the text.
            RenderServices.Draw9Slice(render.UiBatch, skin.Box.Simple, banner, new DrawInfo(0.89f));
            RenderServices.DrawSprite(render.UiBatch, _icon.Sprite, banner.TopLeft + new Point(3, 3), new DrawInfo(0.85f), new AnimationInfo(_icon.AnimationId));
            // The title sits 6 pixels down for the taller font and 4 otherwise, matching the
            // row-height choice.
            RenderServices.DrawText(render.UiBatch, 12, _stationName, banner.TopLeft + new Point(42, fontHeight > 8 ? 6 : 4), new DrawInfo(0.6f)
            {
                Color = Palette.Colors[4],
                Outline = Palette.Colors[1]
            });
            RenderServices.DrawText(render.UiBatch, 11, _description, banner.TopLeft + new Point(42, 20), 130, new DrawInfo(0.6f)
            {
                Color = Palette.Colors[3],
                Shadow = Palette.Colors[1]
            });

            RenderServices.Draw9Slice(render.UiBatch, skin.Box.Ornate, itemsRect, new DrawInfo(0.66f));
            UiServices.DrawRecipeList(render, itemsRect, rightSideRect, _recipes, _chestInfo, in _menuInfo, itemsPerPage,
                UiServices.RecipeDrawProperty.CheckForPlayerRequirements | UiServices.RecipeDrawProperty.ShowNew, rowHeight);
        }
    }
}
