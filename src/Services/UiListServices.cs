/*
 * Draws one row of a UI list, for either a recipe or a runtime modifier, by placing an icon near
 * the row's left edge and the name to its right, both centered on the row's vertical midpoint.
 * Both overloads use the same layout and colors. When the row is selected, the text gets an
 * outline in place of its shadow.
 */
using Bang.Systems;
using Murder;
using Murder.Assets.Graphics;
using Murder.Core.Graphics;
using Murder.Services;
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;
using Bang.Contexts;
using Murder.Save;
using Murder.Components;
using Murder.Core;
using Murder.Core.Input;
using Murder.Core.Geometry;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Bang.Components;

using Road.Core;
using Road.Components;
using Road.Core.Runtime;

namespace Road.Services;

public static class UiListServices
{   
    public static void DrawItemOnList(RenderContext render, RecipeInfo currentRecipe, Rectangle rect, bool isSelected)
    {
        var icon = currentRecipe.Asset().GetRecipeIcon();
        // The recipe icon and text always draw at the fixed sort depth 0.58.
        RenderServices.DrawSprite(render.UiBatch, icon.Sprite, new(rect.X + 30, rect.Y + rect.Height / 2f), new DrawInfo(0.58f), new(icon.AnimationId));
        RenderServices.DrawText(render.UiBatch, (int)RoadFonts.PixelFont, currentRecipe.Name, new(rect.X + 43, rect.Y + rect.Height / 2f - 0.5f), (int)rect.Width - 60, new DrawInfo(0.58f)
        {
            Origin = new(0, 0.5f),
            Color = Palette.Colors[4],
            
            Outline = isSelected ? Palette.Colors[1] : null,
            Shadow = isSelected ? null : Palette.Colors[1],
        });
    }

    /// <summary>
    /// The sort value sets the draw depth for both the icon and the name, and defaults to the same
    /// 0.58 the recipe overload uses.
    /// </summary>
    public static void DrawItemOnList(RenderContext render, RuntimeModifierInfo currentModifier, IntRectangle rect, bool isSelected, float sort = 0.58f)
    {
        var asset = currentModifier.TryGetAsset();
        // A modifier without an asset still draws its name, just with no icon.
        if (asset is not null)
        {
            var icon = asset.BuffIcon;
            RenderServices.DrawSprite(render.UiBatch, icon.Sprite, new(rect.X + 30, Calculator.RoundToInt(rect.Y + rect.Height / 2f)), new DrawInfo(sort), new(icon.AnimationId));
        }
        int fontHeight = RoadFontServices.GetFontHeight(RoadFonts.PixelFont);

        RenderServices.DrawText(render.UiBatch, (int)RoadFonts.PixelFont, currentModifier.Info.LocalizedName,
            new(rect.X + 44, rect.Y + rect.Height / 2f + (fontHeight > 8 ? -0.5f : 0)), rect.Width - 60, new DrawInfo(sort)
        {
            Origin = new(0, 0.5f),
            Color = Palette.Colors[4],

            Outline = isSelected ? Palette.Colors[1] : null,
            Shadow = isSelected ? null : Palette.Colors[1],
        });
    }

}
