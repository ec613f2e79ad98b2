using Murder;
using Bang;
using Murder.Services;
using Murder.Utilities;
using Bang.Entities;
using Road.Core;
using Road.Services;
using Xunit;

namespace Road.Tests;

[Collection("Game")]
public class DayTests
{
    /// <summary>Walk right to the bed.</summary>
    private const string ToBed = "hold D 272\nwait 20\n";
    /// <summary>At the bed: interact, pick Sleep and confirm it.</summary>
    private const string Sleep = "E\nwait 90\nEnter\nwait 30\nEnter\n";
    /// <summary>At night: walk right to the bed and sleep.</summary>
    private const string GoToBed = "/time 0.9\n" + ToBed + Sleep;

    [Fact]
    public void EndingTheDayShowsTheSummaryAndWakesToTheNextMorning()
    {
        // Afternoon, then night, then midnight: the player is still up, so the day ends where they stand.
        string printed = Play.Run(Play.NewGame + "/time 0.5\n/skip\n/end\nwait 600\nEnter\nwait 300\nEnter\nwait 300\n");

        Assert.Contains("[/skip] Time is advancing!", printed);
        List<string[]> screens = Play.Screens(printed);
        int summary = screens.FindIndex(s => s.Contains("Monday") && s.Contains("Day 1 of Spring"));
        Assert.True(summary >= 0);
        Assert.Contains(screens.Skip(summary), s => s.Contains("Tuesday") && s.Contains("Day 2 of Spring"));

        var save = SaveServices.GetOrCreateSave();
        Assert.Equal((2, TimeSlot.Morning), (save.Time.Day, save.Time.Slot));
        Assert.Equal((2, false), (save.GameplayBlackboard.Day, save.GameplayBlackboard.IsMidnight));
    }

    [Fact]
    public void SleepingInBedAtNightSumsUpTheDayThenAdvancesIt()
    {
        // Past the prologue, a night in bed shows the day's summary (with the bank account) and moves to the next day;
        // the apartment is loaded again, where the player wakes up by the bed.
        string printed = Play.Run(Play.NewGame + "/blackboard StoryProgression 1\n" + GoToBed + "wait 600\nEnter\nwait 300\nEnter\nwait 300\nEnter\nwait 300\nEnter\nwait 300\n");

        List<string[]> screens = Play.Screens(printed);
        int summary = screens.FindIndex(s => s.Contains("Bank Account") && s.Contains("$10") && s.Contains("0 xp"));
        Assert.True(summary >= 0);
        Assert.Contains(screens.Skip(summary), s => s.Contains("Morning already. A new day."));
        var save = SaveServices.GetOrCreateSave();
        Assert.Equal((2, TimeSlot.Morning, false), (save.Time.Day, save.Time.Slot, save.GameplayBlackboard.ShouldWakeUp));
        // In pajamas the wake-up is a crash: the bed (420, 0)'s "wake-crash" spot, 16 right and 8 down.
        Assert.Equal(new System.Numerics.Vector2(436, 8), Game.Instance.ActiveScene!.World!.GetUniqueEntityPlayer().GetGlobalPosition());
    }

    [Fact]
    public void AfterTheFirstNightSleepingInBedStillSavesAndAdvancesTheDay()
    {
        // Once the story is on and the first night was slept, the bed's sleep with dialogue goes on to the summary too.
        string printed = Play.Run(Play.NewGame + "/blackboard StoryProgression 2\n/blackboard StartedSleep true\n" + GoToBed + "wait 600\nEnter\nwait 300\nEnter\nwait 300\nEnter\nwait 300\nEnter\nwait 300\n");

        Assert.Contains(Play.Screens(printed), s => s.Contains("Bank Account"));
        var save = SaveServices.GetOrCreateSave();
        Assert.Equal((2, TimeSlot.Morning, true), (save.Time.Day, save.Time.Slot, save.GameplayBlackboard.SleptAtNight));
    }

