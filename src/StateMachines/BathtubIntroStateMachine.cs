/*
 * Runs a one-time bath introduction in which the player names the village. OnStart either ends at
 * once when the save says the intro was played, or marks it played, sets the time and adds a buff.
 * StartChoice then runs GetVillageName, a frame loop that takes characters from a
 * ListenKeyboardHelper, moves a cursor over an on-screen keyboard, and handles confirm, erase and
 * layout switching. A custom draw callback reads the same fields each frame (_input, the cursor,
 * the typing start and stop times, the last key) to draw the sliding panel and keyboard. After the
 * name is saved, WaitUntilEnd waits for the door and OnEnd removes the entity.
 */
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Services;
using Road.Assets;
using Road.Components;
using Road.Core;
using Murder.Core.Sounds;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Numerics;
using System.Text.Json.Serialization;
using Murder.Assets;
using Murder.Assets.Localization;
using Murder.Components;
using Murder.Core;
using Murder.Core.Graphics;
using Murder.Utilities;
using Murder.Attributes;
using Murder.Core.Geometry;
using Road.Messages;
using Murder.Messages;
using Road.Services;
using Murder.Core.Input;
using Microsoft.Xna.Framework.Input;

namespace Road.StateMachines;

public class BathtubIntroStateMachine : CutsceneStateMachine
{
    public readonly SoundEventId KnockSound;
    
    public readonly SoundEventId KitchenAmbience;

    [Tooltip("On sideview")]
    public readonly SoundEventId BathroomAmbience;
    
    [Tooltip("On topview")]
    public readonly SoundEventId BathtubAmbience;
    
    [GameAssetId<BuffAsset>]
    public readonly Guid StartWithBuff = Guid.Empty;

    /// <summary>
    /// Id of a knock effect entity; WaitUntilEnd only waits on the door when this holds a value
    /// that still resolves to an entity.
    /// </summary>
    [JsonIgnore]
    private int? _knockEffectEntityId;

    

    private float _minimumInputSound = 0f;

    private string _previousInput = "";
    private string _input = "";
    private string _chooseText = "";
    
    /// <summary>
    /// Column and row of the on-screen keyboard cursor, passed to UiServices.DrawKeyboard as a
    /// point (column, row).
    /// </summary>
    private int _cursorIndex = 0;
    private int _cursorRow = 0;

    private readonly bool _usingTouch;
    /// <summary>
    /// Start and stop times of the typing panel; DrawPlayerInput compares them to pick its slide-in
    /// or slide-out animation.
    /// </summary>
    private float _startTypingTime; 
    private float _stopTypingTime;

    /// <summary>
    /// Last key typed and when, passed to DrawKeyboard so that key can be highlighted.
    /// </summary>
    private char _lastKeyChar;
    private float _lastKeyPress;

    /// <summary>
    /// Set by AppendInput on the first letter typed into an empty input; until then
    /// IsUserInputValid is false and the default village name is shown.
    /// </summary>
    private bool _typedAnyInput = false;
    
    public BathtubIntroStateMachine()
    {
        State(StartChoice);
    }
    
    protected override void OnStart()
    {
        var save = SaveServices.GetOrCreateSave();
        
        // If we have played before, skip and destroy the entity. 
        if (save.GameplayBlackboard.PlayedBathIntroduction)
        {
            OnEnd();
            return;
        }
        
        // Now that we are executing the full cutscene, we need to make it so it never repeats again.
        SaveServices.SetGameplayValue("PlayedBathIntroduction", true);
        
        // Sets the tutorial sound value only when the full cutscene runs, not when it is skipped.
        SaveServices.SetSoundValue("IsTutorial", true);

        // Set some base events for the time.
        save.AdvanceTimeTo(World, 43, 0.34f);
        
        RoadLibraryAsset library = LibraryServices.GetRoadLibrary();
        // The GlowingEyes buff from the road library is added to the save with a null entity and
        // false as the last argument.
        save.AddBuff(World, null, library.Buffs.GlowingEyes, false);
    }

