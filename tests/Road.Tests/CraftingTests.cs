using Road.Services;
using Xunit;

namespace Road.Tests;

/// <summary>
/// The workbench west of where the player wakes up, its woodpile and its recipes (the menu lists Stool, Plank, Charcoal,
/// Disassemble; Shelf comes first once learned).
/// </summary>
[Collection("Game")]
public class CraftingTests
{
    private static readonly Guid Wood = new("176a61f6-33c5-4bf5-99a7-7e0cac100909");
    private static readonly Guid Plank = new("a9340a35-11eb-4e79-aadd-1618c5e42018");
    private static readonly Guid Charcoal = new("e7fce26a-1a8d-49dd-b0b5-131365c71d51");
    private static readonly Guid Stool = new("b731deb2-4c94-436d-883a-3cbf0270107c");
    private static readonly Guid Woodpile = new("a24bca36-6161-4d32-a010-daf68b7b65f9");

    /// <summary>From a new game: walk left onto the workbench.</summary>
    private const string AtWorkbench = Play.NewGame + "hold A 60\nwait 10\n";

    /// <summary>Opens the workbench's menu, moves down <paramref name="down"/> rows and chooses; the drop is picked up.</summary>
    private static string Choose(int down) => "E\nwait 40\n" + string.Concat(Enumerable.Repeat("S\n", down)) + "wait 10\nEnter\nwait 200\n";

    private static int Has(Guid item) => SaveServices.GetOrCreateSave().GetItemQuantity(item);

    private static int InWoodpile(Guid item) =>
        ItemServices.TotalItems(SaveServices.GetOrCreateSave(), item, new ItemServices.InventoryInformation { Chest = Woodpile }) - Has(item);

    [Fact]
    public void PlanksAreSawnFromTheWoodpileAndTwoAreNailedIntoAStoolByHoldingInteract()
    {
        // Enter on the Stool, with no planks yet, is refused (the error sound) and the menu stays open for the first plank.
        string refused = "E\nwait 40\nEnter\nwait 15\nEnter\nwait 15\nEnter\nwait 15\nS\nwait 10\nEnter\nwait 200\n";
        string printed = Play.Run(AtWorkbench + refused + Choose(1) + Choose(0) + "hold E 90\nwait 300\n");

        List<string[]> screens = Play.Screens(printed);
        Assert.Equal(3, printed.Split("FMOD: event started event:/UI/Error").Length - 1);
        Assert.Contains(screens, s => s.Contains("Plank") && s.Contains("Wood 10/2"));
        Assert.Contains(screens, s => s.Contains("Stool") && s.Contains("Plank 2/2"));
        Assert.Equal((6, 0, 1), (InWoodpile(Wood), Has(Plank), Has(Stool)));
    }

    [Fact]
    public void CharcoalBurnsForATimeSlotAndIsCollectedFromTheWorkbench()
    {
        string printed = Play.Run(AtWorkbench + Choose(2) + "/skip\nwait 30\nhold D 20\nhold A 20\nwait 10\nE\nwait 300\n");

        Assert.Contains(Play.Screens(printed), s => s.Contains("Charcoal") && s.Contains("Wood 10/1"));
        Assert.Equal((9, 1), (InWoodpile(Wood), Has(Charcoal)));
    }

    [Fact]
    public void AShelfIsPaidForOnceWhenPlacedAndDisassemblingItGivesThePlankBack()
    {
        string build = "/learn all\nE\nwait 40\nEnter\nwait 60\nmouse 320 180\nwait 30\nMouseLeft\nwait 60\n";
        string disassemble = Choose(4) + "Enter\nwait 60\nhold A 60\nwait 120\n";
        string printed = Play.Run(AtWorkbench + Choose(1) + build + disassemble);

        List<string[]> screens = Play.Screens(printed);
        Assert.Contains(screens, s => s.Contains("Shelf") && s.Contains("Plank 1/1"));
        Assert.Contains(screens, s => s.Contains("Disassemble with 50% refund"));
        Assert.Equal((8, 1), (InWoodpile(Wood), Has(Plank)));
    }
}
