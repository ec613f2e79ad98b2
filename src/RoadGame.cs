/*
 * Defines the game for the Murder engine: it supplies factories for saves, profiles, preferences,
 * sound, the render context and the preload screen, plus hooks for setup, content loading,
 * per-frame update and close. The static accessors downcast the engine's shared profile, tracker
 * and preferences to the Road types these factories create, so they rely on those factories
 * staying in place. Third-party services live in one static ThirdPartyManager that is initialized,
 * updated each frame and exited through these hooks.
 */
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Murder;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Assets.Save;
using Murder.Serialization;
using Murder.Services;
using Murder.Core;
using Murder.Core.Graphics;
using System.Collections.Immutable;
using System.Runtime.InteropServices;
using System.Text.Json;
using Steamworks;
using Road.ThirdParty;
using System.Linq;
using Road.Core.Graphics;
using Road.Core;
using Road.Core.Sounds;
using Murder.Save;
using Murder.Data;
using Murder.Diagnostics;
using Murder.Core.Sounds;
using Murder.Utilities;
using Road.Assets;
using Road.Assets.Save;
using Road.Data;
using Murder.Core.Input;
using Road.Components;
using Road.Services;
using Road.Core.Input;

namespace Road;

public class RoadGame : IMurderGame, IShaderProvider
{
    /// <summary>
    /// Cached on the first read of Resources and kept for the life of the process.
    /// </summary>
    private static UiLocalizationResourcesAsset? _resources = null;
    private static RenderContextSharedData? _renderContextSharedData = null;

    /// <summary>
    /// While true, CanSave is false and ThirdPartyManager refuses achievements.
    /// </summary>
    public static readonly bool DEMO = true;
    public static readonly string VERSION = "DEMO-1.0";
        
    public JsonSerializerOptions Options => NeverwaySerializerOptionsExtensions.Options;
    public ComponentsLookup ComponentsLookup => new NeverwayComponentsLookup();

    public WorldProcessor CreateWorldProcessor() => new NeverwayWorldProcessor();

    public static RoadGameProfile Profile => (RoadGameProfile)Game.Profile;

    public static RoadSaveDataTracker SaveTracker => (RoadSaveDataTracker)Game.Data.Tracker;
    public static RoadGamePreferences Preferences => (RoadGamePreferences)Game.Preferences;

    /// <summary>
    /// Applies a change to the preferences, then applies and writes them.
    /// </summary>
    public static void ChangePreferences(Action<RoadGamePreferences> change)
    {
        change(Preferences);
        Preferences.OnPreferencesChanged();
    }

    public bool CanSave => !DEMO;

    public bool HasCursor => false;

    public static SoundDatabaseAsset Sounds => LibraryServices.GetSoundDatabase();
    public static UiLocalizationResourcesAsset Resources => _resources ??= LibraryServices.GetUiLocalizationResources();

    public static RenderContextSharedData RenderContextSharedData => _renderContextSharedData ??= new();

    public string Name => "Road";
    public string SaveName => "Neverway";
    public float Version => 14.0f;

    public int GameWidth => 640;
    public int GameHeight => 360;
    public float Scale => 3;
    public string FeedbackUrl => "https://reports.example/";

    private static readonly ThirdPartyManager _thirdPartyManager = new();
    public static ThirdPartyManager ThirdPartyManager => _thirdPartyManager;

    /// <summary>
    /// A new FakeLoadingWorld per call, so each preload starts its own video.
    /// </summary>
    public IPreloadGame TryCreatePreload()
    {
        return new FakeLoadingWorld();
    }

    public void Initialize()
    {
        // Initialize the palette
        Game.Data.CurrentPalette = ImmutableCollectionsMarshal.AsImmutableArray(Palette.Colors.ToArray());

        // A button shortcuts
        {
            // Skip cutscenes
            Game.Input.RegisterButton(InputButtons.Skip, Buttons.Y);
            Game.Input.RegisterButton(InputButtons.Skip, Buttons.X);

            // Submit
            Game.Input.RegisterButton(InputButtons.Submit, Keys.Enter);
            // Start is registered for Submit, Cancel and Erase alike.
            Game.Input.RegisterButton(InputButtons.Submit, Buttons.Start);

            // Cancel
            Game.Input.RegisterButton(InputButtons.Cancel, Keys.Escape, Keys.P);
            Game.Input.RegisterButton(InputButtons.Cancel, Buttons.Start);
            // Only Cancel gets flicker protection, with a 0.2 second window.
            Game.Input.RegisterFlickerProtection(InputButtons.Cancel, 0.2f);

            // Erase
            Game.Input.RegisterButton(InputButtons.Erase, Keys.Back, Keys.Escape, Keys.O);
            Game.Input.RegisterButton(InputButtons.Erase, Buttons.Start);

            // Open panel
            Game.Input.RegisterButton(InputButtons.Cancel, Keys.Escape, Keys.Tab, Keys.I);

            // Open third menu
            Game.Input.RegisterButton(InputButtons.OpenThirdMenu, Buttons.Back);
        }

        _thirdPartyManager.Initialize();
    }

    public Task LoadContentAsync()
    {
        // Applies stored preferences synchronously; nothing runs asynchronously, so an already
        // completed task is returned.
        Preferences.OnPreferencesChangedImpl();

        return Task.CompletedTask;
    }

    public void OnUpdate()
    {
        // Steam callbacks are pumped every frame before the fullscreen shortcut is checked.
        _thirdPartyManager.Update();

        CheckFullScreen();
    }