    public IEnumerator<Wait> StartChoice()
    {
        // Waits one frame before drawing or reading input.
        yield return Wait.NextFrame;

        yield return Wait.ForRoutine(GetVillageName());
        // Stores the chosen name, which is the default village name if the player never produced
        // valid input.
        SaveServices.SetGameplayValue("VillageName", GetChosenVillageName());

        yield return GoTo(WaitUntilEnd);
    }

    /// <summary>
    /// True when the displayed name is not blank; GetChosenVillageName falls back to the default
    /// name while the typed input is invalid.
    /// </summary>
    private bool ValidInput => !string.IsNullOrWhiteSpace(GetChosenVillageName());

    private IEnumerator<Wait> GetVillageName()
    {
        // Read once; while touch was the last input mode, arrow and D-pad navigation of the
        // keyboard is skipped for the whole routine.
        bool usingTouch = Game.Input.GetLastUsedInput() == InputMode.Touch;
        
        _chooseText = RoadGame.Resources.WriteTheNameOfVillage;
        _input = "";
        // Disposed when the routine finishes, whether by confirming or by the state machine
        // stopping it.
        using var numpad = new ListenKeyboardHelper();

        _startTypingTime = Game.NowUnscaled;
        // The draw callback stays on the entity; OnEnd destroys the entity.
        Entity.SetCustomDraw(render => { Draw(render); DrawPlayerInput(render); });
        
        while (true)
        {
            // Appending the name
            while (numpad.TryGetNextChar(out var next))
            {
                if (!ValidInput)
                {
                    // Picking a default name
                    next = Calculator.RandomChoice(((string)RoadGame.Resources.DefaultVillageName).ToCharArray());
                }
                else if (!_typedAnyInput)
                {
                    // Toggle keyboard
                    Game.Input.LastKeyboardUsed = Game.Input.NextKeyboard();
                }
                
                // AppendInput sees the input as it was before this character, then it is appended.
                AppendInput(next);
                _input += next;
            }
            
            // Don't listen for keyboard if we are releasing
            var releaseGamepadInput = Game.Input.ReleasedButton(Gamepad.Button.DPadLeft)
                || Game.Input.ReleasedButton(Gamepad.Button.DPadRight)
                || Game.Input.ReleasedButton(Gamepad.Button.DPadUp)
                || Game.Input.ReleasedButton(Gamepad.Button.DPadDown);

            // Keyboard navigation runs only when not on touch, the helper is not listening for
            // typed text, no D-pad button was released this frame and A is not being pressed.
            if (!usingTouch && !numpad.ListeningKeyboard && !releaseGamepadInput && !Game.Input.PressedButton(Gamepad.Button.A))
            {
                // Try to see if we can use the arrows to move
                var moveSelect = new Point(0, 0);
    
                // Checks run left, right, up, down, and each overwrites moveSelect, so the last
                // match wins: holding Right and Down gives (0, 1).
                if (Game.Input.PressedRepeat(Keys.A) || Game.Input.PressedRepeat(Keys.Left) || Game.Input.PressedLayered(Gamepad.Button.DPadLeft))
                {
                    // Move to the left
                    moveSelect = new Point(-1, 0);
                }
                
                if (Game.Input.PressedRepeat(Keys.D) || Game.Input.PressedRepeat(Keys.Right) || Game.Input.PressedLayered(Gamepad.Button.DPadRight))
                {
                    // Move to the right
                    moveSelect = new Point(1, 0);
                }
                
                if (Game.Input.PressedRepeat(Keys.W) || Game.Input.PressedRepeat(Keys.Up) || Game.Input.PressedLayered(Gamepad.Button.DPadUp))
                {
                    // Move up
                    moveSelect = new Point(0, -1);
                }
                
                if (Game.Input.PressedRepeat(Keys.S) || Game.Input.PressedRepeat(Keys.Down) || Game.Input.PressedLayered(Gamepad.Button.DPadDown))
                {
                    // Move down
                    moveSelect = new Point(0, 1);
                }

                if (moveSelect != Point.Zero)
                {
                    // Calculator.Move gives the new row and column from the step; the loop below
                    // then adjusts the column to a real key.
                    _cursorRow = Calculator.Move(_cursorRow, moveSelect.Y, RoadGame.Resources.KeyboardReferenceSize.X - 1);
                    var cursorColumn = Calculator.Move(_cursorIndex, moveSelect.X, RoadGame.Resources.KeyboardReferenceSize.Y);
                    
                    // Space characters mark empty slots in the keyboard grid: the cursor steps over them, and a
                    // column past the end of its row goes back to the row's first key.
                    bool applyCursur = true;
                    // Example: in a row "AB CD", moving to column 2 hits a space and steps to 3; a
                    // column equal to the row length restarts at 0.
                    while (applyCursur)
                    {
                        if (cursorColumn >= RoadGame.Resources.KeyboardReference[_cursorRow].Length)
                        {
                            cursorColumn = 0;
                        }
                        applyCursur =  RoadGame.Resources.KeyboardReference[_cursorRow][cursorColumn] == ' ';
                        if (applyCursur)
                        {
                            cursorColumn++;
                        }
                    }
                    
                    _cursorIndex = cursorColumn;
                }
                else
                {
                    // With no move, a plain keyboard key only plays the typing sound and records
                    // the key for the on-screen highlight.
                    var any = Game.Input.AnyKeyboardKey(out char read);
                    if (any)
                    {
                        AppendInput(read);
                    }
                }
            }
            
            // Confirm
            if (Game.Input.PressedButton(Gamepad.Button.A) 
                || Game.Input.PressedButton(Keys.Enter) 
                || (Game.Input.Touch(out var pos) && Game.Input.PressedUi(UINinePatchOrigin.BottomCenter, pos)))
            {
                // Confirm is refused while the displayed name is blank.
                if (!ValidInput)
                {
                    continue;    
                }

                // Making the stop time later than the start time switches DrawPlayerInput to its
                // slide-out animation.
                _stopTypingTime = Game.NowUnscaled;
                var afterTutorialOpenSpeed = 0.7f;
                
                // Await until the user releases the key before gaining control
                while (Game.Input.AnyInputPressed())
                {
                    yield return Wait.NextFrame;
                    yield return Wait.ForEndOfFrame;
                    
                    var elapsed = Game.NowUnscaled - _stopTypingTime;
                    // This is so we can act like we have moved to another page, meaning the second tutorial page is waiting
                    _startTypingTime = Game.NowUnscaled + (1f - Ease.BackInOut(Calculator.ClampTime(elapsed, afterTutorialOpenSpeed)));
                }

                yield break;
            }

            if (Game.Input.PressedButton(Gamepad.Button.B)
                || Game.Input.AnyKeyboardKey(out _, Keys.Back)
                || (Game.Input.Touch(out pos) && Game.Input.PressedUi(UINinePatchOrigin.BottomLeft, pos)))
            {
                // Erase drops the last character, e.g. "Oak" becomes "Oa"; on an empty input it
                // does nothing.
                if (_input.Length > 0)
                {
                    _input = _input[..^1];
                }
            }
                
            // Tab cycles to the next keyboard layout.
            if (Game.Input.AnyKeyboardKey(out _, Keys.Tab))
            {
                Game.Input.LastKeyboardUsed = Game.Input.NextKeyboard();
            }

            // Each loop pass waits one frame and its end, so input is read once per frame.
            yield return Wait.NextFrame;
            yield return Wait.ForEndOfFrame;
        }

        void AppendInput(char read)
        {
            // The input-parameter sound, and setting _typedAnyInput, only happen when the input
            // matches _previousInput, which stays empty: on the first letter of an empty input.
            if (_previousInput == _input)
            {
                // Play a sound event
                _typedAnyInput = true;
                Game.Sound.PlayInstanceUi(
                    RoadGame.Sounds.MenuTyping, 
                    parameters: new SoundParameter(RoadGame.Sounds.MenuTypingParamInput, 0));
            }

            // The position parameter scales the helper's X location by 11, e.g. X = 5 gives about
            // 0.45.
            Game.Sound.PlayInstanceUi(
                RoadGame.Sounds.MenuTyping,
                parameters: new SoundParameter(RoadGame.Sounds.MenuTypingParamPosition, numpad.Location.X / 11f));
            
            // Record which character we typed
            _lastKeyPress = Game.NowUnscaled;
            _lastKeyChar = read;
        }
    }

