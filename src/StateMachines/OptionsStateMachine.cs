/*
 * Runs the options screen as a single coroutine state. It builds row lists for four tabs (General,
 * Sound, Video, Gameplay) and shows the current tab's rows with one empty row at each end. Each
 * frame Submit, Left/Right, Cancel and Up/Down are turned into preference changes through
 * RoadGame.ChangePreferences. Each change is also written into the shown rows, and a row list that
 * differs from the last snapshot triggers SaveData. Choice settings are SettingData arrays that
 * ChooseNextSetting steps through and ChooseBestSetting labels. A tab change restarts the outer
 * loop, which rebuilds the menu; Cancel and Controls end the machine, and Credits queues the
 * credits world.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.StateMachines;
using Bang.Systems;
using Murder;
using Murder.Assets;
using Murder.Assets.Localization;
using Murder.Attributes;
using Murder.Components;
using Murder.Core;
using Murder.Core.Input;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Save;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Data;
using Road.Messages;
using Road.Messages.Puzzle;
using Road.Services;
using SDL2;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Numerics;
using System.Text.Json;
using Road.Core.Input;
using static Bang.StateMachines.StateMachine;
using LibraryServices = Road.Services.LibraryServices;

namespace Road.StateMachines;

/// <summary>
/// The OptionsMenu is complicated and needs a dedicated state machine to process it.
/// </summary>
[RuntimeOnly]
[DoNotPause]
public partial class OptionsStateMachine : StateMachine
{
    public Vector2? Position;
    /// <summary>
    /// Set only through the bool constructor. When true, Reset Inputs is not listed, the Controls
    /// row shows a tooltip and does nothing on Submit, and ResetSettings leaves input bindings
    /// alone.
    /// </summary>
    public readonly bool IsPlayingGame = false;
    public readonly bool IsLightMode = false;
    /// <summary>
    /// Starting tab and row, applied after LoadSave. The row index counts the leading empty row, so
    /// 1 is the first real row (the tab's title).
    /// </summary>
    public int StartAtTab = 0;
    public int StartAtOption = 0;

    /// <summary>
    /// One row of the options menu. Its kind follows which field is set: Check for a toggle, Float
    /// for a volume slider, Setting for a cycling value, none for an action. An empty Label marks a
    /// padding row that navigation skips.
    /// </summary>
    public struct OptionsData
    {
        public readonly string Label;
        public bool? Check;
        public float? Float;
        public string? Setting;
        /// <summary>
        /// Optional text such as the crash-report note or the Controls hint shown while playing.
        /// </summary>
        public string? Tooltip;

        public OptionsData(string label)
        {
            Label = label;
        }
    }

    /// <summary>
    /// One choice of a cycling setting: a label plus one of Float, Scaling or Shader, depending on
    /// which constructor built it. ChooseBestSetting matches a preference against that field, and
    /// ChooseNextSetting matches the shown label.
    /// </summary>
    public struct SettingData
    {
        public readonly LocalizedString Label;
        public float? Float;
        public ScalingKind? Scaling;
        public ShaderQuality? Shader;
        public SettingData(LocalizedString label, ScalingKind scaling)
        {
            Label = label;
            Scaling = scaling;
        }

        public SettingData(LocalizedString label, ShaderQuality shader)
        {
            Label = label;
            Shader = shader;
        }

        public SettingData(LocalizedString label, float @float)
        {
            Label = label;
            Float = @float;
        }
    }

    /// <summary>
    /// The whole menu lives in the Update state.
    /// </summary>
    public OptionsStateMachine() : base()
    {
        State(Update);
    }

    /// <summary>
    /// Used when the menu is opened during play. IsLightMode takes the same value.
    /// </summary>
    public OptionsStateMachine(bool isPlayingGame) : this()
    {
        IsPlayingGame = isPlayingGame;
        IsLightMode = isPlayingGame;
    }

    /// <summary>
    /// The single state. Setup fills the choice arrays, loads the save and builds each tab's rows.
    /// The outer loop then rebuilds _optionsMenu for the selected tab and runs the inner per-frame
    /// loop until a tab change sets reset. Only Cancel, the Controls row and Credits leave it.
    /// </summary>
    private IEnumerator<Wait> Update()
    {
        // Same contents as InitializeSettings builds. Array order is the order Left and Right
        // cycle through, so reordering entries changes the cycle.
        _scalingSettings = [
            new(RoadGame.Resources.Menu.PixelScalingAuto, ScalingKind.IntegerLarge),
            new(RoadGame.Resources.Menu.PixelScalingSnap, ScalingKind.Snap),
            new(RoadGame.Resources.Menu.PixelScalingLarge, ScalingKind.Letterbox),
            new(RoadGame.Resources.Menu.PixelScaling1x, ScalingKind.Integer1x),
            new(RoadGame.Resources.Menu.PixelScaling2x, ScalingKind.Integer2x),
            new(RoadGame.Resources.Menu.PixelScaling3x, ScalingKind.Integer3x)
        ];

        _shaderQualitySettings = [
            new(RoadGame.Resources.Menu.ShaderQualityHigh, ShaderQuality.High),
            new(RoadGame.Resources.Menu.ShaderQualityLow, ShaderQuality.Cheaper)
        ];

        // Right from On gives Off, then Reduced, then wraps back to On. The floats are what
        // preferences.ScreenShake stores.
        _screenshakeSettings = [
            new(RoadGame.Resources.Menu.ScreenShakeOn, 1f),
            new(RoadGame.Resources.Menu.ScreenShakeOff, 0f),
            new(RoadGame.Resources.Menu.ScreenShakeReduced, .25f)
        ];

        // Multipliers handed to SetTextSpeedMultiplier, in cycle order Regular, Fast, Tldr.
        _textSpeedSettings = [
            new(RoadGame.Resources.Menu.TextSpeedRegular, 1f),
            new(RoadGame.Resources.Menu.TextSpeedFast, .9f),
            new(RoadGame.Resources.Menu.TextSpeedTldr, .5f)
        ];

        // Stored as the Haptics preference. Choosing a nonzero level also shakes the controller
        // once as a preview.
        _hapticsSetting = [
            new(RoadGame.Resources.Menu.HapticsOn, 1.0f),
            new(RoadGame.Resources.Menu.HapticsOff, 0f),
            new(RoadGame.Resources.Menu.HapticsLow, .5f),
            new(RoadGame.Resources.Menu.HapticsHigh, 2f)
        ];

        _tabsPadding = RoadGame.Preferences.LocalMP == true ? 0 : 0;
        _isPlayingSteamDeck = RoadGame.ThirdPartyManager.IsRunningSteamDeck();
        _tabsMenu = GetTabOptionsMainMenu();

        LoadSave();

        // Chooses which row list the tab switch below uses on the first pass.
        _tabsMenu.Index = StartAtTab;
        _optionsMenu.Index = StartAtOption;

        int padding = 4;
        bool isPlayingCredits = false;

        // Rows are matched by position: handlers compare _optionsMenu.Index - 1 with
        // GeneralOptions values, because the menu adds one empty row in front of this list. This
        // order therefore has to stay in step with that enum. The first entry is the tab's title
        // row.
        List<OptionsData> generalOptions = [
            new OptionsData(RoadGame.Resources.Menu.GeneralTab),
            new OptionsData(RoadGame.Resources.Menu.Credits),
            new OptionsData(RoadGame.Resources.Menu.Language) { Setting = RoadGame.Resources.Menu.CurrentLanguage },
            new OptionsData(RoadGame.Resources.Menu.SendCrashReports) { Check = RoadGame.Preferences.SendCrashData, Tooltip = RoadGame.Resources.Menu.SendCrashReportsTooltip }
        ];

        // Reset Inputs is listed only from the main menu.
        if (!IsPlayingGame)
        {
            generalOptions.Add(new(RoadGame.Resources.Menu.ResetInputs));
        }

        generalOptions.Add(new(RoadGame.Resources.Menu.ResetSettings));

        // Each volume row carries its current value in Float. That makes it a slider that reacts
        // to Left and Right without Submit.
        List<OptionsData> soundOptions = [
            new(RoadGame.Resources.Menu.SoundTab),
            new(RoadGame.Resources.Menu.Everything) { Float = RoadGame.Preferences.AllVolume },
            new(RoadGame.Resources.Menu.Sound) { Float = RoadGame.Preferences.SoundVolume },
            new(RoadGame.Resources.Menu.Music) { Float = RoadGame.Preferences.MusicVolume },
            new(RoadGame.Resources.Menu.Voice) { Float = RoadGame.Preferences.VoiceVolume }
        ];

        // Resolutions are listed only in fullscreen. If none can be found, fullscreen is switched
        // off and committed straight away.
        SettingData[] videoResolutions = [];
        string? currentResolution = RoadGame.Preferences.CurrentResolutionOption;
        if (RoadGame.Preferences.Fullscreen)
        {
            videoResolutions = GetFullscreenResolutions();
            if (videoResolutions.Length == 0)
            {
                RoadGame.Preferences.SetFullScreen(false);
                Game.CommitPreferences();
            }
            currentResolution = RoadGame.Preferences.CurrentResolutionOption;

            // When the saved resolution is empty or is not one of the listed labels, the desktop
            // mode of display 0 is parsed and stored as the current option. That gives the
            // Resolution row a value to show.
            if (string.IsNullOrEmpty(currentResolution) || !videoResolutions.Any(x => (string)x.Label == currentResolution))
            {
                SDL.SDL_GetDesktopDisplayMode(0, out SDL.SDL_DisplayMode displayMode);
                ResolutionData.TryParse(
                    displayMode,
                    out ResolutionData nativeResolution);
                RoadGame.Preferences.CurrentResolutionOption = currentResolution = nativeResolution.ToString();
                Game.CommitPreferences();
            }
        }

        // Matched against VideoOptions by the same position rule as the General list.
        List<OptionsData> videoOptions = [
            new(RoadGame.Resources.Menu.VideoTab),
            new(RoadGame.Resources.Menu.Fullscreen) { Check = Murder.Game.Preferences.Fullscreen },
            new(RoadGame.Resources.Menu.PixelScaling) { Setting = ChooseBestSetting(_scalingSettings, RoadGame.Preferences.Scaling) },
            new(RoadGame.Resources.Menu.ShaderQuality) { Setting = ChooseBestSetting(_shaderQualitySettings, RoadGame.Preferences.ShaderQuality) },
        ];

        // The Resolution row is the last video row; the Left and Right handlers find it by its
        // label.
        if (RoadGame.Preferences.Fullscreen)
        {
            // Only present in fullscreen, and always added last among the video rows.
            videoOptions.Add(new(RoadGame.Resources.Menu.Resolution) { Setting = currentResolution });
        }

        // Matched against GameplayOptions by position. Co-op Assist is appended only in local
        // multiplayer, so it stays last.
        List<OptionsData> gameplayOptions = [
            new(RoadGame.Resources.Menu.GameplayTab),
            new(RoadGame.Resources.Menu.Controls) { Tooltip = IsPlayingGame ? "Only available from the <bp>main menu" : null },
            new(RoadGame.Resources.Menu.ScreenShake) { Setting = ChooseBestSetting(_screenshakeSettings, RoadGame.Preferences.ScreenShake) },
            new(RoadGame.Resources.Menu.TextSpeed) { Setting = ChooseBestSetting(_textSpeedSettings, RoadGame.Preferences.TextSpeed) },
            new(RoadGame.Resources.Menu.Haptics) { Setting = ChooseBestSetting(_hapticsSetting, RoadGame.Preferences.Haptics) }
        ];

        if (RoadGame.Preferences.LocalMP == true)
        {
            gameplayOptions.Add(new(RoadGame.Resources.Menu.CoopAssistMode) { Check = RoadGame.Preferences.CoopAssistMode, Tooltip = RoadGame.Resources.Menu.CoopAssistModeTooltip });
        }

        // Snapshot of the rows as last saved. The inner loop compares against it each frame to
        // decide whether to call SaveData.
        List<OptionsData> previous = _optionsMenu.Options.ToList();
        while (true)
        {
            // Any tab index outside the four tabs falls back to the General rows.
            var options = _tabsMenu.Index switch
            {
                (int)OptionsTabs.General => generalOptions,
                (int)OptionsTabs.SoundTab => soundOptions,
                (int)OptionsTabs.VideoTab => videoOptions,
                (int)OptionsTabs.GameplayTab => gameplayOptions,
                _ => generalOptions
            };

            // The row index carries across the rebuild. It starts from StartAtOption, and after a
            // tab change it is 0, because the tab only changes while the cursor rests on row 0.
            int lastIndex = _optionsMenu.Index;
            // Rebuilt from the current tab's list every pass of the outer loop, wrapped in two
            // empty rows. Row 0 is the resting place where Left and Right change tab, and Up/Down
            // skips both padding rows.
            _optionsMenu = new GenericMenuInfo<OptionsData>([new(string.Empty), .. options, new(string.Empty)])
            {
                Index = lastIndex,
                Sounds = LibraryServices.GetUiSoundDatabase().BaseMenu
            };

            _optionsMenu.HorizontalPadding = padding - 1;
            // Six rows are visible at a time, and the same count decides when the list UI is
            // shown.
            _optionsMenu.VisibleItems = 6;
            _optionsMenu.CapacityToShowUi = 6;
            _optionsMenu.ForceSelectedCard = true;

            MurderMenuHelpers.IncreaseIndexOnFloatOption(ref _optionsMenu, index => options[index].Float is not null);

            // True when any row after the tab's title row has a Setting; the range 1..Count-1
            // skips the title. Such tabs use the fixed padding and non-vertical tabs. Other tabs
            // get padding fitted to the GUI width, for example 1280 pixels at scale 4 give 320.
            bool tabHasSettings = Enumerable.Range(1, options.Count - 1).Any(index => options[index].Setting is not null);
            _tabsMenu.HorizontalPadding = tabHasSettings ? padding : MurderMenuHelpers.GetFitPaddingForMenuWidth(
                _tabsMenu.Options, textScale: 0.8f, startPadding: padding, width: (int)(Game.Profile.Settings.ResolutionX / RoadGame.Preferences.GetGui().Scale), horizontalMargin: padding + 1);
            _tabsMenu.IsVertical = !tabHasSettings; // lets hack the margins to make this look nicer with two options

            // Cleared on every rebuild, so a finished credits request never repeats on a new tab.
            isPlayingCredits = false;

            _lastTimeChangedTab = 100f + RoadGame.Preferences.LocalMP switch
            {
                true => 12,
                false => 8,
            };

            _tabsMenu.MoveX(1);
            _tabsMenu.MoveX(-1);
            // Set only when Left or Right changes tab, which drops back to the outer loop to build
            // that tab.
            bool reset = false;
            while (!reset)
            {
                // Runs before input each frame, so a change made on the previous frame is saved
                // now.
                if (previous is not null)
                {
                    bool changedOption = !previous[_optionsMenu.Index].Equals(_optionsMenu.Options[_optionsMenu.Index]);
                    // Any difference in length or in any row triggers a save and a new snapshot;
                    // OptionsData values are compared field by field. The Fullscreen toggle
                    // changes the length by adding or removing the Resolution row, and label
                    // updates from other changes differ by value.
                    if (previous.Count != _optionsMenu.Options.Length ||
                        !Enumerable.Range(0, previous.Count).All(i => previous[i].Equals(_optionsMenu.Options[i])))
                    {
                        SaveData();
                        previous = _optionsMenu.Options.ToList();

                        _lastTimeChangedSetting = 0;
                        if (changedOption)
                        {
                            // The row selected before the rebuild becomes the first visible row,
                            // but only when the current row changed.
                            _optionsMenu.VisibleStart = lastIndex;
                        }
                    }
                }

                // Credits was chosen on the previous frame. Menu sounds are silenced, the timing
                // fields are set from quitTime, and GoToCredits fades out, queues the credits
                // world and ends with Wait.Stop.
                if (isPlayingCredits)
                {
                    _tabsMenu.PlaySfx(false);
                    _optionsMenu.PlaySfx(false);
                    int quitTime = 7;
                    _quitStartTime = Game.NowUnscaled + quitTime - 0.2f;
                    _lastTimeChangedTab = quitTime;
                    _lastTimeChangedSetting = quitTime;
                    _openedSettingsStartTime = quitTime;
                    yield return Wait.ForRoutine(GoToCredits());
                }

                yield return Wait.NextFrame;

                // Input is re-enabled after each frame's wait, before anything below reads it.
                Game.Input.Enable();

                // Submit only does something on the General tab and the Controls row. Toggles, cycling
                // settings and volumes on other tabs respond to Left and Right instead.
                if (Game.Input.Pressed(InputButtons.Submit))
                {
                    switch ((OptionsTabs)_tabsMenu.Index)
                    {
                        case OptionsTabs.General:
                            // Minus one drops the leading empty row so the value lines up with the
                            // GeneralOptions entries.
                            switch (_optionsMenu.Index - 1)
                            {
                                case (int)GeneralOptions.Credits:
                                    _optionsMenu.PlaySfx(false);
                                    isPlayingCredits = true;
                                    break;
                                case (int)GeneralOptions.SendCrashReports:
                                    // The preference is flipped first and the check mark is then
                                    // read back from it. A RefreshPreferencesMessage goes out so
                                    // other systems see the new value.
                                    RoadGame.ChangePreferences(preferences =>
                                    {
                                        preferences.SetSendCrashData(!preferences.SendCrashData);
                                    });
                                    _optionsMenu.SetChecked(_optionsMenu.Index, RoadGame.Preferences.SendCrashData);
                                    _optionsMenu.SetEntrySound(OptionSound.Submit, _optionsMenu.Index);
                                    _optionsMenu.PlaySfx();
                                    Game.SendMessage(new RefreshPreferencesMessage());
                                    break;
                                case (int)GeneralOptions.Language:
                                    // Steps one language forward from the current one. Vaporwave
                                    // is skipped in local multiplayer. The row label is then read
                                    // again from CurrentLanguage, which already follows the new
                                    // language.
                                    LanguageId next = Game.Data.PickLanguage(
                                        RoadGame.Preferences.Language, 1, ignoreLanguages: RoadGame.Preferences.LocalMP == true ? [LanguageId.Vaporwave] : []
                                        );
                                    RoadGame.ChangePreferences(preferences => preferences.SetLanguage(next));
                                    _optionsMenu.SetEntrySound(OptionSound.Submit, _optionsMenu.Index);
                                    _optionsMenu = _optionsMenu with
                                    {
                                        Options = MurderMenuHelpers.SetActive(_optionsMenu.Options,
                                        index: (int)GeneralOptions.Language + 1, visibleLabel: RoadGame.Resources.Menu.CurrentLanguage)
                                    };
                                    _optionsMenu.PlaySfx();
                                    break;
                                // Main menu only: input bindings are reset and saved at once, and
                                // listeners are told to refresh.
                                case (int)GeneralOptions.ResetInputs when !IsPlayingGame:
                                    _optionsMenu.PlaySfx(false);

                                    Game.Input.ResetBindings();
                                    Game.Input.SaveBindings();
                                    Game.SendMessage(new RefreshPreferencesMessage());
                                    break;
                                // While playing, Reset Inputs is not listed and Reset Settings takes its place.
                                case (int)GeneralOptions.ResetInputs:
                                // Shares the slot with Reset Inputs while playing. ResetSettings
                                // keeps fullscreen and the language.
                                case (int)GeneralOptions.ResetSettings:
                                    _optionsMenu.PlaySfx(false);
                                    ResetSettings();
                                    break;
                            }
                            break;
                        // The Controls row asks the main menu (the owner of this menu) for the bindings screen
                        // and closes the options; while playing it is only shown with its tooltip.
                        case OptionsTabs.GameplayTab when _optionsMenu.Index - 1 == (int)GameplayOptions.Controls && !IsPlayingGame:
                            _optionsMenu.PlaySfx();
                            // Sends TriggeredMessage(1) to the parent entity, if there is one. The
                            // machine then ends at once, without the closing sounds that Cancel
                            // plays.
                            Entity.TryFetchParent()?.SendMessage(new TriggeredMessage(1));
                            yield break;
                    }
                }
                else
                {
                    // Cleared on every frame without Submit. Only vertical navigation onto the
                    // Resolution row sets it again.
                    _extraWidth = 0;
                    // Where the menu opens, before a row is chosen, Left and Right change the tab:
                    // the outer loop then rebuilds the rows.
                    if (_optionsMenu.Index == 0 && Game.Input.GetAxis(InputAxis.Ui).PressedValue.X != 0)
                    {
                        _tabsMenu.MoveX(Game.Input.GetAxis(InputAxis.Ui).PressedValue.X);
                        reset = true;
                    }
                    // Volume rows respond to held Left or Right with key repeat. Toggles and
                    // cycling settings respond to single presses. Cancel closes from any row.
                    else if (_optionsMenu.Options[_optionsMenu.Index].Float is not null && !Game.Input.Pressed(InputButtons.Cancel))
                    {
                        // The current value is looked up by the row's label rather than its
                        // position, so the same code serves all four volume rows. Tick is used so
                        // that holding the direction keeps stepping.
                        int direction = 0;
                        if (Game.Input.GetAxis(InputAxis.Ui).Tick.X < 0)
                        {
                            direction = -1;
                        }
                        if (Game.Input.GetAxis(InputAxis.Ui).Tick.X > 0)
                        {
                            direction = 1;
                        }

                        if (direction != 0)
                        {
                            _optionsMenu.PlaySfx(false);
                            float value = (_optionsMenu.Index, _optionsMenu.Options[_optionsMenu.Index].Label) switch
                            {
                                (_, var n) when n == RoadGame.Resources.Menu.Everything => RoadGame.Preferences.AllVolume,
                                (_, var n) when n == RoadGame.Resources.Menu.Sound => RoadGame.Preferences.SoundVolume,
                                (_, var n) when n == RoadGame.Resources.Menu.Music => RoadGame.Preferences.MusicVolume,
                                (_, var n) when n == RoadGame.Resources.Menu.Voice => RoadGame.Preferences.VoiceVolume,
                                _ => 0f
                            };
                            // Steps of 0.05, clamped to 0..1: 0.98 stepped right gives 1, and 0.03
                            // stepped left gives 0.
                            value = StepVolume(value, direction);

                            // Only the volume whose label matches is set, and Normalize then runs
                            // on the preferences.
                            RoadGame.ChangePreferences(
                                preferences => {
                                switch (_optionsMenu.Options[_optionsMenu.Index].Label)
                                {
                                    case var n when n == RoadGame.Resources.Menu.Everything:
                                        preferences.SetAllVolume(value); break;
                                    case var n when n == RoadGame.Resources.Menu.Sound:
                                        preferences.SetSoundVolume(value); break;
                                    case var n when n == RoadGame.Resources.Menu.Music:
                                        preferences.SetMusicVolume(value); break;
                                    case var n when n == RoadGame.Resources.Menu.Voice:
                                        preferences.SetVoiceVolume(value); break;
                                }
                                preferences.Normalize();
                            });

                            _lastTimeChangedSetting = Game.NowUnscaled;
                            _optionsMenu.SetEntrySound(OptionSound.XMark, _optionsMenu.Index);
                            _optionsMenu.PlaySfx();

                            // The slider's visible label is the value as a whole percentage, for
                            // example 0.55 shows as "55".
                            _optionsMenu = _optionsMenu with
                            {
                                Options = MurderMenuHelpers.SetValue(_optionsMenu.Options, _optionsMenu.Index, visibleLabel: float.Round(value * 100).ToString())
                            };

                            // Saved at once. Since the row's label changed, the snapshot check on
                            // the next frame sees a difference and saves again.
                            SaveData();
                        }
                    }
                    else if (Game.Input.GetAxis(InputAxis.Ui).PressedValue.X > 0)
                    {
                        // Right steps cycling settings forward (+1), and the Left branch below
                        // mirrors it with -1. Toggles flip the same way in both directions.
                        switch ((OptionsTabs)_tabsMenu.Index)
                        {
                            case OptionsTabs.VideoTab:
                                switch (_optionsMenu.Index - 1)
                                {
                                    // The current preference is read, flipped and shown as the
                                    // check before it is stored. Going fullscreen appends a
                                    // Resolution row when resolutions exist, or turns fullscreen
                                    // back off and commits when none do. Leaving fullscreen
                                    // removes every Resolution row. The change in row count makes
                                    // the snapshot check save on the next frame.
                                    case (int)VideoOptions.Fullscreen:
                                        {
                                            _optionsMenu.PlaySfx(false);
                                            // control is the row's menu index: the enum value plus
                                            // one for the leading empty row.
                                            int control = (int)VideoOptions.Fullscreen + 1;
                                            bool currentFullscreen = RoadGame.Preferences.Fullscreen;
                                            _optionsMenu.SetChecked(control, !currentFullscreen);
                                            RoadGame.ChangePreferences(preferences =>
                                            {
                                                preferences.SetFullScreen(!currentFullscreen);
                                            });
                                            _optionsMenu.SetEntrySound(OptionSound.Submit, control);
                                            _optionsMenu.PlaySfx();

                                            // Read back after the change, so this checks the value
                                            // just stored.
                                            if (RoadGame.Preferences.Fullscreen)
                                            {
                                                SettingData[] resolutions = GetFullscreenResolutions();
                                                currentResolution = RoadGame.Preferences.CurrentResolutionOption;

                                                if (resolutions.Any())
                                                {
                                                    _optionsMenu = _optionsMenu with
                                                    {
                                                        Options = _optionsMenu.Options.Append(new(RoadGame.Resources.Menu.Resolution) { Setting = currentResolution }).ToArray()
                                                    };
                                                }
                                                else
                                                {
                                                    RoadGame.Preferences.SetFullScreen(false);
                                                    Game.CommitPreferences();

                                                    _optionsMenu = _optionsMenu with
                                                    {
                                                        Options = _optionsMenu.Options.ToArray()
                                                    };
                                                }
                                            }
                                            else
                                            {
                                                _optionsMenu = _optionsMenu with
                                                {
                                                    Options = _optionsMenu.Options.Where((option) => option.Label != RoadGame.Resources.Menu.Resolution).ToArray()
                                                };
                                            }
                                        }
                                        break;
                                    case (int)VideoOptions.PixelScaling: // Display
                                        {
                                            _optionsMenu.PlaySfx(false);
                                            int control = (int)VideoOptions.PixelScaling + 1;
                                            // ChooseNextSetting finds the row's current label in
                                            // _scalingSettings (index 0 when nothing matches) and
                                            // returns the next entry with wraparound, so 3x goes
                                            // back to Auto.
                                            SettingData next = ChooseNextSetting(_scalingSettings, _optionsMenu.Options[control].Setting, 1);
                                            RoadGame.ChangePreferences(preferences => preferences.SetScalingKind((ScalingKind)next.Scaling));
                                            _optionsMenu = _optionsMenu with
                                            {
                                                Options = MurderMenuHelpers.SetActive(_optionsMenu.Options, index: control, visibleLabel: next.Label)
                                            };
                                            _optionsMenu.SetEntrySound(OptionSound.Submit, control);
                                            _optionsMenu.PlaySfx();
                                            break;
                                        }
                                    case (int)VideoOptions.ShaderQuality: // Lights
                                        {
                                            _optionsMenu.PlaySfx(false);
                                            int control = (int)VideoOptions.ShaderQuality + 1;
                                            // With only two choices, a step either way switches to
                                            // the other one.
                                            SettingData next = ChooseNextSetting(_shaderQualitySettings, _optionsMenu.Options[control].Setting, 1);
                                            RoadGame.ChangePreferences(preferences =>
                                            preferences.SetShaderQuality((ShaderQuality)next.Shader!));
                                            _optionsMenu = _optionsMenu with
                                            {
                                                Options = MurderMenuHelpers.SetActive(_optionsMenu.Options, index: control, visibleLabel: next.Label)
                                            };
                                            _optionsMenu.SetEntrySound(OptionSound.Submit, control);
                                            _optionsMenu.PlaySfx();
                                        }
                                        break;
                                    // The Resolution row has no fixed enum value. It is matched by
                                    // its label.
                                    case var i when _optionsMenu.Options[i + 1].Label == RoadGame.Resources.Menu.Resolution:
                                        {
                                            _optionsMenu.PlaySfx(false);
                                            // i is Index - 1, so Options[i + 1] is the selected
                                            // row itself and its index needs no extra one.
                                            int control = _optionsMenu.Index;
                                            SettingData[] resolutions = GetFullscreenResolutions();
                                            // The list is read again from the display on every
                                            // press. If the shown label is not in it, stepping
                                            // starts from index 0 and lands on entry 1.
                                            SettingData next = ChooseNextSetting(resolutions, _optionsMenu.Options[_optionsMenu.Index].Setting, 1);

                                            // Written straight to the preferences object and
                                            // committed, not through ChangePreferences as the
                                            // other rows are.
                                            RoadGame.Preferences.CurrentResolutionOption = next.Label;
                                            Game.CommitPreferences();

                                            _optionsMenu = _optionsMenu with
                                            {
                                                Options = MurderMenuHelpers.SetActive(_optionsMenu.Options, index: control, visibleLabel: next.Label)
                                            };
                                            _optionsMenu.SetEntrySound(OptionSound.Submit, control);
                                            _optionsMenu.PlaySfx();
                                            _optionsMenu.Clamp();
                                        }
                                        break;
                                }
                                break;
                            case OptionsTabs.GameplayTab:
                                switch (_optionsMenu.Index - 1)
                                {
                                    case (int)GameplayOptions.ScreenShake:
                                        {
                                            _optionsMenu.PlaySfx(false);
                                            int control = (int)GameplayOptions.ScreenShake + 1;
                                            // next.Float comes from _screenshakeSettings, whose
                                            // entries are all built with the float constructor.
                                            SettingData next = ChooseNextSetting(_screenshakeSettings, _optionsMenu.Options[control].Setting, 1);
                                            RoadGame.ChangePreferences(preferences => preferences.ScreenShake = next.Float!.Value);
                                            _optionsMenu = _optionsMenu with
                                            {
                                                Options = MurderMenuHelpers.SetActive(_optionsMenu.Options, index: control, visibleLabel: next.Label)
                                            };
                                            _optionsMenu.SetEntrySound(OptionSound.Submit, control);
                                            _optionsMenu.PlaySfx();
                                        }
                                        break;
                                    case (int)GameplayOptions.TextSpeed:
                                        {
                                            _optionsMenu.PlaySfx(false);
                                            int control = (int)GameplayOptions.TextSpeed + 1;
                                            // Right from Regular goes to Fast (0.9), then Tldr
                                            // (0.5), then wraps to Regular (1).
                                            SettingData next = ChooseNextSetting(_textSpeedSettings, _optionsMenu.Options[control].Setting, 1);
                                            RoadGame.ChangePreferences(preferences => preferences.SetTextSpeedMultiplier(next.Float!.Value));
                                            _optionsMenu = _optionsMenu with
                                            {
                                                Options = MurderMenuHelpers.SetActive(_optionsMenu.Options, index: control, visibleLabel: next.Label)
                                            };
                                            _optionsMenu.SetEntrySound(OptionSound.Submit, control);
                                            _optionsMenu.PlaySfx();
                                        }
                                        break;
                                    case (int)GameplayOptions.Haptics:
                                        {
                                            _optionsMenu.PlaySfx(false);
                                            int control = (int)GameplayOptions.Haptics + 1;
                                            SettingData next = ChooseNextSetting(_hapticsSetting, _optionsMenu.Options[control].Setting, 1);
                                            RoadGame.ChangePreferences(preferences => preferences.Haptics = next.Float!.Value);
                                            _optionsMenu = _optionsMenu with
                                            {
                                                Options = MurderMenuHelpers.SetActive(_optionsMenu.Options, index: control, visibleLabel: next.Label)
                                            };
                                            _optionsMenu.SetEntrySound(OptionSound.Submit, control);
                                            _optionsMenu.PlaySfx();
                                            // Only nonzero levels preview. Intensity is the value
                                            // itself, except 2 or more, which uses the inverse;
                                            // the result is clamped to 0.15..1. Low 0.5 gives 0.5,
                                            // On 1 gives 1 and High 2 gives 0.5, for half a second
                                            // on the controller of the active slot.
                                            if (next.Float > 0)
                                            {
                                                float intensity = Math.Clamp(next.Float >= 2 ? 1 / next.Float!.Value : next.Float!.Value, .15f, 1);

                                                Game.Data.TryGetActiveSlot(out int slot);
                                                Game.Input.ShakeController(slot, intensity, 0.5f);
                                            }
                                        }
                                        break;
                                    // The row exists only in local multiplayer. The flag is
                                    // flipped from the preferences and the row's check is set to
                                    // match.
                                    case (int)GameplayOptions.CoopAssistMode:
                                        {
                                            _optionsMenu.PlaySfx(false);
                                            int control = (int)GameplayOptions.CoopAssistMode + 1;
                                            bool active = !RoadGame.Preferences.CoopAssistMode;
                                            RoadGame.ChangePreferences(preferences => preferences.CoopAssistMode = active);
                                            _optionsMenu = _optionsMenu with
                                            {
                                                Options = _optionsMenu.Options.SetChecked(control, active)
                                            };
                                            _optionsMenu.SetEntrySound(OptionSound.Submit, control);
                                            _optionsMenu.PlaySfx();
                                        }
                                        break;
                                }
                                break;
                        }
                    }
                    else if (Game.Input.GetAxis(InputAxis.Ui).PressedValue.X < 0)
                    {
                        // Mirror of the Right branch. Cycling settings step with -1, and toggles
                        // do the same as on Right.
                        switch ((OptionsTabs)_tabsMenu.Index)
                        {
                            case OptionsTabs.VideoTab:
                                switch (_optionsMenu.Index - 1)
                                {
                                    case (int)VideoOptions.Fullscreen: // Fullscreen
                                        {
                                            _optionsMenu.PlaySfx(false);
                                            int control = (int)VideoOptions.Fullscreen + 1;
                                            bool currentFullscreen = RoadGame.Preferences.Fullscreen;
                                            _optionsMenu.SetChecked(control, !currentFullscreen);
                                            RoadGame.ChangePreferences(preferences =>
                                            {
                                                preferences.SetFullScreen(!currentFullscreen);
                                            });
                                            _optionsMenu.SetEntrySound(OptionSound.Submit, control);
                                            _optionsMenu.PlaySfx();

                                            if (RoadGame.Preferences.Fullscreen)
                                            {
                                                SettingData[] resolutions = GetFullscreenResolutions();
                                                currentResolution = RoadGame.Preferences.CurrentResolutionOption;

                                                if (resolutions.Any())
                                                {
                                                    _optionsMenu = _optionsMenu with
                                                    {
                                                        Options = _optionsMenu.Options.Append(new(RoadGame.Resources.Menu.Resolution) { Setting = currentResolution }).ToArray()
                                                    };
                                                }
                                                else
                                                {
                                                    RoadGame.Preferences.SetFullScreen(false);
                                                    Game.CommitPreferences();

                                                    _optionsMenu = _optionsMenu with
                                                    {
                                                        Options = _optionsMenu.Options.ToArray()
                                                    };
                                                }
                                            }
                                            else
                                            {
                                                _optionsMenu = _optionsMenu with
                                                {
                                                    Options = _optionsMenu.Options.Where((option) => option.Label != RoadGame.Resources.Menu.Resolution).ToArray()
                                                };
                                            }
                                        }
                                        break;
                                    case (int)VideoOptions.PixelScaling: // Display
                                        {
                                            _optionsMenu.PlaySfx(false);
                                            int control = (int)VideoOptions.PixelScaling + 1;
                                            // From Auto a step left wraps to 3x, the last entry.
                                            SettingData next = ChooseNextSetting(_scalingSettings, _optionsMenu.Options[control].Setting, -1);
                                            RoadGame.ChangePreferences(preferences => preferences.SetScalingKind((ScalingKind)next.Scaling!));
                                            _optionsMenu = _optionsMenu with
                                            {
                                                Options = MurderMenuHelpers.SetActive(_optionsMenu.Options, index: control, visibleLabel: next.Label)
                                            };
                                            _optionsMenu.SetEntrySound(OptionSound.Submit, control);
                                            _optionsMenu.PlaySfx();
                                            break;
                                        }
                                    case (int)VideoOptions.ShaderQuality: // Lights
                                        {
                                            _optionsMenu.PlaySfx(false);
                                            int control = (int)VideoOptions.ShaderQuality + 1;
                                            SettingData next = ChooseNextSetting(_shaderQualitySettings, _optionsMenu.Options[control].Setting, -1);
                                            RoadGame.ChangePreferences(preferences =>
                                            preferences.SetShaderQuality((ShaderQuality)next.Shader!));
                                            _optionsMenu = _optionsMenu with
                                            {
                                                Options = MurderMenuHelpers.SetActive(_optionsMenu.Options, index: control, visibleLabel: next.Label)
                                            };
                                            _optionsMenu.SetEntrySound(OptionSound.Submit, control);
                                            _optionsMenu.PlaySfx();
                                        }
                                        break;
                                    // Matched by label as on Right, and i + 1 is the selected row.
                                    case var i when _optionsMenu.Options[i + 1].Label == RoadGame.Resources.Menu.Resolution:
                                        {
                                            _optionsMenu.PlaySfx(false);
                                            int control = _optionsMenu.Index;
                                            SettingData[] resolutions = GetFullscreenResolutions();
                                            SettingData next = ChooseNextSetting(resolutions, _optionsMenu.Options[_optionsMenu.Index].Setting, -1);

                                            RoadGame.Preferences.CurrentResolutionOption = next.Label;
                                            Game.CommitPreferences();

                                            _optionsMenu = _optionsMenu with
                                            {
                                                Options = MurderMenuHelpers.SetActive(_optionsMenu.Options, index: control, visibleLabel: next.Label)
                                            };
                                            _optionsMenu.SetEntrySound(OptionSound.Submit, control);
                                            _optionsMenu.PlaySfx();
                                            _optionsMenu.Clamp();
                                        }
                                        break;
                                }
                                break;
                            case OptionsTabs.GameplayTab:
                                switch (_optionsMenu.Index - 1)
                                {
                                    case (int)GameplayOptions.ScreenShake:
                                        {
                                            _optionsMenu.PlaySfx(false);
                                            int control = (int)GameplayOptions.ScreenShake + 1;
                                            // From On a step left wraps to Reduced (0.25), the
                                            // last entry.
                                            SettingData next = ChooseNextSetting(_screenshakeSettings, _optionsMenu.Options[control].Setting, -1);
                                            RoadGame.ChangePreferences(preferences => preferences.ScreenShake = next.Float!.Value);
                                            _optionsMenu = _optionsMenu with
                                            {
                                                Options = MurderMenuHelpers.SetActive(_optionsMenu.Options, index: control, visibleLabel: next.Label)
                                            };
                                            _optionsMenu.SetEntrySound(OptionSound.Submit, control);
                                            _optionsMenu.PlaySfx();
                                        }
                                        break;
                                    case (int)GameplayOptions.TextSpeed:
                                        {
                                            _optionsMenu.PlaySfx(false);
                                            int control = (int)GameplayOptions.TextSpeed + 1;
                                            // From Regular a step left wraps to Tldr (0.5).
                                            SettingData next = ChooseNextSetting(_textSpeedSettings, _optionsMenu.Options[control].Setting, -1);
                                            RoadGame.ChangePreferences(preferences => preferences.SetTextSpeedMultiplier(next.Float!.Value));
                                            _optionsMenu = _optionsMenu with
                                            {
                                                Options = MurderMenuHelpers.SetActive(_optionsMenu.Options, index: control, visibleLabel: next.Label)
                                            };
                                            _optionsMenu.SetEntrySound(OptionSound.Submit, control);
                                            _optionsMenu.PlaySfx();
                                        }
                                        break;
                                    case (int)GameplayOptions.Haptics:
                                        {
                                            _optionsMenu.PlaySfx(false);
                                            int control = (int)GameplayOptions.Haptics + 1;
                                            // From On a step left goes to Off, which has no
                                            // preview. From Off it wraps to High (2), which
                                            // previews at intensity 0.5.
                                            SettingData next = ChooseNextSetting(_hapticsSetting, _optionsMenu.Options[control].Setting, -1);
                                            RoadGame.ChangePreferences(preferences => preferences.Haptics = next.Float!.Value);
                                            _optionsMenu = _optionsMenu with
                                            {
                                                Options = MurderMenuHelpers.SetActive(_optionsMenu.Options, index: control, visibleLabel: next.Label)
                                            };
                                            _optionsMenu.SetEntrySound(OptionSound.Submit, control);
                                            _optionsMenu.PlaySfx();
                                            if (next.Float > 0)
                                            {
                                                float intensity = Math.Clamp(next.Float >= 2 ? 1 / next.Float!.Value : next.Float!.Value, .15f, 1);

                                                Game.Data.TryGetActiveSlot(out int slot);
                                                Game.Input.ShakeController(slot, intensity, 0.5f);
                                            }
                                        }
                                        break;
                                    case (int)GameplayOptions.CoopAssistMode:
                                        {
                                            _optionsMenu.PlaySfx(false);
                                            int control = (int)GameplayOptions.CoopAssistMode + 1;
                                            bool active = !RoadGame.Preferences.CoopAssistMode;
                                            RoadGame.ChangePreferences(preferences => preferences.CoopAssistMode = active);
                                            _optionsMenu = _optionsMenu with
                                            {
                                                Options = _optionsMenu.Options.SetChecked(control, active)
                                            };
                                            _optionsMenu.SetEntrySound(OptionSound.Submit, control);
                                            _optionsMenu.PlaySfx();
                                        }
                                        break;
                                }
                                break;
                        }
                    }
                    else if (Game.Input.Pressed(InputButtons.Cancel))
                    {
                        // A short realtime pause comes before the closing sounds and deselection.
                        yield return Wait.ForSecondsRealtime(.1f);

                        _tabsMenu.PlaySfx(true);
                        _optionsMenu.PlaySfx(false);
                        _tabsMenu.SetSelectable(false);
                        _optionsMenu.SetSelectable(false);
                        _tabsMenu.PlaySfx(true);

                        // Ends this machine: the menu that opened the options (the pause menu or
                        // the main menu) waits for it to end and then takes over again.
                        yield break;
                    }
                }

                _tabsMenu.SetSelectable(false);
                _optionsMenu.SetSelectable(false);
                // Vertical movement runs after the Submit and horizontal handling of the same
                // frame, inside the current tab only.
                if (Game.Input.GetAxis(InputAxis.Ui).Tick.Y < 0)
                {
                    _optionsMenu.MoveY(-1);
                }
                else if (Game.Input.GetAxis(InputAxis.Ui).Tick.Y > 0)
                {
                    _optionsMenu.MoveY(1);
                }
                else
                {
                    // Without vertical input there is nothing to fix up: the loop's own wait ends the frame.
                    continue;
                }

                // Steps past empty padding rows in the direction of travel, wrapping at both ends,
                // until a labelled row is selected. skipDirection keeps later steps going the same
                // way. For example, with rows [empty, title, A, B, empty], landing on row 4 while
                // moving down goes to 0, still empty, then to 1, the title.
                int skipDirection = 0;
                do
                {
                    _extraWidth = 0;
                    // skip the empty entries
                    if (string.IsNullOrEmpty(_optionsMenu.Options[_optionsMenu.Index].Label))
                    {
                        if (Game.Input.GetAxis(InputAxis.Ui).Tick.Y > 0 || (skipDirection > 0))
                        {
                            skipDirection = 1;
                            _optionsMenu.Index = (_optionsMenu.Index + 1) % _optionsMenu.Options.Length;
                        }
                        else
                        {
                            skipDirection = -1;
                            // Moving up from row 0 wraps to the last row, which is itself padding,
                            // so the loop keeps stepping up.
                            if (_optionsMenu.Index <= 0)
                            {
                                _optionsMenu.Index = _optionsMenu.Options.Length - 1;
                            }
                            else
                            {
                                _optionsMenu.Index--;
                            }
                        }
                    }
                    else if (_optionsMenu.Options[_optionsMenu.Index].Setting is null)
                    {
                        // reset the settings time
                        _lastTimeChangedSetting = 0;
                    }

                    // The Resolution row gets 20 of extra width per character of its shown value,
                    // so a 9-character value gives 180.
                    if (_optionsMenu.Options[_optionsMenu.Index].Label == RoadGame.Resources.Menu.Resolution)
                    {
                        _extraWidth = (_optionsMenu.Options[_optionsMenu.Index].Setting?.Length ?? 0) * 20;
                    }
                }
                while (string.IsNullOrEmpty(_optionsMenu.Options[_optionsMenu.Index].Label));

                _optionsMenu.PlaySfx();
                // Set to now after every move, replacing the 0 written inside the loop for rows
                // without a setting.
                _lastTimeChangedSetting = Game.NowUnscaled;
                _optionsMenu.Clamp();

                // If the cursor ends on either padding row, it is moved one row inward.
                if (_optionsMenu.IsOnIndex(0))
                {
                    _optionsMenu.MoveY(1);
                }

                if (_optionsMenu.IsOnIndex(_optionsMenu.Options.Length - 1))
                {
                    _optionsMenu.MoveY(-1);
                }
            }

            // While we loop above, wait a frame to prevent freezes.
            yield return Wait.NextFrame;
        }
    }

    /// <summary>
    /// Rows shown for the current tab, including both padding rows. The outer loop rebuilds it, and
    /// with-expressions replace it whenever a row's value changes.
    /// </summary>
    private GenericMenuInfo<OptionsData> _optionsMenu;
    private float _lastTimeChangedTab;
    private float _lastTimeChangedSetting;
    private float _openedSettingsStartTime;
    private float _quitStartTime;
    private float _extraWidth;
    private float _tabsMenuLength;
    private int _tabsPadding;
    private bool _isPlayingSteamDeck;

    /// <summary>
    /// Choice lists for the cycling settings. Update fills them, as does InitializeSettings when
    /// they are still null.
    /// </summary>
    private SettingData[]? _scalingSettings;
    private SettingData[]? _shaderQualitySettings;
    private SettingData[]? _screenshakeSettings;
    private SettingData[]? _textSpeedSettings;
    private SettingData[]? _hapticsSetting;

    /// <summary>
    /// The four tabs. Update replaces this with GetTabOptionsMainMenu, and its Index is cast to
    /// OptionsTabs throughout.
    /// </summary>
    private MenuInfo _tabsMenu = new MenuInfo();

    /// <summary>
    /// Fades to palette color 1 over half a second and waits that long. It then queues a transition
    /// to the library's credits world and ends with Wait.Stop.
    /// </summary>
    private IEnumerator<Wait> GoToCredits()
    {
        EffectsServices.FadeIn(World, 0.5f, Palette.Colors[1], 0f, 6);
        yield return Wait.ForSeconds(0.5f);

        RoadLibraryAsset library = LibraryServices.GetRoadLibrary();
        Game.Instance.QueueWorldTransition(library.CreditsWorld);
        yield return Wait.Stop;
    }

    /// <summary>
    /// Keeps fullscreen and language across a preferences reset: both are read first, the
    /// preferences are reset and the language restored. RoadGame.Preferences is then read again,
    /// notified, given its scaling again and given fullscreen back. Input bindings are reset only
    /// outside play.
    /// </summary>
    private void ResetSettings()
    {
        RoadGamePreferences preferences = RoadGame.Preferences;
        bool fullscreen = preferences.Fullscreen;
        LanguageId language = preferences.Language;

        if (!IsPlayingGame)
        {
            RoadInputServices.Reset();
        }

        Game.Data.ResetPreferences();
        Game.Data.ChangeLanguage(language);

        RoadGamePreferences resetPreferences = RoadGame.Preferences;
        resetPreferences.OnPreferencesChanged();
        resetPreferences.SetScalingKind(resetPreferences.Scaling, true);
        resetPreferences.SetFullScreen(fullscreen);

        Game.Input.Consume(106);
    }

    /// <summary>
    /// The tab index is cast straight to OptionsTabs, so this order has to follow that enum.
    /// </summary>
    public MenuInfo GetTabOptionsMainMenu()
    {
        return new MenuInfo(new MenuOption[]
        {
            new MenuOption(RoadGame.Resources.Menu.GeneralTab, true),
            new MenuOption(RoadGame.Resources.Menu.SoundTab, true),
            new MenuOption(RoadGame.Resources.Menu.VideoTab, true),
            new MenuOption(RoadGame.Resources.Menu.GameplayTab, true)
        });
    }

    /// <summary>
    /// A General tab menu with default padding rows at both ends. Unlike Update's list it has no
    /// tab title row and no Reset Inputs row.
    /// </summary>
    public GenericMenuInfo<OptionsData> GetGeneralOptionsMainMenu()
    {
        return new GenericMenuInfo<OptionsData>([
            default,
            new(RoadGame.Resources.Menu.Credits),
            new(RoadGame.Resources.Menu.Language) { Setting = RoadGame.Resources.Menu.CurrentLanguage },
            new(RoadGame.Resources.Menu.SendCrashReports) { Check = RoadGame.Preferences.SendCrashData, Tooltip = RoadGame.Resources.Menu.SendCrashReportsTooltip },
            new(RoadGame.Resources.Menu.ResetSettings),
            default
        ])
        {
            Sounds = LibraryServices.GetUiSoundDatabase().BaseMenu
        };
    }

    /// <summary>
    /// Slider rows for the four volumes, read from the preferences at call time, with padding rows
    /// at both ends.
    /// </summary>
    public GenericMenuInfo<OptionsData> GetSoundOptions()
    {
        RoadGamePreferences preferences = RoadGame.Preferences;

        return new GenericMenuInfo<OptionsData>([
            default,
            new(RoadGame.Resources.Menu.Everything) { Float = preferences.AllVolume },
            new(RoadGame.Resources.Menu.Sound) { Float = preferences.SoundVolume },
            new(RoadGame.Resources.Menu.Music) { Float = preferences.MusicVolume },
            new(RoadGame.Resources.Menu.Voice) { Float = preferences.VoiceVolume },
            default
        ])
        {
            Sounds = LibraryServices.GetUiSoundDatabase().BaseMenu
        };
    }

    /// <summary>
    /// InitializeSettings runs first so the choice arrays exist for ChooseBestSetting. This menu
    /// has no Resolution row.
    /// </summary>
    public GenericMenuInfo<OptionsData> GetVideoOptions()
    {
        RoadGamePreferences preferences = RoadGame.Preferences;
        InitializeSettings();

        return new GenericMenuInfo<OptionsData>([
            default,
            new(RoadGame.Resources.Menu.Fullscreen) { Check = Murder.Game.Preferences.Fullscreen },
            new(RoadGame.Resources.Menu.PixelScaling) { Setting = ChooseBestSetting(_scalingSettings, preferences.Scaling) },
            new(RoadGame.Resources.Menu.ShaderQuality) { Setting = ChooseBestSetting(_shaderQualitySettings, preferences.ShaderQuality) },
            default
        ])
        {
            Sounds = LibraryServices.GetUiSoundDatabase().BaseMenu
        };
    }

    /// <summary>
    /// Also calls InitializeSettings first. The Controls tooltip depends on IsPlayingGame, as in
    /// Update's list.
    /// </summary>
    public GenericMenuInfo<OptionsData> GetGameplayOptions()
    {
        RoadGamePreferences preferences = RoadGame.Preferences;
        InitializeSettings();

        return new GenericMenuInfo<OptionsData>([
            default,
            new(RoadGame.Resources.Menu.Controls) { Tooltip = IsPlayingGame ? "Only available from the <bp>main menu" : null },
            new(RoadGame.Resources.Menu.ScreenShake) { Setting = ChooseBestSetting(_screenshakeSettings, preferences.ScreenShake) },
            new(RoadGame.Resources.Menu.TextSpeed) { Setting = ChooseBestSetting(_textSpeedSettings, preferences.TextSpeed) },
            new(RoadGame.Resources.Menu.Haptics) { Setting = ChooseBestSetting(_hapticsSetting, preferences.Haptics) },
            default
        ])
        {
            Sounds = LibraryServices.GetUiSoundDatabase().BaseMenu
        };
    }

    /// <summary>
    /// Finds current by label, keeping index 0 when it is absent or null, then steps by direction
    /// with wraparound. With 3 entries, index 2 + 1 gives 0 and index 0 - 1 gives 2. Any result
    /// below 0 maps to the last entry, and any result at or past the end maps to the first.
    /// </summary>
    private SettingData ChooseNextSetting(SettingData[] data, string current, int direction)
    {
        int index = 0;
        for (int i = 0; i < data.Length; ++i)
        {
            if ((string)data[i].Label == current)
            {
                index = i;
                break;
            }
        }

        int next = index + direction;
        if (next < 0)
        {
            next = data.Length - 1;
        }
        else if (next >= data.Length)
        {
            next = 0;
        }
        return data[next];
    }

    /// <summary>
    /// Choose the setting name that matches the given value.
    /// </summary>
    private string ChooseBestSetting(SettingData[] data, float value)
    {
        // Exact float equality is used: a stored value must equal one of the entries exactly,
        // otherwise the row shows an empty value.
        foreach (var d in data)
        {
            if (d.Float == value)
            {
                return d.Label;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Same lookup by shader quality, with an empty string when no entry matches.
    /// </summary>
    private string ChooseBestSetting(SettingData[] data, ShaderQuality shader)
    {
        foreach (var d in data)
        {
            if (d.Shader == shader)
            {
                return d.Label;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Same lookup by scaling kind, with an empty string when no entry matches.
    /// </summary>
    private string ChooseBestSetting(SettingData[] data, ScalingKind scaling)
    {
        foreach (var d in data)
        {
            if (d.Scaling == scaling)
            {
                return d.Label;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Fills the five choice arrays once. It returns early when all five are already set, as after
    /// Update has run. MemberNotNull tells the compiler they are non-null afterwards.
    /// </summary>
    [MemberNotNull(nameof(_scalingSettings), nameof(_shaderQualitySettings), nameof(_screenshakeSettings), nameof(_textSpeedSettings), nameof(_hapticsSetting))]
    private void InitializeSettings()
    {
        if (_scalingSettings is not null && _shaderQualitySettings is not null && _screenshakeSettings is not null && _textSpeedSettings is not null && _hapticsSetting is not null)
        {
            return;
        }

        _isPlayingSteamDeck = RoadGame.ThirdPartyManager.IsRunningSteamDeck();

        _scalingSettings = [
            new(RoadGame.Resources.Menu.PixelScalingAuto, ScalingKind.IntegerLarge),
            new(RoadGame.Resources.Menu.PixelScalingSnap, ScalingKind.Snap),
            new(RoadGame.Resources.Menu.PixelScalingLarge, ScalingKind.Letterbox),
            new(RoadGame.Resources.Menu.PixelScaling1x, ScalingKind.Integer1x),
            new(RoadGame.Resources.Menu.PixelScaling2x, ScalingKind.Integer2x),
            new(RoadGame.Resources.Menu.PixelScaling3x, ScalingKind.Integer3x)
        ];

        _shaderQualitySettings = [
            new(RoadGame.Resources.Menu.ShaderQualityHigh, ShaderQuality.High),
            new(RoadGame.Resources.Menu.ShaderQualityLow, ShaderQuality.Cheaper)
        ];

        _screenshakeSettings = [
            new(RoadGame.Resources.Menu.ScreenShakeOn, 1f),
            new(RoadGame.Resources.Menu.ScreenShakeOff, 0f),
            new(RoadGame.Resources.Menu.ScreenShakeReduced, .25f)
        ];

        _textSpeedSettings = [
            new(RoadGame.Resources.Menu.TextSpeedRegular, 1f),
            new(RoadGame.Resources.Menu.TextSpeedFast, .9f),
            new(RoadGame.Resources.Menu.TextSpeedTldr, .5f)
        ];

        _hapticsSetting = [
            new(RoadGame.Resources.Menu.HapticsOn, 1.0f),
            new(RoadGame.Resources.Menu.HapticsOff, 0f),
            new(RoadGame.Resources.Menu.HapticsLow, .5f),
            new(RoadGame.Resources.Menu.HapticsHigh, 2f)
        ];
    }

    /// <summary>
    /// Adds 0.05 per unit of direction, clamps to 0..1 and rounds to two decimals so repeated steps
    /// don't pile up float error. For example, 0.3 with -1 gives 0.25, and 1 with +1 stays 1.
    /// </summary>
    internal static float StepVolume(float value, int direction)
    {
        value += direction * .05f;
        value = Math.Clamp(value, 0, 1);
        return float.Round(value, 2);
    }
}
