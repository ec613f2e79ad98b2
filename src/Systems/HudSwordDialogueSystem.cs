/*
 * Shows a sword's reaction lines as a typed speech balloon in the bottom-right corner of the
 * screen. Each SwordReactionMessage is localized into text data. The first line goes straight into
 * _data and later lines wait in _lines. Update reveals one letter per tick, holds the finished
 * line, and after the fade time moves on to the next queued line or clears _data. Draw renders the
 * revealed prefix right-aligned inside a balloon sized to the full line. It hides during cinematic
 * borders and shifts when the pause menu opens or closes.
 */
using System.Collections.Generic;
using System.Numerics;
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Core.Dialogs;
using Murder.Core.Graphics;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Components;
using Road.Components.Dialogues;
using Road.Core;
using Road.Messages;
using Road.Messages.Dialogues;
using Road.Services;

namespace Road.Systems;

[Filter(typeof(SwordComponent))]
[Messager(typeof(SwordReactionMessage))]
internal class HudSwordDialogueSystem : IMessagerSystem, IUpdateSystem, IMurderRenderSystem
{
    /// <summary>
    /// Lines waiting behind the one in _data, shown in arrival order.
    /// </summary>
    private readonly Queue<RuntimeTextData> _lines = new();

    struct CurrentDialogueData
    {
        public RuntimeTextData? Text;
        public float Duration = 0;
        public float TimeSinceLastLetterDisplayed = 0;
        public int CurrentLength = 0;
        public float FullWidth = 0;

        public CurrentDialogueData(RuntimeTextData text)
        {
            Text = text;
            // The finished line is held for 0.25s per character, so a 40-character line stays for
            // 10s before fading.
            Duration = text.Length * 0.25f;
        }
    }

    private CurrentDialogueData _data;

    private readonly float _timePerLetter = 0.033f;
    private readonly float _fadeout = 0.2f;

    public void Update(Context context)
    {
        if (_data.Text is not RuntimeTextData data)
        {
            return;
        }

        // Uses unscaled time, so typing and fading continue while game time is paused.
        _data.TimeSinceLastLetterDisplayed += Game.UnscaledDeltaTime;

        if (_data.CurrentLength >= data.Length)
        {
            // One timer serves both purposes: after the last letter it measures the hold and the
            // fade.
            if (_data.TimeSinceLastLetterDisplayed > _data.Duration + _fadeout)
            {
                // Move to next line
                if (_lines.Count > 0)
                {
                    _data = new(_lines.Dequeue());
                }
                else
                {
                    // Resetting to default clears Text, which makes both Update and Draw idle
                    // until a new message arrives.
                    _data = default;
                }
            }
            return;
        }

        // At most one letter is revealed per update, so at low frame rates typing is slower than
        // one letter per 33ms.
        if (_data.TimeSinceLastLetterDisplayed < _timePerLetter)
        {
            return;
        }

        _data.TimeSinceLastLetterDisplayed = 0;
        _data.CurrentLength += 1;
    }

    public void Draw(RenderContext render, Context context)
    {
        if (_data.Text is not RuntimeTextData text)
        {
            return;
        }

        var cinematicBorder = context.World.TryGetUniqueCinematicBorder();
        if (cinematicBorder is not null)
        {
            return;
        }

        var alpha = 1f;
        // alpha falls from 1 to 0 over the 0.2s after the hold. Update swaps the line just as the
        // fade ends.
        if (_data.CurrentLength >= text.Length && _data.TimeSinceLastLetterDisplayed > _data.Duration)
        {
            alpha = 1 - Calculator.ClampTime(_data.TimeSinceLastLetterDisplayed - _data.Duration, _fadeout);
        }
       
        float delta = 0;

        var pauseMenuInfo = context.World.TryGetUniquePauseMenuInfo();
        if (pauseMenuInfo is PauseMenuInfoComponent info)
        {
            // delta eases toward 1 while the menu is open and back to 0 after it closes, over
            // 0.3s. The text shifts by up to 30 pixels in y.
            if (info.Current == PauseMenuInfoComponent.Style.Open)
            {
                // Raise
                delta = Ease.BackOut(Calculator.ClampTime(Game.NowUnscaled - info.Time, 0.3f));
            }
            else
            {
                // Fall
                delta = Ease.CubeInOut(1 - Calculator.ClampTime(Game.NowUnscaled - info.Time, 0.3f));
            }
        }

        Vector2 position = new Vector2(render.Camera.Width - 42, render.Camera.Height - 42 + 30f * delta);

        var screen = ((RoadRenderContext)render);
        var bounds = RoadRenderServices.DrawText(
            screen.UiBatch,
            screen.HdUiBatch,
            text,
            position,
            Calculator.RoundToInt(_data.CurrentLength),
            new DrawInfo(0.9f)
            {
                Color = Palette.Colors[4] * alpha,
                Outline = Palette.Colors[1] * alpha,
                Origin = new(1, 0)
            });

        // The full width is measured once per line with a transparent draw of the whole text
        // (length -1). Each new CurrentDialogueData starts at 0, so every line is measured again.
        if (_data.FullWidth == 0)
        {
            var invisibleBounds = RoadRenderServices.DrawText(screen.UiBatch, screen.HdUiBatch, text, position, -1, new DrawInfo(1)
            {
                Color = new Color(0, 0, 0, 0),
            });

            _data.FullWidth = invisibleBounds.X;
        }

        var skin = LibraryServices.GetUiSkin();
        // The balloon uses the full width, not the typed width, so it does not grow while letters
        // appear.
        RenderServices.Draw9Slice(
            render.UiBatch,
            skin.SwordBalloon,
            new(position - new Vector2(_data.FullWidth + 4, 5), new Vector2(_data.FullWidth + 8, bounds.Y + 11)),
            new(0.91f)
            {
                Color = Color.White * alpha
            });
    }

    public void OnMessage(World world, Entity entity, IMessage message)
    {
        // New reactions are dropped only when two or more lines are already queued. With zero or
        // one queued, more lines are accepted.
        if (_lines.Count > 1)
        {
            // Rendering lines already! Don't change it during the line flow
            return;
        }

        SwordReactionMessage m = (SwordReactionMessage)message;

        if (m.Lines is not null)
        {
            foreach (Line line in m.Lines)
            {
                string? text = LocalizationServices.TryGetLocalizedString(line.Text);
                if (text is not null)
                {
                    RuntimeTextData data = RoadRenderServices.GetTextData(text, 200, 11, 3);
                    // Lines identical to the line currently shown are skipped. Duplicates of lines
                    // already queued are not checked.
                    if (_data.Text is null)
                    {
                        _data = new(data);
                    }
                    else if (_data.Text?.Text != data.Text)
                    {
                        // Queued diff lines!
                        _lines.Enqueue(data);
                    }
                }
            }
        }
    }
}