    public IEnumerator<Wait> WaitUntilEnd()
    {
        using (new StopTimeForCutscene(World))
        {
            // Wait for the player to answer the door before removing the knocking
            Entity? doorArea = EntityServices.FetchTarget(Entity, World, "door-area");
            // If the door-area target or the knock effect id is missing, or the effect no longer
            // exists, the cutscene ends without waiting.
            if (doorArea is not null && _knockEffectEntityId is not null)
            {
                Entity? knockEffect = World.TryGetEntity(_knockEffectEntityId.Value);
                if (knockEffect is not null)
                {
                    yield return Wait.ForMessage<InteractMessage>(doorArea);
                    knockEffect.Destroy();
                }
            }

            OnEnd();
        }
    }
    
    public void Draw(RenderContext render)
    {
        // Dims the whole safe area of the camera behind the naming UI.
        RenderServices.DrawRectangle(render.GameUiBatch, render.Camera.SafeBounds, Palette.Colors[1], 0.9f);
    }
    
    public void DrawPlayerInput(RenderContext render)
    {
        var library = LibraryServices.GetUiSkin();
        
        // Openness 1 pushes the panel down by half the camera height plus 100 pixels, 0 leaves it
        // at its place; slide-in eases from 1 to 0 over 0.7 s after the start time, slide-out from
        // 0 to 1 over 1.2 s after the stop time.
        var openness = _stopTypingTime > _startTypingTime ? 
            1f - Ease.BackInOut(1f - Calculator.ClampTime(Game.NowUnscaled - _stopTypingTime, 1.2f))
            : 1f - Ease.BackOut(Calculator.ClampTime(Game.NowUnscaled - _startTypingTime, 0.7f));
            
        var targetUiPosition = (Vector2)(render.Camera.Size / 2f)
            + openness * new Vector2(0f, render.Camera.Height / 2f + 100f) 
            + new Vector2(0, -20);

        // The header text sits 28 pixels above the panel anchor, which itself sits 20 pixels above
        // screen center.
        var headerPosition = targetUiPosition + new Vector2(0, -28);
        var headerBoundaries = RenderServices.DrawText(
            render.UiBatch,
            12,
            _chooseText,
            headerPosition,
            new DrawInfo(0.1f)
            {
                Color = Palette.Colors[4],
                Outline = Palette.Colors[1],
                Origin = new Vector2(0.5f, 0)
            });

        // The question box is sized from the drawn header: 30 pixels wider than the header text,
        // 48 tall, starting 10 above it.
        RenderServices.Draw9Slice(render.UiBatch, library.MessageBoxes.ChoicesQuestion,
            new Rectangle(
                targetUiPosition.X + 2, headerPosition.Y - 10,
                headerBoundaries.X + 30, 48),
            new DrawInfo(0.4f)
            {
                Origin = new Vector2(0.5f, 0)
            });

        const float textGap = 2f;

        var nameOfVillage = GetChosenVillageName();

        // Draw the name
        int offsetForJapanese = Game.Data.CurrentLocalization.Id == LanguageId.Japanese ? 1 : 0;
        var textPosition = targetUiPosition + new Vector2(0, textGap);

        // The default name, shown before any valid input, uses palette colors 2 and 3 instead of
        // the normal 4 and 1.
        var boundaries = (Vector2)RenderServices.DrawText(render.UiBatch, 12, nameOfVillage, textPosition + new Vector2(0, offsetForJapanese),
            new DrawInfo(0.1f)
            {
                Color = IsUserInputValid() ? Palette.Colors[4] : Palette.Colors[2],
                Outline = IsUserInputValid() ? Palette.Colors[1] : Palette.Colors[3],
                Origin = new Vector2(0.5f, 0)
            });

        // Only the measured width is kept; the height is fixed at 12 so the field box does not
        // change with the text.
        boundaries = new Vector2(boundaries.X, 12f);

        // The input field is a 112-pixel-wide box centered on the text position, 15 pixels tall.
        RenderServices.DrawRectangle(render.UiBatch, new Rectangle(textPosition.X - 56, textPosition.Y,
                112, boundaries.Y + 3f),
            Palette.Colors[2], 0.12f);

        // Draw edit
        int offset = 1;
        // The caret sits one pixel past the right edge of the centered name, at half its width
        // from the center.
        float x = textPosition.X + boundaries.X / 2 + offset;
        if (Calculator.Blink(10))
        {
            RenderServices.DrawRectangle(render.UiBatch, new Rectangle(
                    x, textPosition.Y + 2,
                    4f, 10),
                Palette.Colors[4], 0.1f);
        }

        var keyboardPosition = targetUiPosition + new Vector2(-113, 41);

        // The button hints ease open over 0.8 s after the last control change; with a keyboard
        // they are fully open with a delay of 1 instead.
        var openessButtons = Ease.BackOut(Calculator.ClampTime(Game.NowUnscaled - Game.Input.ControlChange, 0.8f));
        var delayButtons = 0f;
        if (Game.Input.UsingKeyboard)
        {
            openessButtons = 1f;
            delayButtons = 1f;
        }
        
        // Controllers and keyboard
        UiServices.DrawButtonsTutorial(render,
            new ButtonTutorialInfo[]
            {
                new(12, (string)RoadGame.Resources.Tutorial.Submit, InputType.Button),
                new(106, (string)RoadGame.Resources.Tutorial.Erase, InputType.Button),
                new(105, (string)RoadGame.Resources.Tutorial.Write, InputType.Button),
            }.ToImmutableArray(),
            openessButtons,
            delayButtons);

            // Draw the keyboard background
            RenderServices.DrawSprite(render.UiBatch, library.VirtualKeyboard.Base, targetUiPosition + new Vector2(0f, 20f), new DrawInfo(0.13f));

            // Draw the touch buttons
            UiServices.DrawKeyboard(render.UiBatch, library, _lastKeyChar, _lastKeyPress, new Point(_cursorIndex, _cursorRow),
                keyboardPosition,
                new DrawInfo(0.125f)
                {
                    Color = Palette.Colors[1],
                    Shadow = Palette.Colors[5],
                });
    }

