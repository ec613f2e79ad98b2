/*
 * Shows a two-page credits screen. A coroutine state installs a custom draw callback on its
 * entity, then polls input each frame to turn pages or leave. Page turns and the draw code share
 * _startTime, from which every heading, name row and line fades in after its own delay.
 * _loadedPageStartTime, set once, drives the fade of the bottom-right page arrows. DrawCategory
 * and DrawCategorySimple each lay out one credits block, reading index 0 as its heading. Cancel
 * queues a world transition to the demo's main menu prefab.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Sounds;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Components.Effects;
using Road.Core;
using Road.Services;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Numerics;
using Road.Core.Input;
using Color = Murder.Core.Graphics.Color;

namespace Road.StateMachines.Menu;

public class Credits : StateMachine
{
    /// <summary>
    /// Reference time for every reveal delay on the current page. It is set one second after the
    /// screen opens, half a second after a page turn, or zero to finish the reveal at once.
    /// </summary>
    private float _startTime;
    private int _page;
    /// <summary>
    /// -1 means not yet set. WaitForButton assigns it only while it still holds -1, so the arrows
    /// fade in from two seconds after the first time the screen opens.
    /// </summary>
    private float _loadedPageStartTime = -1;

    /// <summary>
    /// Valid pages run from 0 to _maxPages - 1. DrawCredits lays out blocks only for pages 0 and 1.
    /// </summary>
    [Serialize, ShowInEditor]
    private readonly int _maxPages = 2;

    /// <summary>
    /// Each list holds a heading at index 0 followed by its entries. DrawCategory reads the entries
    /// as pairs of texts; DrawCategorySimple reads them as one line each.
    /// </summary>
    [Serialize, ShowInEditor]
    private readonly ImmutableArray<LocalizedString> _aGameBy = ImmutableArray<LocalizedString>.Empty;

    [Serialize, ShowInEditor]
    private readonly ImmutableArray<LocalizedString> _with = ImmutableArray<LocalizedString>.Empty;

    [Serialize, ShowInEditor]
    private readonly ImmutableArray<LocalizedString> _and = ImmutableArray<LocalizedString>.Empty;

    [Serialize, ShowInEditor]
    private readonly ImmutableArray<LocalizedString> _withSupport = ImmutableArray<LocalizedString>.Empty;

    [Serialize, ShowInEditor]
    private readonly ImmutableArray<LocalizedString> _evolve = ImmutableArray<LocalizedString>.Empty;

    [Serialize, ShowInEditor]
    private readonly ImmutableArray<LocalizedString> _zenvetor = ImmutableArray<LocalizedString>.Empty;

    [Serialize, ShowInEditor]
    private readonly ImmutableArray<LocalizedString> _fentavia = ImmutableArray<LocalizedString>.Empty;

    /// <summary>
    /// Each inner list is one credits block, stacked top to bottom on page 1 in array order.
    /// </summary>
    [Serialize, ShowInEditor]
    private readonly ImmutableArray<ImmutableArray<LocalizedString>> _localization = ImmutableArray<ImmutableArray<LocalizedString>>.Empty;

    [Serialize, ShowInEditor]
    private readonly ImmutableArray<LocalizedString> _84 = ImmutableArray<LocalizedString>.Empty;

    [Serialize, ShowInEditor]
    private readonly ImmutableArray<LocalizedString> _zh = ImmutableArray<LocalizedString>.Empty;

    [Serialize, ShowInEditor]
    private readonly ImmutableArray<LocalizedString> _ptbr = ImmutableArray<LocalizedString>.Empty;

    [Serialize, ShowInEditor]
    private readonly ImmutableArray<LocalizedString> _tech = ImmutableArray<LocalizedString>.Empty;

    [Serialize, ShowInEditor]
    private readonly ImmutableArray<LocalizedString> _fonts = ImmutableArray<LocalizedString>.Empty;

    [Serialize, ShowInEditor]
    private readonly ImmutableArray<LocalizedString> _jalleto = ImmutableArray<LocalizedString>.Empty;

    [Serialize, ShowInEditor]
    private readonly ImmutableArray<LocalizedString> _voice = ImmutableArray<LocalizedString>.Empty;

    [Serialize, ShowInEditor]
    private readonly ImmutableArray<LocalizedString> _thanks = ImmutableArray<LocalizedString>.Empty;

    public Credits()
    {
        State(WaitForButton);
    }
    private IEnumerator<Wait> WaitForButton()
    {
        // The draw callback is installed only after this pause, so nothing from this screen is
        // drawn during it.
        yield return Wait.ForSeconds(0.5f);

        if (_loadedPageStartTime == -1)
        {
            _loadedPageStartTime = Game.NowUnscaled + 2;
        }

        // Page reveals begin one second after the callback is installed, and the arrows two
        // seconds after.
        _startTime = Game.NowUnscaled + 1;

        Entity.SetCustomDraw(DrawCredits);

        yield return Wait.NextFrame;
        while (true)
        {
            if (Game.Input.Pressed(InputButtons.Attack))
            {
                AdvancePage(1);
            }
            // The UI axis's integer X value is passed as the page step, while Attack always steps
            // forward by one.
            if (Game.Input.GetAxis(InputAxis.Ui).PressedX)
            {
                AdvancePage(Game.Input.GetAxis(InputAxis.Ui).IntValue.X);
            }
            // Cancel is the only way out of the loop, and leaving it always queues the main menu.
            if (Game.Input.Pressed(InputButtons.Cancel))
            {
                break;
            }
            yield return Wait.NextFrame;
        }

        Guid mainMenuPrefab = LibraryServices.GetRoadLibrary().DemoAssets.MainMenu;
        Game.Instance.QueueWorldTransition(mainMenuPrefab);
    }


    /// <summary>
    /// Turns the page, or first completes the current page's reveal. The result shows up through
    /// _page and _startTime, which DrawCredits reads on the next draw.
    /// </summary>
    private void AdvancePage(int direction)
    {
        // Within eight seconds of _startTime, a press completes the reveal instead of turning the
        // page. With _startTime at zero, every delay counts from time zero, so the whole page
        // draws and the next press passes this check. E.g. with _startTime 10, a press at 13 (3 <
        // 8) finishes the reveal; a press at 14 gives 14 - 0 = 14, so the page turns.
        if (Game.NowUnscaled - _startTime < 8)
        {
            _startTime = 0;
            return;
        }

        int page = _page + direction;
        // A step past the first or last page is dropped and _page stays as it was.
        if (page < 0 || page >= _maxPages)
        {
            return;
        }

        _page = page;
        // The new page's reveals restart half a second from now.
        _startTime = Game.NowUnscaled + 0.5f;
    }

    /// <summary>
    /// Draws the current page from fixed positions, with each block's last argument setting when it
    /// appears. Pages other than 0 and 1 draw only the arrows.
    /// </summary>
    private void DrawCredits(RenderContext context)
    {
        UiSkinAsset skin = LibraryServices.GetUiSkin();

        if (_page == 0)
        {
            // Page 0 blocks appear in this order: 0, 3, 5, 8, 8 and 9 seconds after _startTime.
            DrawCategory(context.UiBatch, _aGameBy, new(15, 20), 8, 7, 4, 0);

            // The heading underline starts growing one second in and reaches 80 pixels 1.5 seconds
            // later. Its colour shifts from palette colour 10 to 3 as it grows.
            float underlineGrow = Calculator.ClampTime(Game.NowUnscaled - (_startTime + 1), 1.5f);

            RenderServices.DrawHorizontalLine(context.UiBatch, 15, 33, (int)(underlineGrow * 80), Color.Lerp(Palette.Colors[10], Palette.Colors[3], underlineGrow), 0);

            DrawCategory(context.UiBatch, _with, new(250, 20), 8, 8, 4, 3);
            DrawCategory(context.UiBatch, _and, new(15, 80), 8, 6, 4, 5);


            // The divider starts seven seconds in and spans the native width less 15 pixels on
            // each side.
            float dividerGrow = Calculator.ClampTime(Game.NowUnscaled - (_startTime + 7), 1.5f);

            RenderServices.DrawHorizontalLine(context.UiBatch, 15, 163, (int)(dividerGrow * (context.Viewport.NativeResolution.X - 30)), Color.Lerp(Palette.Colors[10], Palette.Colors[3], dividerGrow), 0);

            DrawCategory(context.UiBatch, _voice, new(15, 170), 6, 5, 4, 8);
            DrawCategorySimple(context.UiBatch, _zenvetor, new(250, 170), 6, 4, 8);
            DrawCategorySimple(context.UiBatch, _thanks, new(250, 230), 6, 4, 9);

            // This extra right arrow fades in with the page reveal, not with _loadedPageStartTime.
            RenderServices.DrawSprite(context.UiBatch, skin.ArrowRight, new(context.Viewport.NativeResolution.X - 30, context.Viewport.NativeResolution.Y - 30), new DrawInfo
            {
                Color = Color.White * Calculator.ClampTime(Game.NowUnscaled - _startTime, 1.5f),
            }, new("idle"));
        }
        else if (_page == 1)
        {
            // Sums the heights returned by DrawCategory, plus a 14-pixel gap each, so each block
            // starts below the previous one from y = 65. E.g. two five-entry blocks start at 65
            // and 65 + 32 + 14 = 111. A block whose delay hasn't passed returns 0, so it adds only
            // the gap.
            int totalHeight = 0;

            DrawCategory(context.UiBatch, _fentavia, new(15, 20), 6, 5, 4, 0.25f);

            for (int i = 0; i < _localization.Length; i++)
            {
                totalHeight += DrawCategory(context.UiBatch, _localization[i], new(15, 65 + totalHeight), 6, 5, 4, 0.5f + (i * 0.25f));
                totalHeight += 14;
            }

            DrawCategory(context.UiBatch, _ptbr, new(15, 166), 6, 5, 4, 1);

            DrawCategory(context.UiBatch, _84, new(215, 20), 6, 5, 4, 1.25f);
            DrawCategorySimple(context.UiBatch, _zh, new(215, 120), 6, 5, 1.5f);
            // Here the third 4 is the delay and the last 4 is extra spacing added under every
            // entry.
            DrawCategorySimple(context.UiBatch, _tech, new(215, 170), 6, 4, 4, 4);
            DrawCategory(context.UiBatch, _jalleto, new(415, 20), 6, 5, 4, 2);
            DrawCategorySimple(context.UiBatch, _fonts, new(415, 84), 6, 4, 3);
            DrawCategorySimple(context.UiBatch, _evolve, new(415, 170), 6, 4, 3.5f);

            DrawCategory(context.UiBatch, _withSupport, new(15, 260), 6, 5, 4, 4.5f);
        }

        // Each arrow is at full brightness on the page it belongs to and at 75% otherwise. The
        // left one is the same sprite flipped horizontally, 20 pixels further in.
        RenderServices.DrawSprite(context.UiBatch, skin.ArrowRight, new(context.Viewport.NativeResolution.X - 30, context.Viewport.NativeResolution.Y - 30), new DrawInfo
        {
            Color = Color.White * Calculator.ClampTime(Game.NowUnscaled - _loadedPageStartTime, 1.5f) * (_page == 0 ? 1f : 0.75f),
        }, new("idle"));

        RenderServices.DrawSprite(context.UiBatch, skin.ArrowRight, new(context.Viewport.NativeResolution.X - 50, context.Viewport.NativeResolution.Y - 30), new DrawInfo
        {
            Color = Color.White * Calculator.ClampTime(Game.NowUnscaled - _loadedPageStartTime, 1.5f) * (_page == 1 ? 1f : 0.75f),
            ImageFlip = ImageFlip.Horizontal
        }, new("idle"));
    }

    /// <summary>
    /// Draws a heading and rows of two texts, and returns the block height 12 + (Length - 1) * 5.
    /// E.g. five entries put pairs (1,2) and (3,4) at y + 17 and y + 27 and return 32. The loop
    /// reads entries only in pairs.
    /// </summary>
    private int DrawCategory(Batch2D batch, ImmutableArray<LocalizedString> credits, Vector2 position, int colorTitle, int color, int colorFaded, float delay)
    {
        // Before the block's delay has passed, nothing is drawn and 0 is returned.
        if ((Game.NowUnscaled - (_startTime + delay)) < 0)
        {
            return 0;
        }

        const int Pad = 5;

        // Fewer than three entries means no complete pair, so the block is skipped: Length 2 gives
        // floor(0.5) = 0.
        if (Calculator.FloorToInt((credits.Length - 1) / 2f) < 1)
        {
            return 0;
        }

        RenderServices.DrawText(batch, 12, credits[0].ToInvariantString(), position, new DrawInfo
        {
            Color = Palette.Colors[colorTitle],
            CultureInvariant = true,
        });

        for (int i = 1; i < credits.Length - 1; i += 2)
        {
            // Each row fades in over 1.5 seconds, starting 0.25 seconds later per index step. So
            // rows at i = 1 and 3 start 0.25 and 0.75 seconds after the block's delay.
            float visible = Calculator.ClampTime(Game.NowUnscaled - (_startTime + delay + (i * 0.25f)), 1.5f);

            Vector2 left = position + new Vector2(0, 12 + (i * Pad));
            Point leftWidth = RenderServices.DrawText(batch, 11, credits[i].ToInvariantString(), left, new DrawInfo
            {
                Color = Palette.Colors[color] * visible,
                CultureInvariant = true,

            });

            // The second text starts 8 pixels past the measured width of the first.
            RenderServices.DrawText(batch, 11, credits[i + 1].ToInvariantString(), left + new Vector2(leftWidth.X + 8, 0), new DrawInfo
            {
                Color = Palette.Colors[colorFaded] * visible,
                CultureInvariant = true,
            });
        }

        return 12 + (credits.Length - 1) * Pad;
    }

    /// <summary>
    /// Draws a heading, then one line per entry, passing 160 as a width to each entry's DrawText
    /// call. It returns the heading's measured size with Y increased by the stacked entry height.
    /// </summary>
    private Point DrawCategorySimple(Batch2D batch, ImmutableArray<LocalizedString> credits, Vector2 position, int colorTitle, int color, float delay, int extraPadding = 0)
    {
        if ((Game.NowUnscaled - (_startTime + delay)) < 0)
        {
            return Point.Zero;
        }

        // Index 0 is read without a length check, so the list needs at least its heading.
        Point heightRemoved = RenderServices.DrawText(batch, 12, credits[0].ToInvariantString(), position, new DrawInfo
        {
            Color = Palette.Colors[colorTitle],
            CultureInvariant = true,
        });

        // Entries start 18 pixels below the heading. Each next entry moves down by the previous
        // entry's measured height plus 2 and extraPadding, so a taller entry pushes the later ones
        // down.
        int totalHeight = 18;
        for (int i = 1; i < credits.Length; i++)
        {
            float visible = Calculator.ClampTime(Game.NowUnscaled - (_startTime + delay + (i * 0.25f)), 1.5f);

            Vector2 left = position + new Vector2(0, totalHeight);
            Point right = RenderServices.DrawText(batch, 11, credits[i].ToInvariantString(), left, 160, new DrawInfo
            {
                Color = Palette.Colors[color] * visible,
                CultureInvariant = true,
            });

            totalHeight += right.Y + 2 + extraPadding;
        }

        heightRemoved.Y += totalHeight;

        return heightRemoved;
    }
}