    [Fact]
    public void TheFirstNightInBedEndsTheDemoAndRecordsASteamStatThenTheSecondCardOpensTheTraining()
    {
        // By day the bed refuses, and says why; at night it takes the player. Once the end of the demo shows the unlock,
        // the world and the day are read; then Escape leaves it for the main menu, where Play shows the unlocked second
        // card: Down, Enter.
        Queue<string> script = new((Play.NewGame + ToBed + "E\nwait 30\n/time 0.9\nwait 20\n" + Sleep + "wait 400\nEnter\nwait 900\n").Split('\n', StringSplitOptions.RemoveEmptyEntries));
        string seen = "";
        Guid? ended = null;
        (int, float) time = default;
        string printed = Play.Run(since =>
        {
            seen += since;
            if (script.Count > 0) return script.Dequeue();
            if (ended is not null) return null;
            if (!seen.Contains("[screen] Training unlocked")) return "wait 30";
            ended = Game.Instance.ActiveScene!.World!.Guid();
            time = (SaveServices.GetOrCreateSave().Time.Day, SaveServices.GetOrCreateSave().Time.TimeRatio);
            foreach (string line in "Escape\nwait 400\nEnter\nwait 60\nDown\nwait 10\nEnter\nwait 300".Split('\n')) script.Enqueue(line);
            return "wait 90";
        });

        Assert.Contains(Play.Screens(printed), s => s.Contains("Not now, it's too early."));
        Assert.Contains(Play.Screens(printed), s => s.Contains("My first night here. Tomorrow starts everything."));
        Assert.Equal(LibraryServices.GetRoadLibrary().EndOfDemoWorld, ended);
        Assert.Equal((1, 1f), time);
        Assert.Contains(Play.Screens(printed), s => s.Contains("Day 26") && s.Contains("A Cheetah Cross <Simulation>"));
        Assert.Equal(LibraryServices.GetRoadLibrary().VrTrainingWorld, Game.Instance.ActiveScene!.World!.Guid());
        Assert.Contains("[log] World 'DigitalTraining' created", printed);
        // The new game stopped the menu music before the end of the demo recorded its stat.
        int stopped = printed.IndexOf("[log] FMOD: event stopped event:/Music/MainMenu (ALLOWFADEOUT)");
        int stat = printed.IndexOf("[log] Recorded stat: FinishedFirstPart to 1!");
        Assert.True(0 <= stopped && stopped < stat);
        // The apartment, as it is loaded, plays its music.
        Assert.True(stopped < printed.IndexOf("[log] FMOD: event started event:/Music/Apartment"));
    }

    [Fact]
    public void RainSoaksThePlayerOutsideWhoThenWalksSlower()
    {
        // Walking up for 50 frames: 90 units a second, less the wet-from-rain buff's fifth; then the pause menu's status tab.
        string printed = Play.Run(Play.NewGame + "/rain 0.6\nwait 10\nhold W 50\nEscape\nwait 90\nPageDown\nwait 60\n");

        Assert.Contains(Play.Screens(printed), s => s.Contains("Wet from rain") && s.Contains("-20% Speed"));

        var save = SaveServices.GetOrCreateSave();
        var library = LibraryServices.GetRoadLibrary();
        Assert.Equal(0.6f, save.Raining);
        // Leaving the world (the end of the script) dries the rain off to plain wet.
        Assert.Equal((false, true), (save.UniqueModifiers.ContainsKey(library.Buffs.WetFromRain), save.UniqueModifiers.ContainsKey(library.Buffs.Wet)));
        float y = Game.Instance.ActiveScene!.World!.GetUniqueEntityPlayer().GetGlobalPosition().Y;
        Assert.InRange(y, -62, -58);
    }

    [Fact]
    public void ACupOfCoffeeSpeedsThePlayerUpForItsFewSeconds()
    {
        // The cup stands right of the notice board: drink it, look at the status tab, close it, let 5 seconds pass, look again.
        const string Status = "Escape\nwait 90\nPageDown\nwait 60\n";
        string printed = Play.Run(Play.NewGame + "hold D 364\nwait 20\nE\nwait 10\n" + Status + "Escape\nwait 300\n" + Status);

        List<string[]> screens = Play.Screens(printed);
        int buffed = screens.FindIndex(s => s.Contains("Coffee") && s.Contains("+10% Speed") && s.Contains("Resets in 1s"));
        Assert.True(buffed >= 0);
        Assert.Contains(screens.Skip(buffed), s => s.Contains("Status") && s.Contains("No buffs"));
        Guid coffee = Game.Data.GetAllAssets().Values.Single(a => a.Name == "Coffee" && a is Road.Assets.BuffAsset).Guid;
        Assert.False(SaveServices.GetOrCreateSave().UniqueModifiers.ContainsKey(coffee));
    }

    [Fact]
    public void TheNoticeBoardsEventComesOnItsDayWithItsBuff()
    {
        // Read the board (it sits right of the bed), close its prompt, move to the next day and open the pause menu's calendar;
        // Down selects the next week's Tuesday, then close it and move on to the day after.
        string printed = Play.Run(Play.NewGame + "hold D 326\nwait 20\nE\nwait 200\nEnter\nwait 30\n/day 2\nwait 10\nEscape\nwait 90\nPageDown\nwait 60\nPageDown\nwait 60\n" +
            "Down\nwait 30\nEscape\nwait 30\n/day 3\nwait 10\n");

        List<string[]> screens = Play.Screens(printed);
        Assert.Contains(screens, s => s.Contains("Status") && s.Contains("Market day") && s.Contains("+10% Speed"));
        Assert.Contains(screens, s => s.Contains("Calendar") && s.Contains("Tuesday") && s.Contains("Market day"));
        Assert.Contains(screens, s => s.Contains("Calendar") && s.Contains("Nothing planned."));
        var save = SaveServices.GetOrCreateSave();
        // Unlocked by the board; the calendar tab, once seen, clears its notice.
        Assert.Equal((true, false), (save.HasUnlockedCalendar, save.HasPendingCalendarNotification));
        // The market day's buff lasts its day.
        Guid marketDay = Game.Data.GetAllAssets().Values.Single(a => a.Name == "MarketDay" && a is Road.Assets.BuffAsset).Guid;
        Assert.False(save.UniqueModifiers.ContainsKey(marketDay));
    }
}
