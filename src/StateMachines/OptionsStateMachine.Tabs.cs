using Murder;
using Murder.Assets;
using SDL2;

namespace Road.StateMachines;

public partial class OptionsStateMachine
{
    /// <summary>
    /// The tabs, in the order GetTabOptionsMainMenu lists them.
    /// </summary>
    private enum OptionsTabs
    {
        General,
        SoundTab,
        VideoTab,
        GameplayTab
    }

    /// <summary>
    /// Rows of the General tab, by their place in the tab list (the title row is 0).
    /// </summary>
    private enum GeneralOptions
    {
        Credits = 1,
        Language = 2,
        SendCrashReports = 3,
        ResetInputs = 4,
        ResetSettings = 5
    }

    /// <summary>
    /// Rows of the Video tab; the Resolution row is matched by its label instead.
    /// </summary>
    private enum VideoOptions
    {
        Fullscreen = 1,
        PixelScaling = 2,
        ShaderQuality = 3
    }

    /// <summary>
    /// Rows of the Gameplay tab.
    /// </summary>
    private enum GameplayOptions
    {
        Controls = 1,
        ScreenShake = 2,
        TextSpeed = 3,
        Haptics = 4,
        CoopAssistMode = 5
    }

    /// <summary>
    /// A screen size, written as "WIDTHxHEIGHT" in the preferences and on the Resolution row.
    /// </summary>
    private readonly struct ResolutionData
    {
        public readonly int Width;
        public readonly int Height;

        public ResolutionData(int width, int height)
        {
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Reads an SDL display mode (taken as object so the SDL binding stays out of signatures).
        /// </summary>
        public static bool TryParse(object displayMode, out ResolutionData resolution)
        {
            resolution = displayMode is SDL.SDL_DisplayMode mode ? new(mode.w, mode.h) : default;
            return resolution.Width > 0 && resolution.Height > 0;
        }

        public override string ToString() => $"{Width}x{Height}";
    }

    /// <summary>
    /// The distinct fullscreen sizes the display offers, smallest first.
    /// </summary>
    private SettingData[] GetFullscreenResolutions()
    {
        var modes = new List<ResolutionData>();
        for (int i = 0; i < SDL.SDL_GetNumDisplayModes(0); i++)
        {
            if (SDL.SDL_GetDisplayMode(0, i, out SDL.SDL_DisplayMode mode) == 0 && ResolutionData.TryParse(mode, out ResolutionData resolution))
            {
                modes.Add(resolution);
            }
        }

        return modes.OrderBy(mode => mode.Width).ThenBy(mode => mode.Height)
            .Select(mode => mode.ToString())
            .Distinct()
            .Select(label => new SettingData(new LocalizedString(label), 0f))
            .ToArray();
    }

    /// <summary>
    /// Loads the rows of the tab the menu is on from the saved preferences, so Update starts from
    /// what was saved and has rows to compare against.
    /// </summary>
    private void LoadSave()
    {
        _optionsMenu = (OptionsTabs)_tabsMenu.Index switch
        {
            OptionsTabs.SoundTab => GetSoundOptions(),
            OptionsTabs.VideoTab => GetVideoOptions(),
            OptionsTabs.GameplayTab => GetGameplayOptions(),
            _ => GetGeneralOptionsMainMenu()
        };
    }

    /// <summary>
    /// Writes the preferences after an option changed.
    /// </summary>
    private void SaveData()
    {
        Game.Data.SavePreferences();
    }
}
