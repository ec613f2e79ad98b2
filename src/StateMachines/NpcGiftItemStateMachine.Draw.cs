using System.Numerics;
using Murder;
using Murder.Core.Graphics;
using Murder.Services;
using Murder.Utilities;
using Road.Core;

namespace Road.StateMachines;

public partial class NpcGiftItemStateMachine
{
    /// <summary>
    /// Draws the items that can be given as a row of names at the bottom of the screen, eased in
    /// on open and out on close; the selected one is highlighted, and held while confirming.
    /// </summary>
    private void Draw(RenderContext render)
    {
        float open = Ease.CubeOut(Calculator.ClampTime(_open, Game.NowUnscaled, 0.15f));
        float close = Ease.CubeIn(Calculator.ClampTime(_close, Game.NowUnscaled, 0.10f));
        float fade = open * (1 - close);

        float y = render.Camera.Height - 30 + 10 * (1 - fade);
        float width = render.Camera.Width / (float)Math.Max(1, _menu.VisibleItems);

        for (int i = 0; i < _menu.VisibleItems && _menu.Scroll + i < _playerItemsFiltered.Count; i++)
        {
            int index = _menu.Scroll + i;
            bool selected = index == _menu.Selection;
            Color color = selected ? Palette.Colors[_confirming ? 6 : 4] : Palette.Colors[2];

            render.UiBatch.DrawText(11, _playerItemsFiltered[index].UpperCaseName, new Vector2(width * (i + 0.5f), y),
                new DrawInfo(0.8f)
                {
                    Origin = new Vector2(0.5f, 0.5f),
                    Color = color.FadeAlpha(fade),
                    Outline = Palette.Colors[1].FadeAlpha(fade)
                });
        }
    }
}
