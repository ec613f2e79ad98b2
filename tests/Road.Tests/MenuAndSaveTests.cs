using Bang;
using Bang.Entities;
using Murder;
using Murder.Assets.Localization;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Data;
using Road.Services;
using Xunit;

namespace Road.Tests;

[Collection("Game")]
public class MenuAndSaveTests
{
    private static Guid WorldShown => Game.Instance.ActiveScene!.World!.Guid();

    [Fact]
    public void NewGameOpensTheApartmentWhereThePlayerWalksWithTheMovementKeys()
    {
        Play.Run(Play.NewGame + "hold D 30\nhold S 20\n");

        Assert.Equal(LibraryServices.GetRoadLibrary().ApartmentWorld, WorldShown);
        System.Numerics.Vector2 position = Game.Instance.ActiveScene!.World!.GetUniqueEntityPlayer().GetGlobalPosition();
        Assert.True(position.X > 20 && position.Y > 10, $"player at {position}");
    }

    [Fact]
    public void EscOpensThePauseMenuItsTabsDrawAndSystemExitGoesBackToTheMainMenu()
    {
        string printed = Play.Run(Play.NewGame +
            "Escape\nwait 30\nRight\nwait 30\nRight\nwait 30\n" +  // open: inventory, status, system
            "Escape\nwait 30\n/money 5\n" +                         // closed: the world runs again
            "Escape\nwait 30\nLeft\nwait 30\nDown Down Enter\nwait 30\nDown Enter\nwait 120\n");
        List<string[]> screens = Play.Screens(printed);

        int inventory = screens.FindIndex(s => s.Contains("Backpack"));
        int status = screens.FindIndex(inventory, s => s.Contains("Status") && s.Contains("No buffs"));
        int system = screens.FindIndex(status, s => s.Contains("Settings") && s.Contains("Resume") && s.Contains("Bank Account: $10"));
        int closed = screens.FindIndex(system, s => !s.Contains("Resume"));
        Assert.True(inventory >= 0 && status > inventory && system > status && closed > system);
        Assert.Contains("[/money] Added $5. Total is 15", printed);
        Assert.Contains(screens.Skip(closed), s => s.Contains("Exit the game") && s.Contains("Go back"));
        Assert.Equal(LibraryServices.GetRoadLibrary().DemoAssets.MainMenu, WorldShown);
    }

    [Fact]
    public void ExitFromTheMainMenuEndsTheGame()
    {
        Play.Run("wait 300\nEnter\nwait 60\nDown Down Enter\nwait 100000\n");
        Assert.True(Game.Instance.FrameCount < 1000);
    }

    [Fact]
    public void OptionsChangedFromTheMainMenuAndThePauseMenuAreReadBackAtTheNextStart()
    {
        string folder = Play.NewFolder();
        // Main menu > Options: the language; then a new game, Esc > System > Options: crash reports.
        Play.Run("wait 300\nEnter\nwait 60\nDown Enter\nwait 60\nDown Down Enter\nwait 10\nEscape\nwait 60\nEnter\nwait 60\nEnter\nwait 60\nEnter\nwait 120\n" +
            "Escape\nwait 30\nLeft\nwait 30\nDown Enter\nwait 30\nDown Down Down Enter\nwait 10\n", folder);
        Assert.True(File.Exists(Path.Join(folder, "Neverway", "preferences.json")));

        Play.Run("wait 1\n", folder);
        RoadGamePreferences read = RoadGame.Preferences;
        Assert.Equal(Game.Data.PickLanguage(LanguageId.English, 1), read.Language);
        Assert.False(read.SendCrashData);
    }
}
