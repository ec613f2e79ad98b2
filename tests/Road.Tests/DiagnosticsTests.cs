/*
 * Runs the game from scripted input through Play.Run and checks the text it prints, the save it
 * leaves and the active scene's render state. The checks cover the debug commands, the crash and
 * save reports, FMOD audio events and the journey log. Each script is a series of input lines
 * (keys, holds, waits, slash commands), usually added after Play.NewGame. Assertions then read the
 * save and scene that the last run left behind. The crash test sets ROAD_REPORTS only while it
 * runs.
 */
using System.Reflection;
using Murder;
using Murder.Diagnostics;
using Road.Assets;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using Xunit;

namespace Road.Tests;

/// <summary>
/// xUnit does not run classes in the same collection in parallel, so these tests never share the
/// game instance at the same moment.
/// </summary>
[Collection("Game")]
public class DiagnosticsTests
{
    [Fact]
    public void EveryCommandAnswersInTheApartment()
    {
        const string commands = """
            /list
            /anim idle 1
            /learn all
            /sword
            /quest edgar 2
            /kill
            /raintomorrow
            /money 100
            /mortgage 10
            /gems 5
            /hurt 1
            /godmode
            /level 2
            /save
            /blackboard SaidHiEdgar true
            /time 0.5
            /skip
            /end
            /day 3
            /stamina 0.5
            /pause
            /heal 10
            /grow 2
            /meet all
            /know all
            /job edgar
            /birthdays
            /barducwin
            /barduclose
            /barducdraw
            /suicide
            wait 30
            /glitch 0.5
            /noise 1
            /rain 0.6
            wait 10
            """;
        string printed = Play.Run(Play.NewGame + commands + "\n");

        // Overloads share a name, so Distinct counts each command once. Any command added without
        // a matching script line fails the count or the prefix check below.
        string[] names = typeof(Commands).GetMethods().Where(m => m.GetCustomAttribute<CommandAttribute>() is not null)
            .Select(m => m.Name.ToLowerInvariant()).Distinct().ToArray();
        Assert.Equal(34, names.Length);
        Assert.All(names, name => Assert.Contains($"[/{name}] ", printed));

        Assert.Contains("VillageMusicPlaying: True", printed);
        // A total of 110 after adding 100 means a new game starts with 10, while the mortgage
        // starts at 0.
        Assert.Contains("[/money] Added $100. Total is 110", printed);
        Assert.Contains("[/mortgage] Added $10. Total is 10", printed);
        Assert.Contains("[/barducwin] No barduc game found!", printed);
        RoadSaveData save = SaveServices.GetOrCreateSave();
        // The three values come from /day 3, /blackboard SaidHiEdgar true and /sword, compared
        // together as one tuple.
        Assert.Equal((3, true, 1), (save.Time.Day, save.GameplayBlackboard.SaidHiEdgar, save.GetItemQuantity(LibraryServices.GetRoadLibrary().Sword)));

        var render = (RoadRenderContext)Game.Instance.ActiveScene!.RenderContext!;
        // Noise reads as true after /noise 1, while Glitch and Rain keep the floats they were
        // given.
        Assert.Equal((0.5f, true, 0.6f), (render.Glitch, render.Noise, render.Rain));
    }

    [Fact]
    public void ACrashAndTheHeldF9SaveReportReachTheReportServer()
    {
        string reports = Play.NewFolder();
        Environment.SetEnvironmentVariable("ROAD_REPORTS", reports);
        try
        {
            // On the main menu there is no save to list, and no player to give the sword to: the game throws, and
            // Program.Main's catch reports it.
            Exception crash = Assert.ThrowsAny<Exception>(() => Play.Run("wait 300\n/list\n/sword\n"));
            GameLogger.SpewException(crash);
            Game.Instance.OnUnhandledException(crash);
            // Exactly one crash report must exist. It has to name the exception's type and the
            // component the failed /sword needed.
            string report = File.ReadAllText(Assert.Single(Directory.GetFiles(reports, "*-crash.json")));
            Assert.Contains(crash.GetType().FullName!, report);
            Assert.Contains("PlayerComponent", report);

            // Holding F9 writes a second report, a save report. A new game's save shows day 1 as
            // Monday.
            Play.Run(Play.NewGame + "hold F9 200\nwait 30\n");
            Assert.Contains("Day: 1(Monday)", File.ReadAllText(Assert.Single(Directory.GetFiles(reports, "*-save.json"))));
        }
        finally
        {
            // The variable is cleared even when an assertion fails, so later runs in the
            // collection write no reports.
            Environment.SetEnvironmentVariable("ROAD_REPORTS", null);
        }
    }

