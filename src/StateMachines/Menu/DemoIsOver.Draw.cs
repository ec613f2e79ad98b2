using System.Numerics;
using Murder;
using Murder.Core.Graphics;
using Murder.Services;
using Murder.Utilities;
using Road.Core;

namespace Road.StateMachines.Menu;

public partial class DemoIsOver
{
    /// <summary>
    /// The game's logo, fading and rising in over the first second after _startedAt.
    /// </summary>
    private void DrawTitle(RenderContext render)
    {
        float visible = Calculator.ClampTime(Game.NowUnscaled - _startedAt, 1f);
        Vector2 position = render.Camera.Size / 2f + new Vector2(0, 8 * (1 - Ease.CubeOut(visible)));

        render.UiBatch.DrawPortrait(_logo, position, new DrawInfo(0.3f)
        {
            Origin = Vector2Helper.Center,
            Color = Color.White.FadeAlpha(visible)
        });
    }

    /// <summary>
    /// The computer with the "training unlocked" line under it; it fades in from _startedAt and
    /// out again once _endedAt is set.
    /// </summary>
    private void DrawUnlock(RenderContext render)
    {
        float visible = Calculator.ClampTime(Game.NowUnscaled - _startedAt, 0.5f);
        float hide = Calculator.ClampTime(Game.NowUnscaled - _endedAt, 0.5f);
        float fade = visible * (1 - hide);
        Vector2 position = render.Camera.Size / 2f + new Vector2(0, -10);

        render.UiBatch.DrawPortrait(_computer, position, new DrawInfo(0.3f)
        {
            Origin = Vector2Helper.Center,
            Color = Color.White.FadeAlpha(fade)
        });

        RenderServices.DrawText(render.UiBatch, 12, TrainingUnlocked, position + new Vector2(0, 50 + 4 * Ease.BackOut(visible)), new DrawInfo(0.25f)
        {
            Origin = new Vector2(0.5f, 0),
            Color = Palette.Colors[5].FadeAlpha(fade),
        });
    }
}
