/*
 * Shows a short warning above the player: an icon, optionally with a text line whose blinking part
 * alternates colors. Each InteractionUiWarningMessage overwrites the stored warning and restarts
 * its timer. Draw then animates it for 2s plus a 0.4s tween out and clears the fields once that
 * time has passed.
 */
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.Interactions;
using Bang.Systems;
using Murder;
using Murder.Services;
using Murder.Components;
using System;
using Murder.Core.Graphics;
using Murder.Core.Sounds;
using Murder.Utilities;
using Road.Core;
using Bang.Components;
using Road.Messages;
using System.Numerics;
using Road.Components;

namespace Road.Systems;

[Filter(typeof(PlayerComponent))]
[Messager(typeof(InteractionUiWarningMessage))]
public class InteractionUiWarningSystem : IMessagerSystem, IMurderRenderSystem
{
    /// <summary>
    /// Guid.Empty means no warning is active.
    /// </summary>
    private Guid _icon = Guid.Empty;
    private string? _blinkingText;
    private string? _text;

    private Vector2? _position;
    private Vector2? _iconOrigin;
    private InteractionUiWarningFlags _flags;

    private float _addedAt;
    const float _duration = 2;
    const float _tween = 0.4f;

    public void Draw(RenderContext render, Context context)
    {
        // Without a player entity there is no fallback position to draw at.
        if (!context.HasAnyEntity)
        {
            return;
        }

        if (_icon == Guid.Empty)
        {
            return;
        }

        float time = Game.NowUnscaled - _addedAt;
        // After 2.4s the warning is cleared. _iconOrigin and _flags stay as they are until the
        // next message overwrites them.
        if (time > _duration + _tween)
        {
            _icon = Guid.Empty; // invalidate
            _blinkingText = null;
            _text = null;
            _position = null;
            return;
        }

        float delta;
        // delta rises from 0 to 1 during the first 0.4s, holds, then falls during the final 0.4s.
        // For example, at time 2.2 delta is 0.5.
        if (time > _duration)
        {
            delta = 1 - Calculator.ClampTime(time - _duration, _tween);
        }
        else
        {
            delta = Calculator.ClampTime(time, _tween);
        }

        // Figure out the position
        Vector2 position = _position ?? context.Entity.GetGlobalPosition();
        Vector2 offset = new(0, 24);
        // The warning sits 24 pixels above its anchor and rises up to 8 more pixels as it appears.
        Vector2 drawPosition = position - new Vector2(0, 8 * Ease.BackOut(delta)) - offset;

        if (string.IsNullOrEmpty(_blinkingText) && string.IsNullOrEmpty(_text))
        {
            // Just draw icon
            RenderServices.DrawSprite(render.GameUiBatch, _icon, drawPosition, new(0.6f)
            {
                Origin = new(0.5f, 0.5f),
                Scale = new Vector2(1, 1) * Ease.BounceOut(delta)
            });
        }
        else
        {
            // Shake it a bit
            drawPosition += new Vector2(0, MathF.Sin(Game.NowUnscaled * 2) * 3);

            string str = string.Empty;

            // Draw text
            if (_blinkingText != null)
            {
                // Wraps the blinking text in a color tag whose palette index alternates between 3
                // and 8.
                str = $"<c={Palette.Colors[Calculator.Blink(6, false) ? 3 : 8]}>{_blinkingText}</c>";
            }

            if (_text != null)
            {
                // _text acts as a format string and receives the blinking segment as its argument.
                // With no blinking text, that argument is an empty string.
                str = StringHelper.FormatSafe(_text, str);
            }

            var bounds = RenderServices.DrawText(render.GameUiBatch, 11, str, drawPosition + new Vector2(0, -6), new DrawInfo(0.55f)
            {
                Origin = new(0.5f, 1),
                Color = Palette.Colors[3],
                Shadow = Palette.Colors[1],
                Outline = Palette.Colors[1],
            });

            // The icon is lifted by the measured text height so it always clears the text,
            // whatever the number of lines.
            RenderServices.DrawSprite(render.GameUiBatch, _icon, drawPosition + new Vector2(0, -18 - bounds.Y), new(0.6f)
            {
                Origin = _iconOrigin ?? new(0.5f, 0.5f),
                Scale = new Vector2(1, 1) * Ease.BounceOut(delta),
                Outline = _flags.HasFlag(InteractionUiWarningFlags.Outline) ? Palette.Colors[3] : null
            });
        }
    }

    public void OnMessage(World world, Entity entity, IMessage message)
    {
        InteractionUiWarningMessage m = (InteractionUiWarningMessage)message;

        // Uses unscaled time, so the warning's lifetime does not depend on game speed.
        _addedAt = Game.NowUnscaled;

        _icon = m.Icon;
        _blinkingText = m.BlinkingText;
        _text= m.Text;

        _position = m.Position;
        _iconOrigin = m.IconOrigin;
        _flags = m.Flags;
    }
}