    [Fact]
    public void MenuSoundsMusicAndTheVolumeReachFmod()
    {
        string folder = Play.NewFolder();
        Directory.CreateDirectory(Path.Join(folder, "Neverway"));
        // A music volume of 0.5 in the saved preferences makes the first VCA log line read 0.5, so
        // the reset's move to 1 shows up.
        File.WriteAllText(Path.Join(folder, "Neverway", "preferences.json"), """{ "MusicVolume": 0.5 }""");

        // Options, down to "Reset settings" (past the tab's title, Credits, Language, Send bug reports and Reset
        // inputs), which resets the music volume.
        const string reset = "Down\nwait 5\nDown\nwait 5\nDown\nwait 5\nDown\nwait 5\nDown\nwait 5\nDown\nwait 5\nEnter\nwait 30\n";
        string[] fmod = Fmod(Play.Run("wait 300\nEnter\nwait 60\nDown\nwait 10\nEnter\nwait 60\n" + reset, folder));
        int start = Array.IndexOf(fmod, "[log] FMOD: vca volume set vca:/Music = 0.5");
        int music = Array.IndexOf(fmod, "[log] FMOD: event started event:/Music/MainMenu");
        int logo = Array.IndexOf(fmod, "[log] FMOD: event started event:/UI/MainMenu/LogoClick");
        int moved = Array.IndexOf(fmod, "[log] FMOD: event started event:/UI/Menu/Submit");
        int reseted = Array.IndexOf(fmod, "[log] FMOD: vca volume set vca:/Music = 1");
        // Each index must be greater than the one before it. A missing line gives -1: if the music
        // line were missing, start < -1 would fail. On failure the message lists every FMOD line.
        Assert.True(0 <= start && start < music && music < logo && logo < moved && moved < reseted, string.Join('\n', fmod));
    }

    [Fact]
    public void TheApartmentsMusicPlaysOnThroughThePauseMenuAndATalkAndFadesOutAsThePlayerLeaves()
    {
        // The pause menu opened and closed, the sign read, then the path on the apartment's west edge.
        string printed = Play.Run(Play.NewGame + "Escape\nwait 30\nEscape\nwait 30\n" + DialogueTests.ReadSign + "hold S 20\nhold A 390\nwait 200\n");
        Assert.Contains(Play.Screens(printed), s => s.Contains("Backpack"));
        Assert.Contains("[screen] The village is to the north.", printed);
        // Cutting each line at " created" drops the world line's details. The expected result is
        // one start, one fading stop and then Outskirts, so the pause menu and the sign never
        // restarted the music.
        string[] log = printed.Split('\n').Where(l => l.Contains("event:/Music/Apartment") || l.StartsWith("[log] World 'Outskirts'")).Select(l => l.Split(" created")[0]).ToArray();
        Assert.Equal(["[log] FMOD: event started event:/Music/Apartment", "[log] FMOD: event stopped event:/Music/Apartment (ALLOWFADEOUT)", "[log] World 'Outskirts'"], log);
    }

    [Fact]
    public void WithTheProfileRecordingTheJourneyTheSaveWritesItsLog()
    {
        string printed = Play.Run(new RecordingJourney(Play.NewGame + "hold D 120\n/learn all\nhold A 60\n"));
        Assert.Contains("[log] Journey log: Learn, Plank", printed);

        RoadSaveData save = SaveServices.GetOrCreateSave();
        string folder = Play.NewFolder();
        save.SerializeLoggerAsync(folder).AsTask().Wait();
        string journey = File.ReadAllText(Path.Join(folder, $"{save.SaveSlot}", "journey.log"));

        // A position each second of play (the playtime tracker's), the learnt recipes among them.
        Assert.InRange(save.UnscaledPlaytime.TotalSeconds, 3, 5);
        // Splitting on the marker gives one more piece than there are matches, so subtracting one
        // counts the position entries: 2 to 5 for 3 to 5 seconds of play.
        Assert.InRange(journey.Split("\"Kind\":\"Position\"").Length - 1, 2, 5);
        Assert.Contains("\"Kind\":\"Learn\",\"At\":", journey);
        Assert.Contains("\"Description\":\"Plank\"", journey);
        Assert.Contains("\"Name\":\"Apartment\"", journey);
    }

    /// <summary>
    /// Keeps only FMOD log lines, in printed order.
    /// </summary>
    private static string[] Fmod(string printed) => printed.Split('\n').Where(l => l.StartsWith("[log] FMOD: ")).ToArray();

    /// <summary>
    /// The script, read once the game has its profile, which it then sets to record the journey (the shipped
    /// profile doesn't: in the demo nothing saves it).
    /// </summary>
    private sealed class RecordingJourney(string script) : StringReader(script)
    {
        public override string? ReadLine()
        {
            // Blocks every read until the profile exists, so no script line runs before recording
            // is switched on. The field is set again on each read.
            SpinWait.SpinUntil(() => Game.Profile is not null);
            typeof(RoadGameProfile).GetField(nameof(RoadGameProfile.RecordJourney))!.SetValue(RoadGame.Profile, true);
            return base.ReadLine();
        }
    }
}
