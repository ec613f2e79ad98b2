/*
 * Shows the studio logo sprite as an overlay until a StopMessage arrives, then fades it out and
 * destroys the entity two seconds later. Show records the start and stop times. DrawTitle,
 * installed as the custom draw, turns those times into a fade value every frame.
 */
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.StateMachines;
using Bang.Systems;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Core.Dialogs;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Messages;
using Road.Services;
using System.Numerics;
using Murder.Core.Graphics;

namespace Road.StateMachines;

[DoNotPersistEntityOnSave]
public class NeverwayLogoStateMachine : StateMachine
{
    private float _startedAt;
    /// <summary>
    /// float.MaxValue means no stop has happened yet. Now minus it is hugely negative, so the
    /// fade-out clamps to 0 and the fade equals the fade-in.
    /// </summary>
    private float _endedAt = float.MaxValue;
    private readonly float _offset = -35;
    private readonly float _fadeInDuration = 8f;
    private readonly float _fadeOutDuration = 2f;
    
    public NeverwayLogoStateMachine() : base()
    {
        State(Show);
    }

    public NeverwayLogoStateMachine(float offset, float fadeInDuration, float fadeOutDuration) : this()
    {
        _offset = offset;
        _fadeInDuration = fadeInDuration;
        _fadeOutDuration = fadeOutDuration;
    }
    
    public IEnumerator<Wait> Show()
    {
        _startedAt = Game.NowUnscaled;

        Entity.SetCustomDraw(DrawTitle);
        yield return Wait.ForMessage<StopMessage>();
        _endedAt = Game.NowUnscaled;
        yield return Wait.ForSeconds(2f);
        Entity.Destroy();

    }

    private void DrawTitle(RenderContext render)
    {
        // Draw the title
        Murder.Core.Portrait splashPortrait = LibraryServices.GetRoadLibrary().Cinematics.NeverwayLogo;

        // Fade-in goes from 0 to 1 over _fadeInDuration; with the default 8 s, 4 s in gives 0.5.
        // Multiplying by (1 - fadeOut) brings the fade back to 0 after the stop.
        float fadeIn = Calculator.ClampTime(Game.NowUnscaled - _startedAt, _fadeInDuration);
        float fadeOut = Calculator.ClampTime(Game.NowUnscaled - _endedAt, _fadeOutDuration);
        float fade = fadeIn * (1 - fadeOut);

        // The logo sits _offset units from screen centre. It rises up to 5 units as it fades in
        // and bobs 4 units up and down on a sine.
        Vector2 position = render.Camera.Size/2f + new Vector2(0, (float)_offset - 5 * fade + MathF.Sin(Game.NowUnscaled * 0.8f) * 4);
        // Both draws share the animation start time, so the silhouette stays in step with the
        // logo. The silhouette is multiplied in with alpha 1 - fade: it darkens the logo fully at
        // the start and not at all at full fade.
        RenderServices.DrawSprite(render.UiBatch, splashPortrait.Sprite, position, new DrawInfo(0.1f) { Color = Color.White }, new AnimationInfo(splashPortrait.AnimationId, _startedAt));
        // draw the silhouette
        RenderServices.DrawSprite(render.UiBatch, splashPortrait.Sprite, position, new DrawInfo(0.09f) { Color = Core.Palette.Colors[1].FadeAlpha(1-fade), BlendMode = Murder.Core.Graphics.BlendStyle.Multiply }, new AnimationInfo(splashPortrait.AnimationId, _startedAt));
    }
}
