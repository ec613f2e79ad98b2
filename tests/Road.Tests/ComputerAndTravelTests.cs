using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Road.Components;
using Road.Components.Pinball;
using Road.Core;
using Road.StateMachines;
using Murder;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Assets.Save;
using Road.Services;
using Xunit;

namespace Road.Tests;

/// <summary>The home computer, a break, Barduc, travel between worlds and the pinball table, played from a new game.</summary>
[Collection("Game")]
public class ComputerAndTravelTests
{
    /// <summary>From the new game's spawn: up to the row of the computer and the porch, then left until it faces the computer.</summary>
    private const string ToComputer = Play.NewGame + "hold W 40\nhold A 278\nwait 10\n";

    [Fact]
    public void TheComputerReadsMailPaysTheMortgageAndShutsDownBackToTheApartment()
    {
        // Boot, then Email: open the bank's mail and hold Submit on its button; Mortgage: pay the minimum; Shut down.
        string printed = Play.Run(ToComputer + "E\nwait 400\n" +
            "Enter\nwait 30\nEnter\nwait 10\nhold Enter 70\nwait 10\nEscape\nwait 30\nEscape\nwait 30\n" +
            "/money 1000\nDown\nwait 5\nEnter\nwait 30\nEnter\nwait 5\nEnter\nwait 30\nEnter\nwait 30\n" +
            "Down Down Down Down Down\nwait 5\nEnter\nwait 30\nEnter\nwait 300\n");

        Assert.Contains("[screen] Claimed", printed);
        RoadSaveData save = SaveServices.GetOrCreateSave();
        Assert.Single(save.EmailsRead);
        Assert.Single(save.MortgagePaymentsPaid);
        Assert.True(save.TotalAmountPaidForMortgage > 0);
        Assert.Equal(10 + 50 + 1000 - save.TotalAmountPaidForMortgage, save.GoldPoints);
        World world = Game.Instance.ActiveScene!.World!;
        Assert.Equal(LibraryServices.GetRoadLibrary().ApartmentWorld, world.Guid());
    }

    [Fact]
    public void TheMortgageWindowRecordsNoInterestRateWhileNothingIsOwed()
    {
        // Boot, then Mortgage: a new game owes nothing yet, so the rate that the window records is zero.
        Play.Run(ToComputer + "E\nwait 400\nDown\nwait 5\nEnter\nwait 30\n");

        RoadSaveData save = SaveServices.GetOrCreateSave();
        Assert.Equal(0, save.MortgageOwned);
        Assert.Equal(0, save.GameplayBlackboard.MortgageRate);
    }

    [Fact]
    public void TheSimulationStartsItsTerminalLeavesTheComputerBusyAndMergesIntoTheTraining()
    {
        // Boot, then Simulation: Submit confirms it; after its delay the simulation's terminal types its lines. While it
        // merges souls, the computer is read; then the simulation goes on to the digital training.
        Queue<string> script = new((ToComputer + "E\nwait 400\nDown Down Down\nwait 5\nEnter\nwait 30\nEnter\n").Split('\n', StringSplitOptions.RemoveEmptyEntries));
        string seen = "";
        bool? busy = null;
        int merging = 0, waits = 0;
        string printed = Play.Run(since =>
        {
            seen += since;
            if (script.Count > 0) return script.Dequeue();
            if (busy is null && seen.Contains("$ Merging souls."))
            {
                IStateMachineComponent[] machines = Game.Instance.ActiveScene!.World!.GetEntitiesWith(typeof(IStateMachineComponent)).Select(e => e.GetComponent<IStateMachineComponent>()).ToArray();
                busy = machines.Select(m => m.Machine).OfType<ComputerStateMachine>().Single().Busy;
                merging = machines.Select(m => m.Machine).OfType<DigitalTrainingComputerStart>().Count();
            }
            bool trained = busy is not null && Game.Instance.ActiveScene!.World!.Guid() == LibraryServices.GetRoadLibrary().Cross.DigitalTraining;
            return trained || ++waits > 60 ? null : "wait 30";
        });

        Assert.Contains("[screen] The Computer is now running one", printed);
        Assert.True(busy);
        Assert.Equal(1, merging);
        Assert.Equal(LibraryServices.GetRoadLibrary().Cross.DigitalTraining, Game.Instance.ActiveScene!.World!.Guid());
    }

    [Fact]
    public void AHeldCdIsInstalledAndItsSoftwareJoinsTheDesktop()
    {
        // The CD on the floor on the way (Interact picks it up), the computer; Install CD: a click installs it, a click
        // once it is done closes the window.
        string printed = Play.Run(Play.NewGame + "hold W 40\nhold A 190\nE\nwait 60\nhold A 80\nwait 10\nE\nwait 400\n" +
            "Down Down Down Down\nwait 5\nEnter\nwait 30\nMouseLeft\nwait 250\nMouseLeft\nwait 30\n");

        Assert.Contains("[screen] Copying files...", printed);
        RoadSaveData save = SaveServices.GetOrCreateSave();
        (Guid cd, SoftwareInfo software) = Assert.Single(LibraryServices.GetRoadLibrary().CDItems);
        Assert.Equal(software.SoftwareGuid, Assert.Single(save.DownloadedSoftwareAtHome));
        Assert.False(save.HasItem(cd));
        Assert.Contains(Play.Screens(printed).Last(), line => line == "Cross simulation");
    }

