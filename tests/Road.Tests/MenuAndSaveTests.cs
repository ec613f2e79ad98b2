using Bang;
using Bang.Entities;
using Murder;
using Murder.Assets;
using Murder.Assets.Localization;
using Murder.Assets.Save;
using Murder.Core;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Core.Input;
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
        // The sign gives a to-do. The tab keys change tabs; Escape in the Tasks' to-do list only leaves the list.
        string printed = Play.Run(Play.NewGame + DialogueTests.ReadSign +
            "Escape\nwait 30\nPageDown\nwait 30\nEnter\nwait 30\n" +        // open: inventory, tasks, its to-do list
            "Escape\nwait 30\nPageDown\nwait 30\nPageDown\nwait 30\n" +     // back to the tasks: status, system
            "Escape\nwait 30\n/money 5\n" +                                  // closed: the world runs again
            "Escape\nwait 30\nPageUp\nwait 30\nDown Down Enter\nwait 30\nDown Enter\nwait 120\n");
        List<string[]> screens = Play.Screens(printed);

        int inventory = screens.FindIndex(s => s.Contains("Backpack"));
        int tasks = screens.FindIndex(inventory, s => s.Contains("Tasks") && s.Contains("Say hi to Edgar"));
        int status = screens.FindIndex(tasks, s => s.Contains("Status") && s.Contains("No buffs"));
        int system = screens.FindIndex(status, s => s.Contains("Settings") && s.Contains("Resume") && s.Contains("Bank Account: $10"));
        int closed = screens.FindIndex(system, s => !s.Contains("Resume"));
        Assert.True(inventory >= 0 && tasks > inventory && status > tasks && system > status && closed > system);
        Assert.Contains("[/money] Added $5. Total is 15", printed);
        Assert.Contains(screens.Skip(closed), s => s.Contains("Exit the game") && s.Contains("Go back"));
        Assert.Equal(LibraryServices.GetRoadLibrary().DemoAssets.MainMenu, WorldShown);
    }

    [Fact]
    public void TheDemosUnlockIsReadAtTheNextStartWhichOpensTheTrainingAndNoSaveIsWritten()
    {
        // The first night in bed ends the demo; the next start (same save folder) offers the second card: Right, Enter.
        string folder = Play.NewFolder();
        Assert.Contains("[screen] Training unlocked", Play.Run(Play.NewGame + "/time 0.9\nhold D 272\nwait 20\nE\nwait 90\nEnter\nwait 30\nEnter\nwait 400\nEnter\nwait 900\n", folder));
        string printed = Play.Run("wait 300\nEnter\nwait 60\nEnter\nwait 60\nRight\nwait 10\nEnter\nwait 300\n", folder);

        Assert.Contains(Play.Screens(printed), s => s.Contains("A Cheetah Cross <Simulation>"));
        Assert.Equal(LibraryServices.GetRoadLibrary().VrTrainingWorld, WorldShown);
        Assert.Equal([Path.Join(folder, "Neverway", "tracker.json")], Directory.GetFiles(folder, "*", SearchOption.AllDirectories));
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
        const string options = "Down Enter\nwait 60\n", close = "Escape\nwait 60\n";
        // Main menu > Options: the credits (General tab; their next page, then Escape goes back to the main menu), the
        // language, all volume (Sound tab), full screen (Display tab), text speed (Gameplay tab); then a new game,
        // Esc > System > Options: crash reports. Left and Right change the tab where the options open; Down goes down the
        // rows as they are shown, from the tab's title, and Enter or Left/Right act on the row reached.
        string printed = Play.Run("wait 300\nEnter\nwait 60\n" + options + "Down Down Enter\nwait 600\nRight\nwait 300\nEscape\nwait 200\n" +
            options + "Down Down Down Enter\nwait 10\n" + close +
            options + "Right\nwait 5\nDown Down\nLeft\nwait 10\n" + close +
            options + "Right\nwait 5\nRight\nwait 5\nDown Down\nRight\nwait 10\n" + close +
            options + "Left\nwait 5\nDown Down Down Down\nRight\nwait 10\n" + close +
            "Enter\nwait 60\nEnter\nwait 120\nEscape\nwait 30\nPageUp\nwait 30\n" + options + "Down Down Down Down Enter\nwait 10\n", folder);
        Assert.True(File.Exists(Path.Join(folder, "Neverway", "preferences.json")));
        // The options show their tabs, then each row with its value beside it.
        string[] shown = Play.Screens(printed).Select(screen => string.Join("\n", screen)).ToArray();
        Assert.Contains(shown, s => s.Contains("General\nAudio\nDisplay\nGameplay\nGeneral\nCredits\nLanguage"));
        Assert.Contains(shown, s => s.Contains("Audio\nEverything\n95\nSound\n100"));
        Assert.Contains(shown, s => s.Contains("Screen shake\nNormal\nText speed\nFast\nHaptic feedback\nOn"));
        Assert.Contains(shown, s => s.Contains("Send bug reports\nOff\nReset settings") && s.Contains("Bank Account"));
        int credits = printed.IndexOf("[log] World 'Credits' created");
        Assert.True(credits >= 0 && printed.IndexOf("[log] World 'MainMenu' created", credits) > credits);
        Assert.Contains(shown, s => s.Contains("A game by\nThe Road team\neverything"));
        Assert.Contains(shown, s => s.Contains("Chinese") && s.Contains("Fonts") && !s.Contains("A game by"));

        Play.Run("wait 1\n", folder);
        RoadGamePreferences read = RoadGame.Preferences;
        Assert.Equal(Game.Data.PickLanguage(LanguageId.English, 1), read.Language);
        Assert.Equal(0.95f, read.AllVolume);
        Assert.True(read.Fullscreen);
        Assert.Equal(0.9f, read.TextSpeed);
        Assert.False(read.SendCrashData);
    }

    [Fact]
    public void ResetSettingsPutsTheOptionsBackButKeepsTheLanguage()
    {
        string folder = Play.NewFolder();
        // Main menu > Options, General tab: the language, crash reports off, then Reset settings.
        Play.Run("wait 300\nEnter\nwait 60\nDown Enter\nwait 60\nDown Down Down Enter\nwait 10\nDown Enter\nwait 10\n" +
            "Down Down Enter\nwait 60\n", folder);

        Play.Run("wait 1\n", folder);
        Assert.Equal(Game.Data.PickLanguage(LanguageId.English, 1), RoadGame.Preferences.Language);
        Assert.True(RoadGame.Preferences.SendCrashData);
    }

    [Fact]
    public void ChangeToInTheControlsScreenReplacesTheKeyAndTheNewKeyIsKeptAtTheNextStart()
    {
        string folder = Play.NewFolder();
        // Main menu > Options > Gameplay > Controls; Interact (the first action) > "Change to...", then K.
        Play.Run("wait 300\nEnter\nwait 60\nDown Enter\nwait 60\nLeft\nwait 5\nDown Down\nEnter\nwait 60\n" +
            "Enter\nwait 30\nEnter\nwait 30\nK\nwait 30\n", folder);

        Play.Run("wait 1\n", folder);
        Assert.Equal(["Keyboard:K"], Game.Input.GetOrCreateButton(InputButtons.Interact).Buttons.Select(b => b.ToString()));
    }

    [Fact]
    public void TheKeyboardLayoutChosenInTheControlsScreenIsTheOneKeptAtTheNextStart()
    {
        string folder = Play.NewFolder();
        // Main menu > Options > Gameplay > Controls > Keyboard layout... (above Go back), then Colemac.
        Play.Run("wait 300\nEnter\nwait 60\nDown Enter\nwait 60\nLeft\nwait 5\nDown Down\nEnter\nwait 60\n" +
            "Up Up Enter\nwait 30\nDown Down Enter\nwait 30\n", folder);

        Play.Run("wait 1\n", folder);
        Assert.Equal(Murder.Assets.Input.KeyboardTemplate.Colemac, RoadGame.Preferences.KeyboardTemplate);
    }

    [Fact]
    public void AWorldSavedBehindTheDemoGateIsLoadedBackAfterARestart()
    {
        string folder = Play.NewFolder();
        Play.Run(Play.NewGame + "/money 40\nhold D 30\n", folder);
        Assert.False(Game.CanSave);

        // The demo never writes saves: the test writes what the save path would (the world kept in the save, then the
        // save and its worlds in its slot's folder).
        Game.Data.SaveWorld((MonoWorld)Game.Instance.ActiveScene!.World!);
        RoadSaveData save = SaveServices.GetOrCreateSave();
        string slot = SaveDataInfo.GetFullPackedSaveDirectory(save.SaveSlot, null);
        Game.Data.FileManager.SaveSerialized(save, Path.Join(slot, "save.json"));
        foreach (Guid saved in save.SavedWorlds.Values)
            Game.Data.FileManager.SaveSerialized(Game.Data.GetAsset<WorldAsset>(saved), Path.Join(slot, "worlds", $"{saved}.json"));

        // A new game (same save folder) loads that save and goes to its world, as the slots menu does.
        using Game game = new(new RoadGame());
        game.Begin();
        Game.Instance.QueueWorldTransition(MurderSaveServices.LoadSaveAndFetchTargetWorld(save.SaveSlot)!.Value);
        for (int i = 0; i < 5; i++) game.Step();

        Assert.Equal(LibraryServices.GetRoadLibrary().ApartmentWorld, WorldShown);
        Assert.Equal(50, SaveServices.GetOrCreateSave().GoldPoints);
        Entity player = Game.Instance.ActiveScene!.World!.GetUniqueEntityPlayer();
        Assert.NotNull(player.TryFetchChild("Health"));
    }
}