    private void CheckFullScreen()
    {
        // F11 or Alt+Enter toggles fullscreen; all input is consumed first.
        if (Game.Input.Shortcut(Keys.F11)
            || Game.Input.Shortcut(new Chord(Keys.Enter, Keys.LeftAlt)))
        {
            Game.Input.ConsumeAll();
            
            Game.Instance.Fullscreen = !Game.Instance.Fullscreen;
        }
    }

    public void OnClose()
    {
        _thirdPartyManager.Exit();
    }

    public SaveDataTracker CreateSaveTracker() => new RoadSaveDataTracker();
    /// <summary>
    /// Each new save records the current Version, 14.0.
    /// </summary>
    public SaveData CreateSaveData(int slot) => new RoadSaveData(slot, Version);

    public GameProfile CreateGameProfile() => new RoadGameProfile();

    

    public GamePreferences CreateGamePreferences() => new RoadGamePreferences();

    public ISoundPlayer CreateSoundPlayer() => new RoadSoundPlayer();

    public int GetDefaultFont() => GetLocalizedFont((int)TrueTypeFont.Normal);

    /// <summary>
    /// Maps a font index to the font for the current localization: for language ids 2 and 3,
    /// Normal, NovelPanelItalic and NovelPanelSecondary are swapped for their per-language fonts,
    /// and other indices pass through. Outside those two ids NovelPanelSecondary falls back to
    /// Normal, so with id 3 it gives NovelCjkSecondary while with any id other than 2 or 3 it gives
    /// Normal.
    /// </summary>
    public int GetLocalizedFont(int index)
    {
        if (Game.Data.CurrentLocalization.Id == (Murder.Assets.Localization.LanguageId)2)
        {
            if (index == (int)TrueTypeFont.Normal) { return (int)TrueTypeFont.NovelLatinEs; }
            else if (index == (int)TrueTypeFont.NovelPanelItalic) { return (int)TrueTypeFont.NovelLatinEsItalic; }
            else if (index == (int)TrueTypeFont.NovelPanelSecondary) { return (int)TrueTypeFont.NovelLatinEs; }
        }
        else if (Game.Data.CurrentLocalization.Id == (Murder.Assets.Localization.LanguageId)3)
        {
            if (index == (int)TrueTypeFont.Normal) { return (int)TrueTypeFont.NovelCjk; }
            else if (index == (int)TrueTypeFont.NovelPanelItalic) { return (int)TrueTypeFont.NovelCjkItalic; }
            else if (index == (int)TrueTypeFont.NovelPanelSecondary) { return (int)TrueTypeFont.NovelCjkSecondary; }
        }

        if (index == (int)TrueTypeFont.NovelPanelSecondary) { return (int)TrueTypeFont.Normal; }

        return index;
    }

    public void OnFatalException(Exception ex)
    {
        // A crash report is sent only when preferences can be fetched as Road preferences and
        // SendCrashData is on; the send is awaited synchronously, so it finishes before this
        // handler returns.
        if (Game.Data.TryFetchPreferences() is not RoadGamePreferences preferences)
        {
            return;
        }

        if (!preferences!.SendCrashData)
        {
            return;
        }

        RoadFeedbackServices.SendCrashReportAsync(ex, preferences).GetAwaiter().GetResult();
    }

    public RenderContext CreateRenderContext(GraphicsDevice graphicsDevice, Camera2D camera, RenderContextFlags settings)
    {
        return new RoadRenderContext(graphicsDevice, camera, settings);
    }

    public void OnAfterContentLoaded()
    {
        // Preloads every palette*.png under the packed images folder by its path without
        // extension, e.g. palette_night.png is fetched as images/palette_night.
        foreach (var b in Directory.EnumerateFiles(Path.Join(Game.Data.PackedBinDirectoryPath, "images")))
        {
            string name = Path.GetFileName(b);
            if (name.StartsWith("palette") && name.EndsWith(".png"))
            {
                string nameWithoutExtension = Path.GetFileNameWithoutExtension(b);
                Game.Data.FetchTexture(Path.Join("images", nameWithoutExtension));
            }
        }

        // Input bindings from preferences are loaded after content, then submit, cancel and axis
        // layouts are registered from the swap, mouse-submit and keyboard template settings.
        Game.Input.LoadFromPreferences(Game.Data.Preferences);
        RoadInputServices.RegisterSubmitAndCancel(Preferences.SwapSubmit, Preferences.UseMouseSubmit);
        RoadInputServices.RegisterAxis(Preferences.KeyboardTemplate);
    }

    /// <summary>
    /// A new array is built on every read.
    /// </summary>
    public string[] Shaders => new[] 
    {
        "fixed_palette",
        "threshold",
        "ripple",
        "glitch",
        "noise",
        "vignette",
        "mask",
        "posterize",
        "silhouette",
        "solid_fade",
        "rain",
        "filter",
        "swirl",
        "blur"
    };

    public static bool RecordingMode = false;

    private static bool _showUnlockedOnMainMenu = false;

    /// <summary>
    /// Sets the main-menu flag only when the save tracker exists and the demo is unlocked, and
    /// returns whether it was set.
    /// </summary>
    public static bool SetShowUnlockedDemoOnMainMenu(bool show)
    {
        if (SaveTracker is null || !SaveTracker!.UnlockedDemo)
        {
            return false;
        }

        _showUnlockedOnMainMenu = show;
        return true;
    }

    /// <summary>
    /// One-shot read: returns true once after the flag is set and clears it, so later calls return
    /// false until it is set again.
    /// </summary>
    public static bool ConsumeShowUnlockedDemoOnMainMenu()
    {
        if (!_showUnlockedOnMainMenu)
        {
            return false;
        }

        _showUnlockedOnMainMenu = false;
        return true;
    }
}