    [Fact]
    public void ABreakAtTheKitchenTableAppliesTheActivityOnceRestoresStaminaAndAdvancesTime()
    {
        // Tired, at the kitchen table: the menu lists its activities; the first (a nap) is chosen with Submit and confirmed.
        // Its cutscene plays (the player eats, waiting up to 10 s for the animation), then at night the table refuses.
        string printed = Play.Run(Play.NewGame + "/stamina 0.2\nhold W 67\nhold A 302\nwait 10\nE\nwait 90\nEnter\nwait 10\nEnter\nwait 1100\nE\nwait 30\n");

        Assert.Contains(Play.Screens(printed), screen => screen.Contains("Take a nap") && screen.Contains("Drink some tea"));
        Assert.Contains("[log] Taking a break of Take a nap at ", printed);
        // The nap's +3 stamina is applied, and shown, once.
        Assert.Equal(1, Play.Screens(printed).Max(screen => screen.Count(line => line == "+3")));
        RoadSaveData save = SaveServices.GetOrCreateSave();
        Assert.Equal(save.MaxStaminaWithModifiers, save.Stamina);
        Assert.Equal(TimeSlot.Night, save.Time.Slot);
        Entity table = Game.Instance.ActiveScene!.World!.GetEntitiesWith(typeof(BreakActivityIdComponent)).Single(e => e.GetBreakActivityId().Id == BreakActivityLocationId.MealTable);
        Assert.Equal(save.TimeInSlots - 1, table.GetLastUsedAtTimeSlot().TimeUsedInSlots);
        // The table's cutscene put the player at its "player-up" spot to eat, and ended.
        Assert.Equal(table.TryFetchChild("player-up")!.GetGlobalPosition(), Game.Instance.ActiveScene!.World!.GetUniqueEntityPlayer().GetGlobalPosition());
        Assert.Contains(Play.Screens(printed), screen => screen.Contains("It's too late for that."));
    }

    [Fact]
    public void APathLeadsToTheOutskirtsAndBackAndTheTeleporterTakesThePlayerThere()
    {
        // The path on the apartment's west edge, the outskirts' teleporter (its pad is now known), the path back,
        // then the apartment's teleporter: the second place on its map, confirmed with Yes.
        string printed = Play.Run(Play.NewGame + "hold W 40\nhold A 390\nwait 200\n" +
            "hold D 49\nhold W 45\nwait 10\nE\nwait 120\nEscape\nwait 60\nhold S 42\nhold A 90\nwait 200\n" +
            "hold D 16\nhold W 47\nwait 10\nE\nwait 120\nDown\nwait 10\nEnter\nwait 30\nEnter\nwait 700\n");

        Assert.Equal(2, printed.Split("[log] World 'Outskirts' created").Length - 1);
        Assert.Contains("[screen] Choose \"Glimmering Forest\"?", printed);
        World world = Game.Instance.ActiveScene!.World!;
        Assert.Equal(LibraryServices.GetRoadLibrary().OutskirtsWorld, world.Guid());
        Assert.Contains(MapPlaces.World_Village, SaveServices.GetOrCreateSave().UnlockedTeleporters);
        Assert.Contains(MapPlaces.World_Forest, SaveServices.GetOrCreateSave().UnlockedTeleporters);
        System.Numerics.Vector2 position = world.GetUniqueEntityPlayer().GetGlobalPosition();
        Assert.True(System.Numerics.Vector2.Distance(position, new(60, -80)) < 2, $"player at {position}");
    }

    [Fact]
    public void TheArcadeIsOpenInTheAfternoonAndOnItsPinballTableTheBallBouncesAndTheFlipperSwingsThenEscapeLeavesIt()
    {
        // Through the path to the outskirts, down through the open arcade door to the table. Five seconds
        // of falling would take the ball far past the floor without a bounce; then the left flipper is held.
        // Once the table is looked at, Escape leaves it for the outskirts, by the table.
        Queue<string> script = new((Play.NewGame + "hold W 40\nhold A 390\nwait 200\nhold D 49\nhold S 60\nwait 300\nhold Left 10\n")
            .Split('\n', StringSplitOptions.RemoveEmptyEntries));
        string? table = null;
        System.Numerics.Vector2 position = default;
        float angle = 0;
        string printed = Play.Run(_ =>
        {
            if (script.Count > 0) return script.Dequeue();
            if (table is not null) return null;
            World pinball = Game.Instance.ActiveScene!.World!;
            table = Game.Data.GetAsset<Murder.Assets.WorldAsset>(pinball.Guid()).Name;
            position = pinball.GetEntitiesWith(typeof(PinballPlayerComponent)).Single().GetGlobalPosition();
            angle = pinball.GetEntitiesWith(typeof(PinballFlipperComponent)).First(f => f.GetPinballFlipper().IsLeft).GetPinballRotation().Angle;
            script.Enqueue("wait 300");
            return "Escape";
        });

        Assert.Equal("Pinball", table);
        Assert.True(position.X > 100 && position.X < 200 && position.Y > 100 && position.Y < 520, $"ball at {position}");
        Assert.NotEqual(15 * Calculator.DegToRad, angle);
        World world = Game.Instance.ActiveScene!.World!;
        Assert.Equal(LibraryServices.GetRoadLibrary().OutskirtsWorld, world.Guid());
        Assert.Equal(2, printed.Split("[log] World 'Outskirts' created").Length - 1);
        System.Numerics.Vector2 player = world.GetUniqueEntityPlayer().GetGlobalPosition();
        Assert.True(System.Numerics.Vector2.Distance(player, new(90, 84)) < 4, $"player at {player}");
    }

