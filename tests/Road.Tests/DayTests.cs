using Road.Core;
using Road.Services;
using Xunit;

namespace Road.Tests;

[Collection("Game")]
public class DayTests
{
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
}
