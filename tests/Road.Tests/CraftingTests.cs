using Road.Services;
using Xunit;

namespace Road.Tests;

/// <summary>The workbench of the apartment, west of where the player wakes up, with its woodpile.</summary>
[Collection("Game")]
public class CraftingTests
{
    private static readonly Guid Wood = new("176a61f6-33c5-4bf5-99a7-7e0cac100909");
    private static readonly Guid Plank = new("a9340a35-11eb-4e79-aadd-1618c5e42018");
    private static readonly Guid Woodpile = new("a24bca36-6161-4d32-a010-daf68b7b65f9");

    /// <summary>From a new game: walk left onto the workbench and press Interact.</summary>
    private const string AtWorkbench = Play.NewGame + "hold A 60\nwait 10\nE\nwait 40\n";

    private static int InWoodpile(Guid item) =>
        ItemServices.TotalItems(SaveServices.GetOrCreateSave(), item, new ItemServices.InventoryInformation { Chest = Woodpile }) -
        SaveServices.GetOrCreateSave().GetItemQuantity(item);

    [Fact]
    public void ChoosingAnImmediateRecipeSpendsTheWoodAndThePlankIsPickedUp()
    {
        string printed = Play.Run(AtWorkbench + "S\nwait 10\nEnter\nwait 120\n");

        Assert.Contains(Play.Screens(printed), s => s.Contains("Plank") && s.Contains("Wood 10/2"));
        Assert.Equal(8, InWoodpile(Wood));
        Assert.Equal(1, SaveServices.GetOrCreateSave().GetItemQuantity(Plank));
    }
}
