using System.Collections.Immutable;
using System.Numerics;
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Services;
using Murder.Utilities;
using Road.Core;

namespace Road.Services;

/// <summary>
/// A panel of button hints that a screen moves itself: one row a hint, its button then its text, drawn
/// at its position from the top of the screen, from its right edge when placed on the right.
/// </summary>
public class ButtonTutorial
{
    private const int Font = 11;
    private const int RowHeight = 16;
    private const int IconWidth = 18;

    public readonly World World;

    private ImmutableArray<ButtonTutorialInfo> _infos = [];
    private Vector2 _position;
    private bool _placeOnTheRight;

    public ButtonTutorial(World world)
    {
        World = world;
        world.AddEntity().SetCustomDraw(Draw);
    }

    public void SetPosition(Vector2 position) => _position = position;

    /// <summary>
    /// Shows <paramref name="infos"/> and waits a frame for the panel to come up.
    /// </summary>
    public Wait WaitUntilUp(ImmutableArray<ButtonTutorialInfo> infos, bool placeOnTheRight = false)
    {
        _infos = infos;
        _placeOnTheRight = placeOnTheRight;
        return Wait.NextFrame;
    }

    /// <summary>
    /// Gives the hints of <paramref name="button"/> another text.
    /// </summary>
    public void ChangeText(int button, string text) =>
        _infos = [.. _infos.Select(i => i.Button == button ?
            new ButtonTutorialInfo(i.Button, text, i.InputType) { AlwaysNotify = i.AlwaysNotify, SkipNotify = i.SkipNotify } : i)];

    public Point GetFullSize() =>
        new(IconWidth + _infos.Select(i => MurderFontServices.GetLineWidth(Font, i.Text)).DefaultIfEmpty(0).Max(), _infos.Length * RowHeight);

    private void Draw(RenderContext render)
    {
        Point size = GetFullSize();
        Vector2 at = _position + new Vector2(_placeOnTheRight ? render.Camera.Width - size.X : 0, 0);

        // Moved out of the screen, it is hidden.
        if (at.X >= render.Camera.Width || at.Y >= render.Camera.Height || at.X + size.X <= 0 || at.Y + size.Y <= 0)
        {
            return;
        }

        for (int i = 0; i < _infos.Length; i++)
        {
            ButtonTutorialInfo info = _infos[i];
            Point row = (at + new Vector2(0, i * RowHeight)).ToPoint();

            if (info.InputType is InputType.Button)
            {
                UiServices.DrawLastUsedButtonIcon(render.UiBatch, info.Button, row, 0.39f);
            }
            else if (info.InputType is InputType.Axis)
            {
                UiServices.DrawLastUsedAxisIcon(render.UiBatch, info.Button, row, 0.39f);
            }
            else if (info.InputType is InputType.AxisX)
            {
                UiServices.DrawLastUsedSingleAxisIcon(render.UiBatch, info.Button, row, 0.39f);
            }

            RenderServices.DrawText(render.UiBatch, Font, info.Text ?? string.Empty, new Vector2(row.X + IconWidth, row.Y),
                new DrawInfo(0.38f) { Color = Palette.Colors[PaletteColor.InteriorText] });
        }
    }
}
