using System.Text.Json;
using Murder;
using Murder.Assets;
using Murder.Core;
using Murder.Core.Graphics;
using Road.Assets;
using Road.Core;
using Road.Data;
using Road.Services;
using Xunit;

namespace Road.Tests;

[Collection("Game")]
public class TimeTests : IDisposable
{
    private readonly Game _game = new(new RoadGame());
    private readonly MonoWorld _world = new([], new Camera2D(320, 240), Guid.Empty);
    private readonly RoadSaveData _save;

    public TimeTests()
    {
        _game.Begin();
        // The road library the profile names, pointing at the UI texts (day and month names), the
        // UI skin (calendar marks) and the day-change rules; its asset ids are editor-set readonly
        // fields.
        var events = new RoadWorldEventsAsset();
        var library = new RoadLibraryAsset { Guid = RoadGame.Profile.Library, OnAdvancedDayTracker = new(events.Guid) };
        Game.Data.AddAsset(library);
        Game.Data.AddAsset(events);
        foreach (GameAsset asset in new GameAsset[] { new UiLocalizationResourcesAsset(), new UiSkinAsset() })
        {
            typeof(RoadLibraryAsset).GetField(asset.GetType().Name[..^"Asset".Length])!.SetValue(library, asset.Guid);
            Game.Data.AddAsset(asset);
        }
        _save = SaveServices.GetOrCreateSave();
    }

    public void Dispose()
    {
        _game.Close();
        _game.Dispose();
    }

    private (TimeSlot, int Day, int WeekDay, DaysOfWeek, int DayOfMonth, MonthsOfYear) Now =>
        (_save.Time.Slot, _save.Time.Day, _save.DayOfWeek, _save.DayOfWeekEnum, _save.DayOnMonth, _save.Time.MonthOfYear);

    [Fact]
    public void AdvancingSlotsWalksTheDayAndFromNightWrapsWeekAndMonth()
    {
        // Day 20, morning: 20 % 7 = 6 is the last weekday; still the first (21-day) month.
        _save.AdvanceTimeTo(_world, 20, 0f);
        Assert.Equal((TimeSlot.Morning, 20, 6, DaysOfWeek.Starend, 20, MonthsOfYear.Spring), Now);

        _save.AdvanceTime(_world);
        Assert.Equal((TimeSlot.Afternoon, 20), (_save.Time.Slot, _save.Time.Day));
        _save.AdvanceTime(_world);
        Assert.Equal((TimeSlot.Night, 20), (_save.Time.Slot, _save.Time.Day));
        Assert.Equal(20 * 3 + 2, _save.TimeInSlots);

        // From night the next slot is the next day's morning: the week wraps to 0 and day 21 is
        // still shown as day-of-month 21 while the month number turns over.
        _save.AdvanceTime(_world);
        Assert.Equal((TimeSlot.Morning, 21, 0, DaysOfWeek.Dreamend, 21, MonthsOfYear.Summer), Now);
        Assert.Equal(21 * 3, _save.TimeInSlots);

        // Four 21-day months make a year: day 84 starts the second one, in spring again.
        _save.AdvanceTimeTo(_world, 84, 0f);
        Assert.Equal((MonthsOfYear.Spring, 79), (_save.Time.MonthOfYear, _save.Time.Year));
    }

    [Fact]
    public void SleepingAdvancesTheDayToTheWakeUpSlotAndMarksTheWeekend()
    {
        _save.AdvanceTimeTo(_world, 26, 0.9f); // night of weekday 5
        _save.AdvanceDay(_world, 0.34f, AdvanceTimeFlags.None);
        Assert.Equal((TimeSlot.Afternoon, 27, 6, DaysOfWeek.Starend, 6, MonthsOfYear.Summer), Now);
        Assert.Equal((27, true), (_save.GameplayBlackboard.Day, _save.GameplayBlackboard.IsWeekend));

        _save.AdvanceDay(_world, 0f, AdvanceTimeFlags.None);
        Assert.Equal((TimeSlot.Morning, 28, 0, DaysOfWeek.Dreamend, 7, MonthsOfYear.Summer), Now);
        Assert.True(_save.GameplayBlackboard.IsWeekend);

        _save.AdvanceDay(_world, 0.7f, AdvanceTimeFlags.None);
        Assert.Equal((TimeSlot.Night, 29, 1, DaysOfWeek.Moonsday, 8, MonthsOfYear.Summer), Now);
        Assert.False(_save.GameplayBlackboard.IsWeekend);
    }

    [Fact]
    public void BreakCooldownsCountSlotsOrWholeDays()
    {
        BreakActivityUseAgainAfter After(string json) =>
            JsonSerializer.Deserialize<BreakActivityUseAgainAfter>(json, Game.Data.FileManager.Options);

        // Used on day 0's morning (slot 0), now day 0's afternoon (slot 1).
        Assert.Equal(2, TimeServices.CanBreakActivityBeUsed(After("""{"AfterSlots":3}"""), 1, 0));
        Assert.Equal(0, TimeServices.CanBreakActivityBeUsed(After("""{"AfterSlots":3}"""), 4, 0));
        // Two days: the rest of day 0 (2 slots) and all of day 1 (3 slots); ready on day 2.
        Assert.Equal(5, TimeServices.CanBreakActivityBeUsed(After("""{"AfterDays":2}"""), 1, 0));
        Assert.Equal(1, TimeServices.CanBreakActivityBeUsed(After("""{"AfterDays":2}"""), 5, 0));
        Assert.Equal(0, TimeServices.CanBreakActivityBeUsed(After("""{"AfterDays":2}"""), 6, 2));
        // Never used (-1) means ready now.
        Assert.Equal(0, TimeServices.CanBreakActivityBeUsed(After("""{"AfterDays":2}"""), 1, -1));
    }
}
