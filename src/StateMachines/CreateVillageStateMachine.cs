/*
 * Runs the village-creation dialogue screen. Main reads the entity's situation, builds a dialogue
 * character from it and hands control to NextLine. NextLine gathers up to two text lines, or a
 * choice title with its options, into a small buffer. It then moves to a text-entry loop or a
 * button loop, and each loop returns to NextLine when Game.Input.HorizontalMenu returns true. A
 * custom draw callback renders the buffer every frame, using _finished and _choices to pick a
 * layout. Once the gameplay save reports the name as finished, the machine fades out, renames the
 * save after the village and switches to _nextWorld.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Assets.Sounds;
using Murder.Attributes;
using Murder.Components;
using Murder.Core;
using Murder.Core.Dialogs;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Services;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using System.Text;

namespace Road.StateMachines;

[Requires(typeof(SituationComponent))]
public class CreateVillageStateMachine : StateMachine
{
    /// <summary>
    /// Joined text of the first _length entries of _messages. NextLine sets it to null so that the
    /// next draw rebuilds it through InitializeCacheMessage.
    /// </summary>
    private string? _cacheMessage;
    private int _length;
    /// <summary>
    /// Options of the current choice line, or null when the screen expects typed text. A non-null
    /// value also tells NextLine that the previous screen was a choice that must be applied before
    /// reading on.
    /// </summary>
    private ImmutableArray<string>? _choices;
    /// <summary>
    /// Situation to restart from when the dialogue runs out, so the lines repeat instead of ending.
    /// </summary>
    private string _startSituation = string.Empty;

    private CharacterRuntime? _character;
    /// <summary>
    /// Fixed at two slots, so the max of 2 in NextLine must not grow past this size.
    /// </summary>
    private readonly string[] _messages = new string[2];

    [Serialize, ShowInEditor, GameAssetId(typeof(WorldAsset))]
    private readonly Guid _nextWorld = Guid.Empty;

    /// <summary>
    /// Each capture loop replaces it, and its Selection is the option passed to DoChoice.
    /// </summary>
    private MenuInfo _menu = new(); // rebuild at will
    private string _input = string.Empty;
    private string _previousInput = string.Empty;
    private bool _exit = false;
    private bool _next = false;

    /// <summary>
    /// True only when the typed text has a non-whitespace character, so "  " does not enable or
    /// highlight the Done button.
    /// </summary>
    private bool ValidInput => !string.IsNullOrWhiteSpace(_input);

    /// <summary>
    /// Reference time for the whole box fade; reset when _exit is set so the same 0.3 s curve runs
    /// in reverse.
    /// </summary>
    private float _startTime = 0f;
    /// <summary>
    /// Reset on every confirmation, so the text and border fade in again for the next batch of
    /// lines.
    /// </summary>
    private float _nextTime = 0f;

    /// <summary>
    /// Switches drawing to the plain box with no buttons or input field.
    /// </summary>
    private bool _finished = false;

    /// <summary>
    /// Earliest unscaled time the typing sound may play again.
    /// </summary>
    private float _minimumInputSound = 0f;

    public CreateVillageStateMachine()
    {
        // Registers Main as the first state to run.
        State(Main);
    }

    protected override void OnStart()
    {
    }

    private IEnumerator<Wait> Main()
    {
        // Intro!
        _startTime = Game.NowUnscaled;
        Entity.SetCustomDraw(DrawMessage);

        SituationComponent situation = Entity.GetSituation();
        // Without a situation name no character can be built, so the error is logged and the state
        // ends.
        if (situation.Situation is null)
        {
            GameLogger.Error("Unable to find dialogue for creating village.");
            yield break;
        }

        _startSituation = situation.Situation;
        _character = DialogueServices.CreateCharacterFrom(situation.Character, situation.Situation);
        if (_character is null)
        {
            GameLogger.Error("Unable to find dialogue for creating village.");
            yield break;
        }

        yield return GoTo(NextLine);
    }

    private IEnumerator<Wait> NextLine()
    {
        if (_character is null)
        {
            yield break;
        }

        // When the previous screen was a choice, this read is replaced by the one taken after
        // DoChoice.
        DialogLine? nextLine = _character.NextLine(World, null);

        if (_choices is not null)
        {
            // This was an input needed! We finished, execute it.
            _character.DoChoice(_menu.Selection, World, null);
            // Puts the selection back on the first option for the next menu.
            _menu.Select(0);
            nextLine = _character.NextLine(World, null);
        }

        if (nextLine is null)
        {
            _character.StartAtSituation(_startSituation!); // Repeat yourself, that was the last line
            nextLine = _character.NextLine(World, null);
        }

        _choices = null;
        int max = 2;
        int length = 0;
        // A choice line ends the batch at once so its options stay with its title. Lines with
        // neither localized text nor a choice are passed over without using a slot.
        while (nextLine is not null && length < max)
        {
            if (nextLine.Value.Line is Line { Text: var text } && text.TryGetLocalizedString() is string line)
            {
                _messages[length++] = line;
            }
            else if (nextLine.Value.Choice is ChoiceLine actualChoice)
            {
                _messages[length++] = actualChoice.Title; // Set the title to the message
                _choices = actualChoice.Choices; // Set the options
                break;
            }

            nextLine = _character.NextLine(World, null);
        }

        // Clearing the cache forces the draw callback to rebuild the text from the new batch.
        _cacheMessage = null;
        _length = length;

        // Shows the final batch for 3 s, then sets _exit and resets _startTime so the box fades
        // out. After 0.5 s it renames the save, saves while tracking the next world and switches
        // scene.
        if (SaveServices.GetGameplay().FinishedName)
        {
            _finished = true;
            yield return Wait.ForSeconds(3);

            _exit = true;
            _startTime = Game.NowUnscaled;
            yield return Wait.ForSeconds(0.5f);

            RoadSaveData save = SaveServices.GetOrCreateSave();
            save.ChangeSaveName(save.GameplayBlackboard.VillageName);
            SaveServices.TrackNextWorldAndSave(_nextWorld, true);
            LevelServices.SwitchScene(_nextWorld);
            yield break;
        }

        // With no options the player types a name; otherwise they pick among buttons.
        yield return _choices is null ? GoTo(CaptureInputWithInput) : GoTo(CaptureInputWithButtons);
    }

    private IEnumerator<Wait> CaptureInputWithInput()
    {
        // Wait one frame, because otherwise this might get skipped from last click
        yield return Wait.NextFrame;

        UiSoundDatabaseAsset uiSoundDatabaseAsset = LibraryServices.GetUiSoundDatabase();

        _next = false;
        _menu = new MenuInfo(ImmutableArray.Create("Done")) { Sounds = uiSoundDatabaseAsset.BaseMenu };
        using var _ = new ListenKeyboardHelper(); // A bit of a hack but we need our ListenKeyboardHelper set up for the writable string to work.
        while (!_exit)
        {
            // Reads the typed text each frame and capitalizes its first letter.
            _input = Game.Input.GetKeyboardInput();
            _input = _input.CapitalizeFirstLetter(StringHelper.StringHelperCapitalizeFlags.FirstLetter);
            // The menu holds the single "Done" entry. Confirming stamps _nextTime, which restarts
            // the text fade-in.
            if (Game.Input.HorizontalMenu(ref _menu))
            {
                _next = true;
                _nextTime = Game.NowUnscaled;
                yield return GoTo(NextLine);
                break;
            }

            yield return Wait.NextFrame;
        }
    }

    private IEnumerator<Wait> CaptureInputWithButtons()
    {
        var uiSoundDatabaseAsset = LibraryServices.GetUiSoundDatabase();

        // Short pause before the buttons accept input.
        yield return Wait.ForSeconds(0.2f);

        _next = false;
        _menu = new MenuInfo(_choices!.Value) { Sounds = uiSoundDatabaseAsset.BaseMenu };
        while (!_exit)
        {
            if (Game.Input.HorizontalMenu(ref _menu, default))
            {
                _next = true;
                _nextTime = Game.NowUnscaled;
                yield return GoTo(NextLine);
            }

            _input = Game.Input.GetKeyboardInput();
            _input = _input.CapitalizeFirstLetter(StringHelper.StringHelperCapitalizeFlags.FirstLetter);
            // Plays the sound at most once per 0.1 s. For example, keys at 1.00 and 1.05 give one
            // sound, because 1.05 is not past the limit of 1.10.
            if (_input.Length != _previousInput.Length && Game.NowUnscaled > _minimumInputSound)
            {
                SoundServices.Play(uiSoundDatabaseAsset.TypingText); // Play sound when the input length changes
                _minimumInputSound = Game.NowUnscaled + 0.1f;
            }
            // Stored every frame so the sound only fires when the length actually changes.
            _previousInput = _input;
            yield return Wait.NextFrame;
        }
    }

    private void DrawMessage(RenderContext render)
    {
        // Both fades come from ClampTime of the time elapsed over 0.3 s and are inverted with 1 -
        // value once _exit is set. The box follows _startTime, while the text and border follow
        // _nextTime.
        float fade = _exit ? 1 - Calculator.ClampTime(Game.NowUnscaled - _startTime, 0.3f) : Calculator.ClampTime(Game.NowUnscaled - _startTime, 0.3f);
        float nextFade = _exit ? 1 - Calculator.ClampTime(Game.NowUnscaled - _nextTime, 0.3f) : Calculator.ClampTime(Game.NowUnscaled - _nextTime, 0.3f);

        // The finished screen only shows the last lines, with no buttons.
        if (_finished)
        {
            DrawMessage(render, fade, nextFade);
            return;
        }

        if (_choices is not null)
        {
            DrawMessageWithChoices(render, fade, nextFade);
        }
        else
        {
            DrawMessageWithInput(render, fade, nextFade);
        }
    }

    private void DrawMessage(RenderContext render, float fade, float nextFade)
    {
        if (_cacheMessage is null)
        {
            InitializeCacheMessage();
        }

        // Draw our box!
        UiSkinAsset uiSkin = LibraryServices.GetUiSkin();

        // The background uses half the fade, so even fully faded in it stays half transparent.
        UiServices.DrawBoxInCenter(render, _cacheMessage, new MurderUiServices.BoxUiInfo()
        {
            NineSliceGuid = uiSkin.Box.Ornate,
            
            BackgroundFadeColor = Palette.Colors[1] * 0.5f * fade,
            TextColor = Palette.Colors[4] * nextFade,
            BorderColor = Palette.Colors[1] * nextFade,
            BoxFade = fade,
            TextFade = nextFade,
        });
    }

    private void DrawMessageWithChoices(RenderContext render, float fade, float nextFade)
    {
        if (_cacheMessage is null)
        {
            InitializeCacheMessage();
        }

        // Draw our box!
        UiSkinAsset uiSkin = LibraryServices.GetUiSkin();

        UiServices.DrawBoxInCenter(render, _cacheMessage, new MurderUiServices.BoxUiInfo()
        {
            NineSliceGuid = uiSkin.Box.Ornate,
            
            BackgroundFadeColor = Palette.Colors[1] * 0.5f * fade,
            TextColor = Palette.Colors[4] * nextFade,
            BorderColor = Palette.Colors[1] * nextFade,
            BoxFade = fade,
            TextFade = nextFade,
        }, new MurderUiServices.ButtonInfo()
        {
            Sprite = uiSkin.Button,
            ButtonsText = _choices.Value!,
            IsButtonValid = ValidInput || _next,
            
            ButtonTextColor = (ValidInput ? Palette.Colors[7] : Palette.Colors[4]) * fade,
            ButtonBorderColor = Palette.Colors[1] * fade,
            MenuInfo = _menu
        });
    }

    private void DrawMessageWithInput(RenderContext render, float fade, float nextFade)
    {
        if (_cacheMessage is null)
        {
            InitializeCacheMessage();
        }

        // Draw our box!
        UiSkinAsset uiSkin = LibraryServices.GetUiSkin();

        // ExtraHeight makes room for the input field under the message text.
        MurderUiServices.BoxUiInfo info = new()
        {
            NineSliceGuid = uiSkin.Box.Ornate,

            BackgroundFadeColor = Palette.Colors[1] * 0.5f * fade,            
            TextColor = Palette.Colors[4] * nextFade,
            BorderColor = Palette.Colors[1] * nextFade,
            BoxFade = fade,
            TextFade = nextFade,

            ExtraHeight = 20
        };

        var rect = UiServices.DrawBoxInCenter(render, _cacheMessage, info, new MurderUiServices.ButtonInfo()
        {
            Sprite = uiSkin.Button,
            ButtonsText = new List<string>() { "Done" },
            IsButtonValid = ValidInput || _next,
            
            ButtonTextColor = (ValidInput ? Palette.Colors[7] : Palette.Colors[4]) * fade,
            ButtonBorderColor = Palette.Colors[1] * fade
        });
        
        // The field is 30 px narrower than the box, and the text gets 18 px less than the field to
        // leave margins for the cursor.
        int searchInputWidth = info.Width - 30;
        string mainInput = FormatStringWithBlink(searchInputWidth - 18);
        // The field is 15 px tall, centered on the box's bottom center and placed 24 px above it.
        var inputRect = new IntRectangle(Vector2Extensions.Point(rect.BottomCenter) - new Point(searchInputWidth / 2, 24), searchInputWidth, 15);

        render.UiBatch.DrawText(FontAssociation.Text, mainInput, inputRect.TopLeft + new Vector2(7, 4),
            info.Width - 12, new DrawInfo(Palette.Colors[1] * nextFade, 0.6f));

        // Drawn with sort 0.65, unlike the text at 0.6, so the two layers keep a fixed order.
        render.UiBatch.Draw9Slice(uiSkin.Box.Selectable, inputRect, new DrawInfo() { Color = info.WhiteFadeColor * nextFade, Sort = 0.65f }, new AnimationInfo("on"));
    }

    /// <summary>
    /// MemberNotNull lets the draw methods pass _cacheMessage as non-null after this call.
    /// </summary>
    [MemberNotNull(nameof(_cacheMessage))]
    private void InitializeCacheMessage()
    {
        if (_cacheMessage is not null)
        {
            return;
        }

        StringBuilder builder = new();
        // Each message is followed by a blank line. For example, "A" and "B" give "A\n\nB\n\n".
        for (int i = 0; i < _length; i++)
        {
            builder.Append(_messages[i]);
            builder.Append("\n\n");
        }

        _cacheMessage = builder.ToString();
    }

    private string FormatStringWithBlink(int width)
    {
        ReadOnlySpan<char> text = _input.AsSpan();
        if (text.FitToWidth(width))
        {
            // Clamp the index, otherwise if our word is empty our index
            // will remain 1 and when we type another word index will remain reset again.
            ListenKeyboardHelper.Clamp(text.Length);
        }

        StringBuilder builder = new();
        builder.Append(text);

        // Blink(2) toggles the trailing underscore that serves as a cursor.
        if (Calculator.Blink(2))
        {
            builder.Append('_');
        }

        return builder.ToString();
    }

}
