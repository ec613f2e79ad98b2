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
        // Past the prologue, a night in bed shows the day's summary (with the bank account) and moves to the next day.
        string printed = Play.Run(Play.NewGame + "/blackboard StoryProgression 1\n" + GoToBed + "wait 600\nEnter\nwait 300\nEnter\nwait 300\nEnter\nwait 300\n");

        Assert.Contains(Play.Screens(printed), s => s.Contains("Bank Account") && s.Contains("$10") && s.Contains("0 xp"));
        var save = SaveServices.GetOrCreateSave();
        Assert.Equal((2, TimeSlot.Morning, true), (save.Time.Day, save.Time.Slot, save.GameplayBlackboard.ShouldWakeUp));
    }

    [Fact]
    public void TheFirstNightInBedEndsTheDemo()
    {
        string printed = Play.Run(Play.NewGame + GoToBed + "wait 400\nEnter\nwait 900\n");
        // The end of the demo asks the next main menu (of this process) to show the unlock: the other tests start afresh.
        RoadGame.ConsumeShowUnlockedDemoOnMainMenu();

        Assert.Contains(Play.Screens(printed), s => s.Contains("My first night here. Tomorrow starts everything."));
        Assert.Equal(LibraryServices.GetRoadLibrary().EndOfDemoWorld, Game.Instance.ActiveScene!.World!.Guid());
        Assert.Equal((1, 1f), (SaveServices.GetOrCreateSave().Time.Day, SaveServices.GetOrCreateSave().Time.TimeRatio));
    }

    [Fact]
    public void RainSoaksThePlayerOutsideWhoThenWalksSlower()
    {
        // A second of walking: 90 units a second, less the wet-from-rain buff's fifth.
        Play.Run(Play.NewGame + "/rain 0.6\nwait 10\nhold D 60\n");

        var save = SaveServices.GetOrCreateSave();
        var library = LibraryServices.GetRoadLibrary();
        Assert.Equal(0.6f, save.Raining);
        // Leaving the world (the end of the script) dries the rain off to plain wet.
        Assert.Equal((false, true), (save.UniqueModifiers.ContainsKey(library.Buffs.WetFromRain), save.UniqueModifiers.ContainsKey(library.Buffs.Wet)));
        float x = Game.Instance.ActiveScene!.World!.GetUniqueEntityPlayer().GetGlobalPosition().X;
        Assert.InRange(x, 70, 75);
    }

    [Fact]
    public void TheNoticeBoardsEventComesOnItsDayWithItsBuff()
    {
        // Read the board (it sits right of the bed), then move to the next day.
        string printed = Play.Run(Play.NewGame + "hold D 326\nwait 20\nE\nwait 200\n/day 2\nwait 10\n");

        Assert.Contains(Play.Screens(printed), s => s.Contains("Market day"));
        var save = SaveServices.GetOrCreateSave();
        Assert.True(save.HasUnlockedCalendar && save.HasPendingCalendarNotification);
        Guid marketDay = Game.Data.GetAllAssets().Values.Single(a => a.Name == "MarketDay" && a is Road.Assets.BuffAsset).Guid;
        Assert.True(save.UniqueModifiers.ContainsKey(marketDay));
    }
}
