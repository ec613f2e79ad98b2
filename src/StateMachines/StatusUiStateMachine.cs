/*
 * Base class for floating option menus drawn in game UI space around a world position. Subclasses
 * fill _menuInfo, _title and _position and register Draw as the custom draw. Draw derives fade
 * values from unscaled time and lays out the title plate, the options, the hand cursor, the
 * selection highlight and the background box. It then calls ExtraDraw with the fade values and the
 * box geometry so subclasses can add content. Setting _exit switches the fade to a countdown over
 * EXIT_TIME measured from _timeSinceClose.
 */
using System.Numerics;
using Bang.Components;
using Murder;
using Murder.Assets.Graphics;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Core.Sounds;
using Murder.Services;
using Murder.Services.Info;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Services;
using static Bang.StateMachines.StateMachine;

namespace Road.StateMachines;

public abstract class StatusUiStateMachine : Bang.StateMachines.StateMachine
{
    protected MenuInfo _menuInfo;

    protected string _title = string.Empty;

    protected Vector2 _position;

    protected bool _exit = false;

    /// <summary>
    /// -1 means not drawn yet; the first Draw call stamps the real open time.
    /// </summary>
    protected float _timeSinceOpen = -1;
    protected float _timeSinceLastAction = 0;
    protected float _timeSinceClose = -1;
    protected float EXIT_TIME = 0.3f;

    private ThreeSlice? _selector3Slice;

    protected void Draw(RenderContext render)
    {
        // Stamping here starts the fade-in on the first drawn frame rather than at construction.
        if (_timeSinceOpen == -1)
        {
            _timeSinceOpen = Game.NowUnscaled;
        }
        // Progress values from the time since opening: over 0.52 s for fadeIn and over 0.3 s with
        // cube-out easing for fadeInFast.
        float fadeIn = Calculator.ClampTime(Game.NowUnscaled - _timeSinceOpen, 0.52f);
        float fadeInFast = Calculator.ClampTime(Game.NowUnscaled - _timeSinceOpen, 0.3f, easing: EaseKind.CubeOut);

        float fade;
        // When exiting, fade counts down from 1 over EXIT_TIME. Otherwise it ramps up over 0.3 s
        // after _timeSinceLastAction.
        if (_exit)
        {
            fade = 1 - Calculator.ClampTime(Game.NowUnscaled - _timeSinceClose, EXIT_TIME);
        }
        else
        {
            fade = Calculator.ClampTime(Game.NowUnscaled - _timeSinceLastAction, 0.3f);
        }

        // When fully faded, nothing is drawn, including ExtraDraw.
        if (fade == 0)
        {
            return;
        }

        var skin = LibraryServices.GetUiSkin();

        var needWidth = _menuInfo.LargestOptionText;
        // Lifts the menu 11 px per option beyond the first, minus a 16 px slide-in: with 3 options
        // it starts 22 px above _position and settles 6 px above.
        var menuPosition = Vector2Extensions.Point(_position) - new Point(0, (_menuInfo.Length - 1) * 11 - 16 * fadeInFast);
        _selector3Slice ??= new(LibraryServices.GetUiSkin().MenuSelector);

        float sizeOfTitle = 90;

        var titlePosition = new Point(0, -sizeOfTitle + 3);


        int titleHeight = RoadFontServices.GetFontHeight(RoadFonts.PixelFont);
        // A font taller than 8 px moves the title 17 px down instead of 15.
        int titleHeightDelta = (titleHeight > 8) ? 17 : 15;
        var titleRenderPosition = menuPosition - new Point(0, (sizeOfTitle + 7));

        var nameSize = RenderServices.DrawText(render.GameUiBatch, 12, _title, new(titleRenderPosition.X, titleRenderPosition.Y + titleHeightDelta), new()
        {
            Origin = new(0.5f, 1f),
            Color = Palette.Colors[5] * fade,
            Shadow = Palette.Colors[1] * fade,
        });
        
        float nameWidth = nameSize.X + 22;
        float nameHeight = nameSize.Y + 2;

        // Width is the largest of 110, the widest option plus 44, and the name plate plus 10. For
        // example, a widest option of 80 gives 124 unless the name plate is wider than 114.
        float minSize = Math.Max(Math.Max(110, needWidth + 44), nameWidth + 10);

        // Height grows 14 px per option above a 27 px base.
        var bgSize = new Point(minSize, 27 + _menuInfo.Length * 14);

        // Centres the box on the menu position and raises it 87 px (sizeOfTitle minus 3) through
        // titlePosition.
        var bgPosition = (Vector2)menuPosition - new Vector2(bgSize.X / 2, 1) + titlePosition;

        
        // Sheep name
        render.GameUiBatch.Draw9Slice(skin.NpcMenuUi.ChoicesTitle, new IntRectangle(new Point(titleRenderPosition.X, titleRenderPosition.Y + 1), new(nameWidth, nameHeight)), new DrawInfo(0.75f) { Color = Color.White * fade, Origin = new(0.5f, 0) });

        var selectionOrigin = menuPosition - new Point(0, sizeOfTitle + (titleHeight > 8 ? 1 : 0));
        var menuStyle = skin.BasicMenuStyle with { Origin = new(0, 0.5f), ExtraVerticalSpace = titleHeight > 8 ? 4 : 7 };
        // Options start 37 px inside the box's left edge, leaving room for the cursor, which sits
        // 10 px in and bobs 2 px each way with a sine of time.
        Point menuOrigin = new(bgPosition.X + 37, selectionOrigin.Y);
        var drawInfo = render.GameUiBatch.DrawVerticalMenu(ref menuOrigin, ref menuStyle, ref _menuInfo, 0.72f);

        Vector2 pointerPosition = new Vector2(bgPosition.X + MathF.Sin(Game.NowUnscaled) * 2f + 10, drawInfo.SelectorEasedPosition.Y - 4);
        render.GameUiBatch.DrawSprite(skin.HandCursor, pointerPosition, new DrawInfo(0.7f) { Color = Color.White * fade });
        // The selection highlight spans the box width minus 6 px on each side and is drawn without
        // the fade.
        render.GameUiBatch.Draw9Slice(skin.MinRounded, new Rectangle(new(bgPosition.X + 6, drawInfo.SelectorPosition.Y - 8), new(bgSize.X - 12, 14)), new DrawInfo(0.75f) { Color = Palette.Colors[3] });

        // Sheep options BG
        render.GameUiBatch.Draw9Slice(skin.NpcMenuUi.Choices, new Rectangle(bgPosition, bgSize),
            new DrawInfo(0.9f) { Color = Color.White * fade });

        render.GameUiBatch.DrawSprite(skin.NpcMenuUi.ChoicesArrow, new(bgPosition.X + bgSize.X / 2, bgPosition.Y + bgSize.Y - 15), new DrawInfo(0.89f) { Color = Color.White * fade });
        
        ExtraDraw(render, fade, fadeInTime: fadeIn, fadeInFast: fadeInFast, nineSliceOrigin: bgPosition, bgSize);
    }

    /// <summary>
    /// Empty by default; subclasses override it to draw extra content with the same fade and box
    /// geometry.
    /// </summary>
    protected virtual void ExtraDraw(RenderContext render, float fade, float fadeInTime, float fadeInFast, Vector2 nineSliceOrigin, Point bgSize)
    {

    }
}
