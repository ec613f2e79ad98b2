/*
 * Shows a sequence of scripted dialogue lines as small digital pop-up windows that appear in a
 * screen corner, type their text out and blink away. A coroutine (WaitToStart) walks the
 * configured situations line by line, setting the shared text, timestamps and flags that the
 * custom Draw callback reads every frame. Nothing is drawn until a StartMessage arrives, and a
 * reset message returns the machine to that waiting state. Corner choice is coordinated across all
 * instances through a static last position, so consecutive windows avoid landing on the same spot.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Numerics;
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Components;
using Murder.Core.Graphics;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Murder.Attributes;
using Murder.Core.Dialogs;
using Murder.Core.Geometry;
using Road.Core;
using Road.Messages;
using Murder.Messages;
using Road.Services;
using ResetMessage = Road.Messages.ResetMessage;

namespace Road.StateMachines;

public class DigitalWindowsStateMachine : StateMachine
{
    [Serialize]
    private readonly bool _lightMode = false;

    [Serialize]
    private readonly float? _disappearAfter = null;

    [Serialize]
    protected readonly ImmutableArray<SituationComponent> _dialogues = ImmutableArray<SituationComponent>.Empty;

    public readonly DigitalWindowsProperties Flags;
    private DigitalWindowsProperties _currentFlags;

    private float _addedAt = 0f;
    private float _removedAt = 0f;

    /// <summary>
    /// Picked once per instance from 0.3 to 0.5 seconds, so separate windows type and slide at
    /// slightly different speeds.
    /// </summary>
    private readonly float _fadeDuration;
    /// <summary>
    /// Static, so it is shared by every instance; it records the corner most recently chosen by any
    /// window.
    /// </summary>
    private static Point? _lastSharedPosition;

    private Vector2 _lerpLastPosition = Vector2.Zero;
    /// <summary>
    /// Null means a corner must be chosen on the next Draw; it is cleared after each line so every
    /// line can move.
    /// </summary>
    private Point? _origin;

    /// <summary>
    /// Null hides the window; Draw returns immediately while it is null.
    /// </summary>
    private string? _currentText;
    public DigitalWindowsStateMachine()
    {
        _fadeDuration = Game.Random.NextFloat(0.3f, 0.5f);

        State(WaitToStart);
    }

    public IEnumerator<Wait> WaitToStart()
    {
        yield return Wait.ForMessage<StartMessage>();

        Entity.SetDoNotPause();
        Entity.SetCustomDraw(Draw);

        var sound = LibraryServices.GetSoundDatabase();
        while (true)
        {
            foreach (var dial in _dialogues)
            {
                var character = DialogueServices.CreateCharacterFrom(dial.Character, dial.Situation);
                if (character == null)
                {
                    continue;
                }

                // Flags added by ChangeWindowMessage last only for the current situation, because
                // each situation starts again from Flags.
                _currentFlags = Flags;

                while (true)
                {
                    var next = character.NextLine(World, Entity);
                    // Stops this situation at the first line that is not text or cannot be
                    // localized.
                    if (next is not { Line: { IsText: true, Text: var localized } } 
                        || LocalizationServices.TryGetLocalizedString(localized) is not { } localString)
                    {
                        break;
                    }

                    this._currentText = localString;
                    this._addedAt = Game.NowUnscaled;
                    SoundServices.Play(sound.Digital.TextboxAppear);

                    // Check if we are not waiting for the button to progress
                    if (Entity.HasAutomaticNextDialogue())
                    {
                        // The line UI entity may not exist yet, so this polls once per frame until
                        // it does, then waits for that entity's advance message.
                        var uiEntity = World.TryGetUniqueEntityLine();
                        while (uiEntity == null)
                        {
                            uiEntity = World.TryGetUniqueEntityLine();
                            yield return Wait.NextFrame;
                        }

                        yield return Wait.ForMessage<NextDialogMessage>(uiEntity);
                        yield return Wait.NextFrame;
                    }
                    else if (_disappearAfter.HasValue)
                    {
                        yield return Wait.ForSeconds(_disappearAfter.Value);
                    }
                    else
                    {
                        yield return Wait.ForMessage<NextDialogMessage>();
                    }

                    SoundServices.Play(sound.Digital.TextboxDisappear);
                    this._removedAt = Game.NowUnscaled;
                    // Leaves half a second for the closing blink before the next line replaces the
                    // text.
                    yield return Wait.ForSeconds(0.5f);
                    _origin = null;
                }

                _currentText = null;
                _origin = null;
                // Without Loop, each further situation waits for a fresh StartMessage.
                if (!this.Flags.HasFlag(DigitalWindowsProperties.Loop))
                {
                    yield return Wait.ForMessage<StartMessage>();
                }

                this._removedAt = Game.NowUnscaled;
                yield return Wait.ForSeconds(0.5f);
                this._currentText = null;
            }

            _currentText = null;

            // Without RestartAfterEnd the draw callback is removed and the coroutine ends;
            // otherwise the whole list plays again from the start.
            if (!this.Flags.HasFlag(DigitalWindowsProperties.RestartAfterEnd))
            {
                Entity.RemoveCustomDraw();
                yield break;
            }

            yield return Wait.NextFrame;
        }
    }


    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);

        switch (message)
        {
            case ResetMessage:
                _currentText = null;
                _origin = null;
                Entity.RemoveCustomDraw();
                // Restarting at WaitToStart means the window stays hidden until another
                // StartMessage.
                SwitchState(WaitToStart);
                break;
            case ChangeWindowMessage msg:
                _currentFlags |= msg.Flags;
                break;
        }
    }
    public void Draw(RenderContext render)
    {
        if (_currentText == null)
        {
            return;
        }

        // The result scales the number of characters typed so far, so a zero value means there is
        // nothing yet to show.
        var movement = Calculator.ClampTime(Game.NowUnscaled - _addedAt, _fadeDuration);
        // Eased over twice the fade duration, this drives the 16 pixel slide up into place.
        var easeWindow = Ease.BackOut(Calculator.ClampTime(Game.NowUnscaled - _addedAt, _fadeDuration * 2));
	
        int width = 180;

        if (_origin == null)
        {
            // Flip so that it uses the next corner (or diagonal)
            _origin = new Point(
                       Game.Random.FlipACoin() ? 50 : render.Camera.Width - width - 20,
                        Game.Random.FlipACoin() ? 50 : render.Camera.Height - 120);
            
            // We need to be sure that the next texts are not on the same location
            if (_origin == _lastSharedPosition)
            {
                // A repeat of the shared corner is swapped on both axes to the opposite corner;
                // with a 640x360 camera, (50,50) becomes (440,240).
                _origin = new Point(_origin.Value.X != 50 ? 50 : render.Camera.Width - width - 20, _origin.Value.Y != 50 ? 50 : render.Camera.Height - 120);
            }

            _lastSharedPosition = _origin.Value;
            // Seeding the smoothing start at the origin keeps the first frame from sliding in from
            // the screen's top-left.
            _lerpLastPosition = _origin.Value;
        }
        

        Vector2 position = _origin.Value + new Point(0f, 16f - 16f * easeWindow);

        var digitalWindows = LibraryServices.GetUiSkin();

        if (movement == 0f)
        {
            return;
        }

        if (World.TryGetUniqueEntityLine() != null)
        {
            // Windows in a lower corner are raised 74 pixels while the dialogue line UI exists, so
            // the two do not overlap.
            if (position.Y > 50)
            {
                position.Y = position.Y - 74;
            }
        }

        // Smoothing toward the target turns that 74 pixel jump and the slide into gradual
        // movement.
        position = Calculator.LerpSmooth(_lerpLastPosition, position, Game.UnscaledDeltaTime, 0.1f);
        _lerpLastPosition = position;

        float alpha = 1f;

        // The window blinks while it is closing (removed after added) and while it is still easing
        // in.
        if (_removedAt > _addedAt || easeWindow< 0.9f)
        {
            if (Calculator.Blink(30))
            {
                alpha = 0.75f;
            }
        }

        DrawInfo drawInfo;
        if (!_lightMode)
        {
            drawInfo = new DrawInfo(0.001f)
            {
                Color = Palette.Colors[4] * alpha,
                Shadow = Palette.Colors[1] * alpha
            };
        }
        else
        {
            drawInfo = new DrawInfo(0.001f)
            {
                Color = Palette.Colors[7] * alpha,
            };
        }

        // Fonts taller than 8 pixels move the text up by one pixel.
        var fontHeightOffset = RoadFontServices.GetFontHeight(RoadFonts.PixelFont) - 8;

        var textSize = RenderServices.DrawText(render.UiBatch, 11, _currentText,
            position + new Point(8, 13 + (fontHeightOffset > 0 ? -1 : 0)), width, (int)(movement * _currentText.Length), drawInfo);

        // The box pads the measured text by 14 and 17 pixels around the text drawn at offset
        // (8,13).
        var area = new IntRectangle(
                position.X,
                position.Y,
                textSize.X + 14,
                textSize.Y + 17);

        if (_currentFlags.HasFlag(DigitalWindowsProperties.Error))
        {
            // Error windows get a new random brightness between 90 and 100 percent every frame,
            // which makes them flicker.
            RenderServices.Draw9Slice(render.UiBatch, digitalWindows.Box.DigitalError, area, new(0.001f)
            {
                Color = Color.White * alpha * (0.9f + 0.1f * Game.Random.NextFloat())
            });
        }
        else
        {
            RenderServices.Draw9Slice(render.UiBatch, digitalWindows.Box.Digital, area, new(0.001f)
            {
                Color = Color.White * alpha
            });
        }
    }
}
