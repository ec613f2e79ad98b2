using Bang;
using Murder;
using Murder.Utilities;
using Road.Assets;
using Bang.Entities;
using Road.Core.Inventory;
using Road.Services;
using Xunit;

namespace Road.Tests;

/// <summary>
/// Jobs in the apartment, east of the spawn: the apple on the floor (x 70), the charm stand (100, -32), the storage
/// chest (x 130), the corner shop (x 190), the sell chest (x 240) and the rock (x 290); south of them the Sellmart
/// shelves (160, 34) and (200, 34). The player walks 1.5 units a frame.
/// </summary>
[Collection("Game")]
public class ItemsAndShopsTests
{
    private static readonly Guid Apple = new("651eb17b-d02f-4843-9a29-f3746d37a02c");
    private static readonly Guid Stone = new("cc910544-6fda-4144-8207-46271e53f5c2");
    private static readonly Guid Umbrella = new("fe6138bb-0e77-4b64-a04a-351e0010057f");
    private static readonly Guid LuckyCharm = new("6e7f5fc1-4846-4d02-8de8-f502e53b4bfb");
    private static readonly Guid StorageChest = new("a48fa99f-85b9-406b-86c3-9427bcff1be6");

    private static bool Printed(string printed, string line) => Play.Screens(printed).Any(s => s.Contains(line));

    [Fact]
    public void PickedUpAppleIsEatenFromThePauseMenuInventory()
    {
        // Interact walks to the apple; its prompt's Tab opens the pause menu on it; Right selects the sword beside it, Left
        // the apple again, and Submit eats it.
        string printed = Play.Run(Play.NewGame + "hold D 30\nE\nwait 60\n/sword\nTab\nwait 60\nRight\nwait 30\nLeft\nwait 30\n" +
            "Enter\nwait 30\nEscape\nwait 30\n");

        Assert.True(Printed(printed, "Press TAB to learn more about this item"));
        List<string[]> screens = Play.Screens(printed);
        int sword = screens.FindIndex(s => s.Contains("SWORD"));
        Assert.True(sword >= 0 && screens.FindIndex(sword, s => s.Contains("APPLE")) > sword);
        Assert.True(Printed(printed, "Eat"));
        Assert.Equal(0, SaveServices.GetOrCreateSave().GetItemQuantity(Apple));
    }

    [Fact]
    public void UmbrellaTakenFromTheChestIsEquippedAndOpened()
    {
        // The chest lists the stones, then the umbrella; the wheel (held G) equips what the stick points at.
        string printed = Play.Run(Play.NewGame + "hold D 78\nwait 20\nE\nwait 40\nRight\nEnter\nEscape\nwait 30\n" +
            "down G\nwait 10\nhold W 30\nup G\nwait 30\nF\nwait 30\n");

        RoadSaveData save = SaveServices.GetOrCreateSave();
        Assert.True(Printed(printed, "Open chest"));
        Assert.Equal(1, save.GetItemQuantity(Umbrella));
        Assert.Equal(0, save.GetItemQuantity(Stone));
        Assert.Equal(Umbrella, save.Pocket);
        Assert.True(Game.Instance.ActiveScene!.World!.GetUniqueEntityPlayer().HasSkillEquipped());
        // The Use prompt shows until the umbrella is used.
        Assert.True(Printed(printed, "<command_quick_1> Use"));
        Assert.DoesNotContain("<command_quick_1> Use", Play.Screens(printed)[^1]);
    }

    [Fact]
    public void HoldingSubmitInTheShopBuysAnAppleEachTimeItIsOpened()
    {
        // The $10 of a new game buy an apple; with nothing left to afford, Submit closes the shop. With $10 more it opens
        // again and sells a second one.
        const string buy = "E\nwait 60\nhold Enter 40\nwait 10\nEnter\nwait 30\n";
        string printed = Play.Run(Play.NewGame + "hold D 118\nwait 20\n" + buy + "/money 10\n" + buy);

        RoadSaveData save = SaveServices.GetOrCreateSave();
        List<bool> shown = Play.Screens(printed).Select(s => s.Contains("CORNER SHOP")).ToList();
        Assert.Equal(2, shown.Where((open, i) => open && i > 0 && !shown[i - 1]).Count());
        Assert.False(shown[^1]);
        Assert.True(Printed(printed, "$10"));
        Assert.Equal(2, save.GetItemQuantity(Apple));
        Assert.Equal(0, save.GoldPoints);
    }