    /// <summary>
    /// Returns the default village name until the input is valid, otherwise the typed text with its
    /// first letters capitalized.
    /// </summary>
    private string GetChosenVillageName()
    {
        if (!IsUserInputValid())
        {
            return (string)RoadGame.Resources.DefaultVillageName;
        }

        return StringHelper.CapitalizeFirstLetter(_input, StringHelper.StringHelperCapitalizeFlags.AllSentences |
                                                          StringHelper.StringHelperCapitalizeFlags.FirstWord);
    }

    private bool IsUserInputValid()
    {
        // Valid only when a first letter was registered by AppendInput and the input is still not
        // empty; erasing to empty makes it invalid again.
        return _typedAnyInput && !string.IsNullOrEmpty(_input);
    }
    
    /// <summary>
    /// End the cutscene.
    /// </summary>
    public Wait OnEnd()
    {
        // Plays the bath's "empty" animation when a "bath" target exists, then restores the
        // player's alpha and destroys this entity, ending the machine.
        var destroyBath = EntityServices.FetchTarget(Entity, World, "bath");
        destroyBath?.PlaySpriteAnimationOnce("empty");

        // Put back the player alpha
        World.TryGetUniqueEntityPlayer()?.RemoveAlpha();
        
        Entity.Destroy();
        return Wait.Stop;
    }
}
