using System.Numerics;
using Bang.Entities;
using Murder.Core.Graphics;
using Murder.Services;
using Road.Core;
using Road.Services;

namespace Road.StateMachines;

public partial class OptionsStateMachine
{
    protected override void OnStart()
    {
        Entity.SetCustomDraw(Draw);
    }

    /// <summary>
    /// The options are drawn only while the machine runs: the menu that opened them draws again once they close.
    /// </summary>
    public override void OnDestroyed()
    {
        Entity.RemoveCustomDraw();
        base.OnDestroyed();
    }

    /// <summary>
    /// Draws the tabs, then the rows of the open tab, each with its value (a toggle's On or Off, a volume in percent, a
    /// choice's label), and the tooltip of the focused row; at <see cref="Position"/>, else at the top of the screen.
    /// The open tab and the focused row take the highlight colour.
    /// </summary>
    private void Draw(RenderContext render)
    {
        int font = RoadFontsIndex.PixelFont;
        Vector2 position = Position ?? new Vector2(render.Camera.HalfWidth, 40);
        int lineHeight = MurderFontServices.GetLineHeight(font) + 4;
        Color ColorOf(bool selected) => Palette.Colors[selected ? PaletteColor.InteriorNumber : PaletteColor.InteriorText];

        for (int i = 0; i < _tabsMenu.Length; i++)
        {
            render.UiBatch.DrawText(font, _tabsMenu.Options[i].Text, position + new Vector2((i - (_tabsMenu.Length - 1) / 2f) * 56, 0),
                new DrawInfo(0.1f) { Origin = new Vector2(0.5f, 0), Color = ColorOf(i == _tabsMenu.Index) });
        }

        for (int i = 0; i < _optionsMenu.Length; i++)
        {
            OptionsData row = _optionsMenu.Options[i];
            Vector2 rowPosition = position + new Vector2(-110 - _extraWidth / 2, (i + 1) * lineHeight);
            DrawInfo info = new(0.1f) { Color = ColorOf(i == _optionsMenu.Index) };
            render.UiBatch.DrawText(font, row.Label ?? string.Empty, rowPosition, info);

            string? value = row.Check is bool check ? (check ? RoadGame.Resources.Menu.HapticsOn : RoadGame.Resources.Menu.HapticsOff)
                : row.Float is float volume ? $"{float.Round(volume * 100)}" : row.Setting;
            render.UiBatch.DrawText(font, value ?? string.Empty, rowPosition + new Vector2(220 + _extraWidth, 0), info with { Origin = new Vector2(1, 0) });
        }

        if (_optionsMenu.Selected.Tooltip is string tooltip)
        {
            render.UiBatch.DrawText(font, tooltip, position + new Vector2(0, (_optionsMenu.Length + 1) * lineHeight), 220,
                new DrawInfo(0.1f) { Origin = new Vector2(0.5f, 0), Color = Palette.Colors[PaletteColor.InteriorText] });
        }
    }
}