    [Fact]
    public void TheOpenShopHoldsThePlayerEscapeBacksOutOfItsBoxThenLeavesItWithoutPausing()
    {
        // With money the shop opens on the apple's confirm box; while the shop is open the movement keys don't walk the
        // player. Escape closes the box, a second Escape leaves the shop without also pausing, and the player walks again.
        string printed = Play.Run(Play.NewGame + "/money 100\nhold D 118\nwait 20\nE\nwait 60\nhold S 30\nEscape\nwait 30\n" +
            "Escape\nwait 30\nhold S 30\nwait 10\n");

        World world = Game.Instance.ActiveScene!.World!;
        Assert.False(world.IsPaused);
        System.Numerics.Vector2 position = world.GetUniqueEntityPlayer().GetGlobalPosition();
        Assert.InRange(position.Y, 40, 60);
        Assert.True(Printed(printed, "Apple x1: 10"));
        Assert.DoesNotContain("CORNER SHOP", Play.Screens(printed)[^1]);
    }

    [Fact]
    public void SubmitHeldWhileEscapeLeavesTheShopBuysNothingThereNorWhenItOpensAgain()
    {
        // The $10 of a new game afford the apple, whose box the shop opens on. Escape backs out of the box and leaves the
        // shop while Submit is still held; opened again, nothing is bought without a new press.
        Play.Run(Play.NewGame + "hold D 118\nwait 20\nE\nwait 60\ndown Enter\nwait 5\nEscape Escape\nwait 40\nup Enter\n" +
            "wait 30\nE\nwait 60\nEscape Escape\nwait 30\n");

        RoadSaveData save = SaveServices.GetOrCreateSave();
        Assert.Equal(0, save.GetItemQuantity(Apple));
        Assert.Equal(10, save.GoldPoints);
    }

    [Fact]
    public void HoldingInteractBreaksTheRockForStonesAndStamina()
    {
        string printed = Play.Run(Play.NewGame + "hold D 187\nwait 20\nhold E 90\nwait 30\n");

        RoadSaveData save = SaveServices.GetOrCreateSave();
        Assert.True(Printed(printed, "Break rock"));
        Assert.True(Printed(printed, "Stone (2x)"));
        Assert.Equal(2, save.GetItemQuantity(Stone));
        Assert.True(save.Stamina < save.MaxStaminaWithModifiers);
    }

    [Fact]
    public void StonesPutInTheSellChestArePaidAtTheEndOfTheDay()
    {
        // Submit moves about half a stack (3 stones: 2, then 1); Interact closes the sell screen, and opens it again.
        string printed = Play.Run(Play.NewGame + "hold D 78\nwait 20\nE\nwait 40\nEnter\nEscape\nwait 30\n" +
            "hold D 73\nwait 20\nE\nwait 60\nEnter\nwait 20\nE\nwait 60\nE\nwait 60\nEnter\nwait 20\nE\nwait 30\n" +
            "/end\nwait 600\nEnter\nwait 300\nEnter\nwait 300\n");

        RoadSaveData save = SaveServices.GetOrCreateSave();
        Assert.True(Printed(printed, "Sell"));
        Assert.Equal(0, save.GetItemQuantity(Stone));
        Assert.Equal(10 + 3 * 2, save.GoldPoints);
    }

    [Fact]
    public void TheSellScreenOpensAndClosesWithEmptyPocketsAndAnEmptyChest()
    {
        // A new game's pockets are empty: with no grid to browse, Submit (on either frame) only plays the cancel sound.
        string printed = Play.Run(Play.NewGame + "hold D 151\nwait 20\nE\nwait 60\nEnter\nwait 20\nEnter\nwait 21\nE\nwait 30\n");

        Assert.DoesNotContain("[exception]", printed);
        Assert.True(Printed(printed, "Backpack"));
        Assert.DoesNotContain("Backpack", Play.Screens(printed)[^1]);
    }

    [Fact]
    public void ADiagonalPressInTheSellScreenLeavesItWorking()
    {
        // Right+Down with a short list has no row to scroll to; Submit then moves 2 of the 3 stones.
        string printed = Play.Run(Play.NewGame + "hold D 78\nwait 20\nE\nwait 40\nEnter\nEscape\nwait 30\n" +
            "hold D 73\nwait 20\nE\nwait 60\nRight+Down\nwait 10\nEnter\nwait 20\nE\nwait 30\n");

        Assert.DoesNotContain("[exception]", printed);
        Assert.Equal(1, SaveServices.GetOrCreateSave().GetItemQuantity(Stone));
    }

