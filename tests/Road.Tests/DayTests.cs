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
    /// <summary>At night: walk right to the bed, interact, pick Sleep and confirm it.</summary>
    private const string GoToBed = "/time 0.9\nhold D 272\nwait 20\nE\nwait 90\nEnter\nwait 30\nEnter\n";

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
    public void TheFirstNightInBedEndsTheDemoAndRecordsASteamStat()
    {
        string printed = Play.Run(Play.NewGame + GoToBed + "wait 400\nEnter\nwait 900\n");
        // The end of the demo asks the next main menu (of this process) to show the unlock: the other tests start afresh.
        RoadGame.ConsumeShowUnlockedDemoOnMainMenu();

        Assert.Contains(Play.Screens(printed), s => s.Contains("My first night here. Tomorrow starts everything."));
        Assert.Equal(LibraryServices.GetRoadLibrary().EndOfDemoWorld, Game.Instance.ActiveScene!.World!.Guid());
        Assert.Equal((1, 1f), (SaveServices.GetOrCreateSave().Time.Day, SaveServices.GetOrCreateSave().Time.TimeRatio));
        // The new game stopped the menu music before the end of the demo recorded its stat.
        int stopped = printed.IndexOf("[log] FMOD: event stopped event:/Music/MainMenu (ALLOWFADEOUT)");
        int stat = printed.IndexOf("[log] Recorded stat: FinishedFirstPart to 1!");
        Assert.True(0 <= stopped && stopped < stat);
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
        int buffed = screens.FindIndex(s => s.Contains("Coffee") && s.Contains("+10% Speed"));
        Assert.True(buffed >= 0);
        Assert.Contains(screens.Skip(buffed), s => s.Contains("Status") && s.Contains("No buffs"));
        Guid coffee = Game.Data.GetAllAssets().Values.Single(a => a.Name == "Coffee" && a is Road.Assets.BuffAsset).Guid;
        Assert.False(SaveServices.GetOrCreateSave().UniqueModifiers.ContainsKey(coffee));
    }

    [Fact]
    public void TheNoticeBoardsEventComesOnItsDayWithItsBuff()
    {
        // Read the board (it sits right of the bed), close its prompt, move to the next day and open the pause menu's calendar.
        string printed = Play.Run(Play.NewGame + "hold D 326\nwait 20\nE\nwait 200\nEnter\nwait 30\n/day 2\nwait 10\nEscape\nwait 90\nPageDown\nwait 60\nPageDown\nwait 60\n");

        List<string[]> screens = Play.Screens(printed);
        Assert.Contains(screens, s => s.Contains("Status") && s.Contains("Market day") && s.Contains("+10% Speed"));
        Assert.Contains(screens, s => s.Contains("Calendar") && s.Contains("Tuesday") && s.Contains("Market day"));
        var save = SaveServices.GetOrCreateSave();
        // Unlocked by the board; the calendar tab, once seen, clears its notice.
        Assert.Equal((true, false), (save.HasUnlockedCalendar, save.HasPendingCalendarNotification));
        Guid marketDay = Game.Data.GetAllAssets().Values.Single(a => a.Name == "MarketDay" && a is Road.Assets.BuffAsset).Guid;
        Assert.True(save.UniqueModifiers.ContainsKey(marketDay));
    }
}