    [Fact]
    public void KnockingOnFangsLabDoorOpensItAndThePoliceLeave()
    {
        // Through the path to the outskirts, east to Fang's lab door: Knock. The door opens, Fang steps out,
        // Banger and a policeman vanish, the door closes; Enter reads the last line.
        string printed = Play.Run(Play.NewGame + "hold W 40\nhold A 390\nwait 200\nhold D 170\nhold W 20\nwait 10\nE\nwait 600\nEnter\nwait 30\n");

        Assert.Contains("[screen] The police are leaving Fang's lab.", printed);
        World world = Game.Instance.ActiveScene!.World!;
        Entity door = world.TryGetUniqueEntityForAssetId(Guid.Parse(RoadNpcIds.FangLabDoor))!;
        Assert.Equal("default", door.GetSprite().CurrentAnimation);
        System.Numerics.Vector2 fang = world.TryGetUniqueEntityForAssetId(Guid.Parse(RoadNpcIds.Fang))!.GetGlobalPosition();
        Assert.True(System.Numerics.Vector2.Distance(fang, door.GetGlobalPosition() + new System.Numerics.Vector2(0, 40)) < 4, $"Fang at {fang}");
        Assert.Null(world.TryGetUniqueEntityForAssetId(Guid.Parse(RoadNpcIds.Banger)));
        Assert.Null(world.TryGetUniqueEntityForAssetId(Guid.Parse(RoadNpcIds.HomeBoy)));
        Assert.Equal(2f, SaveServices.GetOrCreateSave().Progress[nameof(FangOpenDoorStateMachine)]);
    }

    [Fact]
    public void BarducFromTheComputerIsLostByGivingUpAndWonOnTheTrackerThenLeftForTheDesktop()
    {
        // The Barduc icon, New game on Easy. At the player's turn, the herald under the cursor (1, 4) and each card of the
        // hand in turn: up to (1, 3) (advance, charge), left (0, 4) (flank), (0, 2) (leap); a hand of strike and retreat
        // alone restocks (Down out of the board, Enter). Once a move is played the rest falls in the AI's turn.
        const string cells = "Up Enter Left Down Enter Up Up Enter\nwait 3\n";
        string move = "Enter\nwait 3\nEnter\nwait 3\n" + cells + "Escape\nwait 3\nRight Enter\nwait 3\n" + cells +
            "Escape\nwait 3\nRight Right Enter\nwait 3\n" + cells + "Escape\nwait 3\nEscape\nwait 3\nDown\nwait 3\nEnter\nwait 600\n";
        // Then the pause menu's Give up, the result screen; a second game is won with the game's own command; then Exit.
        string printed = Play.Run(ToComputer + "E\nwait 400\nDown Down Down Down Down\nwait 5\nEnter\nwait 100\n" +
            "Enter\nwait 100\nEnter\nwait 1500\n" + move + "P\nwait 30\nDown\nwait 5\nEnter\nwait 300\nEnter\nwait 300\n" +
            "Enter\nwait 100\nEnter\nwait 600\n/barducwin\nwait 300\nEnter\nwait 300\nDown\nwait 20\nEnter\nwait 200\n");

        // The player's move (or restock), the AI's answer, and the player's turn again.
        Assert.Matches(@"\[debug\] Barduc: Player turn\n(\[debug\] PlayerMove: Piece \d+ using card \d+ to move to \((1, 3|0, 4|0, 2)\).*\n)?" +
            @"\[log\] (AI selected move|Ai decided to restock).*\n\[debug\] Barduc: Player turn\n", printed);
        Assert.Contains("[screen] Give up", printed);
        int lost = printed.IndexOf("[log] Enemy won in Barduc!");
        Assert.True(lost >= 0 && printed.IndexOf("[log] Fiona won in Barduc!") > lost);
        Assert.Equal(1, ((RoadSaveDataTracker)Game.Data.Tracker!).DemoBlackboard!.Barduc_WonLearner);
        World world = Game.Instance.ActiveScene!.World!;
        Assert.Empty(world.GetEntitiesWith(typeof(BarducManagerComponent)));
        ComputerStateMachine computer = world.GetEntitiesWith(typeof(IStateMachineComponent))
            .Select(e => e.TryGetComponent(out IStateMachineComponent? c) ? c.Machine : null).OfType<ComputerStateMachine>().Single();
        Assert.False(computer.Busy);
    }
}