    [Fact]
    public void MovingTheLastOfAStackBackFromTheSellChestSelectsItsNextItem()
    {
        // The stones and the umbrella are all sold (2 stones, 1 stone, the umbrella), which leaves the chest's grid; there
        // Submit moves the stones back in two steps and then the umbrella, which the selection has moved on to.
        Play.Run(Play.NewGame + "hold D 78\nwait 20\nE\nwait 40\nEnter\nwait 10\nEnter\nEscape\nwait 30\n" +
            "hold D 73\nwait 20\nE\nwait 60\n" + string.Concat(Enumerable.Repeat("Enter\nwait 20\n", 6)) + "E\nwait 30\n");

        RoadSaveData save = SaveServices.GetOrCreateSave();
        Assert.Equal(3, save.GetItemQuantity(Stone));
        Assert.Equal(1, save.GetItemQuantity(Umbrella));
    }

    [Fact]
    public void StonesTakenBackFromTheSellChestAreNotSold()
    {
        // The 3 stones go in (2, then 1), which leaves the chest's grid; there they come back out (2, then 1).
        Play.Run(Play.NewGame + "hold D 78\nwait 20\nE\nwait 40\nEnter\nEscape\nwait 30\n" +
            "hold D 73\nwait 20\nE\nwait 60\n" + string.Concat(Enumerable.Repeat("Enter\nwait 20\n", 4)) + "E\nwait 30\n" +
            "/end\nwait 600\nEnter\nwait 300\nEnter\nwait 300\n");

        RoadSaveData save = SaveServices.GetOrCreateSave();
        Assert.Equal(3, save.GetItemQuantity(Stone));
        Assert.False(save.HasSoldItem(Stone));
    }

    [Fact]
    public void TheCharmStandSellsItsOnlyCharmOnce()
    {
        // The $10 of a new game can't buy the $25 charm, which stays on the stand; with $100 more Interact buys it, and a
        // third press finds it sold out.
        string printed = Play.Run(Play.NewGame + "hold D 66\nwait 5\nhold W 12\nwait 20\nE\nwait 60\n/money 100\nE\nwait 60\nE\nwait 60\n");

        RoadSaveData save = SaveServices.GetOrCreateSave();
        Assert.True(Printed(printed, "Buy the lucky charm"));
        Assert.True(Printed(printed, "Lucky charm"));
        Assert.Equal(1, save.GetItemQuantity(LuckyCharm));
        Assert.Equal(110 - 25, save.GoldPoints);
    }

    [Fact]
    public void CharmPutInTheStorageChestLeavesTheInventory()
    {
        // After buying the charm, Skip (X) switches the chest to the inventory's grid, where Submit puts it in.
        string printed = Play.Run(Play.NewGame + "/money 100\nhold D 66\nwait 5\nhold W 12\nwait 20\nE\nwait 60\n" +
            "hold S 12\nhold D 12\nwait 20\nE\nwait 40\nX\nwait 5\nEnter\nwait 10\nEscape\nwait 30\n");

        List<RuntimeItem> chest = [];
        Dictionary<Guid, int> rows = [];
        ItemServices.FetchChestItems(StorageChest, ref chest, ref rows);
        Assert.True(Printed(printed, "Put in"));
        Assert.Equal(0, SaveServices.GetOrCreateSave().GetItemQuantity(LuckyCharm));
        Assert.Equal(1, chest[rows[LuckyCharm]].Quantity);
    }

    [Fact]
    public void TheSellmartCartPricesTheSaleOfTheDayAtHalfAndIsPaidAtTheCheckout()
    {
        // South of the path, the shelf of the day's sale (umbrellas, $20) and the stock shelf (stones, $3); a tap on
        // Interact puts one in the cart. At the checkout (240, 34) Interact pays the cart, Enter ends the line.
        string printed = Play.Run(Play.NewGame + "/money 100\nhold D 107\nhold S 12\nwait 10\nE\nwait 30\nhold D 27\nwait 10\nE\nwait 30\n" +
            "hold D 27\nwait 10\nhold S 4\nwait 10\nE\nwait 120\nEnter\nwait 300\n");

        RoadSaveData save = SaveServices.GetOrCreateSave();
        Assert.True(Printed(printed, "Umbrella x1"));
        Assert.True(Printed(printed, "Stone x1"));
        Assert.Equal(Umbrella, save.ItemOnSaleOfTheDay);
        Assert.Equal(110 - (10 + 3), save.GoldPoints);
        Assert.Equal(1, save.GetItemQuantity(Umbrella));
        Assert.Equal(1, save.GetItemQuantity(Stone));
        Assert.Equal(0, save.GameplayBlackboard.CartPrice);
    }
}
