using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Road.StateMachines.Skills;
using Murder;
using Murder.Components;
using Murder.Utilities;
using Road.Components;
using Road.Assets;
using Road.Services;
using Xunit;

namespace Road.Tests;

[Collection("Game")]
public class FarmTests
{
    private static readonly Guid TurnipSeeds = new("bbf570ea-d5db-465e-bec8-bc270b4aa0b7");
    private static readonly Guid Turnip = new("fcba4a10-e61c-4671-8e8e-1782deb1b50a");
    private static readonly Guid Wool = new("5f1c5f8c-bc05-4b07-9b7c-085712d8b89e");
    private static readonly Guid Carp = new("abc174d0-afe1-4c7c-a315-aa20b08b2c44");
    private static readonly Guid Berry = new("0c697ff9-2af7-4ab6-ae8f-b95472b81b00");
    private static readonly Guid ChickenFeed = new("c7d05265-083a-49f2-9323-f82ad287623e");

    [Fact]
    public void DigPlantWaterGrowAndHarvestATurnip()
    {
        string printed = Play.Run(Play.NewGame +
            // Walk over the watering can and the seeds to the shovel and take it; dig the grass in front (Attack).
            "hold S 66\nwait 10\nE\nwait 10\nhold S 30\nwait 10\nJ\nwait 60\n" +
            // Put the shovel back, come to the dug tile and plant the seed offered.
            "hold W 30\nwait 10\nE\nwait 10\nhold S 28\nwait 10\nE\nwait 30\nEnter\nwait 30\n" +
            // Equip the watering can (the wheel, held G) and water the tile (UseItem); the can is put away when done.
            "down G\nwait 10\nhold W 30\nup G\nwait 30\nF\nwait 240\n" +
            // The next day the watered turnip is ripe: step out and in, hold Interact to pick it; it flies to the player.
            "/day 2\nwait 60\nhold W 12\nhold S 10\nwait 10\nhold E 60\nwait 300\n");

        RoadSaveData save = SaveServices.GetOrCreateSave();
        Assert.Contains(Play.Screens(printed), s => s.Contains("Turnip") && s.Contains("2"));
        Assert.Equal(1, save.GetItemQuantity(TurnipSeeds));
        Assert.Equal(1, save.GetItemQuantity(Turnip));
        World world = Game.Instance.ActiveScene!.World!;
        Assert.DoesNotContain(world.GetEntitiesWith(typeof(StateMachineComponent<WateringCan>)), e => e.Components.Any(c => c is StateMachineComponent<WateringCan>));
    }

    [Fact]
    public void WateringWhileFacingADiagonalEndsTheCastAndFreesThePlayer()
    {
        // Take the watering can, equip it, face down-right (the can waters only the four straight facings) and use it.
        Play.Run(Play.NewGame + "hold S 66\nwait 10\ndown G\nwait 10\nhold W 30\nup G\nwait 30\n" +
            "down S\ndown D\nwait 3\nup S\nup D\nwait 5\nF\nwait 240\n");

        Entity player = Game.Instance.ActiveScene!.World!.GetUniqueEntityPlayer();
        Assert.False(player.HasDisableAgent());
        Assert.False(player.HasAnimationOverload());
    }

    [Fact]
    public void CastingAndHookingBeforeTheBiteIsTooSoon()
    {
        // Walk down to the fishing spot, cast (Interact) and hook at once (Submit), long before any bite.
        string printed = Play.Run(Play.NewGame + "hold S 195\nwait 90\nE\nwait 30\nEnter\nwait 200\n");

        Assert.Contains(Play.Screens(printed), s => s.Contains("Come back in a couple hours!"));
        Assert.DoesNotContain(Play.Screens(printed), s => s.Contains("A fish bites! Press now!"));
        Assert.Equal(1, SaveServices.GetOrCreateSave().GameplayBlackboard.TotalFishFailed);
    }

    [Fact]
    public void HookAtTheBiteAndReelTheFishIn()
    {
        // Cast, then answer the screen as a player: Enter when the fish bites; while reeling, the arrows bring the rod
        // onto the fish and Enter is held while it is on it, until the caught carp shows.
        Queue<string> script = new((Play.NewGame + "hold S 195\nwait 90\nE\n").Split('\n', StringSplitOptions.RemoveEmptyEntries));
        string held = "", key = "";
        bool bit = false;
        int steps = 0;
        string printed = Play.Run(since =>
        {
            if (script.Count > 0) return script.Dequeue();
            if (since.Contains("[screen] Carp") || ++steps > 400) return null;
            if (!bit) return (bit = since.Contains("A fish bites! Press now!")) ? "Enter" : "wait 5";
            key = new[] { "Fish above", "Fish below", "On the fish" }.LastOrDefault(since.Contains) switch
            {
                "Fish above" => "Up", "Fish below" => "Down", "On the fish" => "Enter", _ => key
            };
            if (key == held) return "wait 5";
            script.Enqueue($"down {key}");
            (string up, held) = (held, key);
            return up == "" ? "wait 1" : $"up {up}";
        });

        Assert.Contains(Play.Screens(printed), s => s.Contains("A fish bites! Press now!"));
        Assert.Equal(1, SaveServices.GetOrCreateSave().GameplayBlackboard.TotalFishCaught);
        Assert.Equal(1, SaveServices.GetOrCreateSave().GetItemQuantity(Carp));
    }

    [Fact]
    public void TalkToTheSheepAndShearIt()
    {
        // Walk to the sheep, talk to it (Interact): its menu offers to shear; choose it and the wool flies to the player.
        string printed = Play.Run(Play.NewGame + "hold S 80\nhold A 36\nwait 10\nE\nwait 120\nDown\nwait 10\nEnter\nwait 200\n");

        Assert.Contains(Play.Screens(printed), s => s.Contains("Pet") && s.Contains("Shear") && s.Contains("Step away"));
        Assert.Equal(1, SaveServices.GetOrCreateSave().GetItemQuantity(Wool));
        World world = Game.Instance.ActiveScene!.World!;
        Assert.False(world.GetEntitiesWith(typeof(GenericNpcIdComponent)).Single().GetResources().HasResources);
    }

    [Fact]
    public void PickTheWildBerryBush()
    {
        // Walk to the bush and pick it (Interact): its berry flies to the player and the bush is left empty.
        Play.Run(Play.NewGame + "hold S 60\nhold D 50\nwait 10\nE\nwait 200\n");

        Assert.Equal(1, SaveServices.GetOrCreateSave().GetItemQuantity(Berry));
        World world = Game.Instance.ActiveScene!.World!;
        Assert.Equal(HarvestState.Empty, world.GetEntitiesWith(typeof(CanBeHarvestedComponent)).Single().GetHarvestState().State);
    }

    [Fact]
    public void CutTheWildBerryBushWithTheSword()
    {
        // With the sword unlocked, walk to the bush and swing at it (Attack): the cut drops its berry, which flies to the player.
        Play.Run(Play.NewGame + "/sword\n/blackboard Sword true\nwait 30\nhold S 60\nhold D 50\nwait 10\nJ\nwait 200\n");

        Assert.Equal(1, SaveServices.GetOrCreateSave().GetItemQuantity(Berry));
        World world = Game.Instance.ActiveScene!.World!;
        Assert.Equal(HarvestState.Empty, world.GetEntitiesWith(typeof(CanBeHarvestedComponent)).Single().GetHarvestState().State);
    }

    [Fact]
    public void TheBarnShowsItsStatusUntilClosed()
    {
        // Walk to the barn and open its status (Interact); before it is fixed it is out of order; Escape closes it.
        string printed = Play.Run(Play.NewGame + "hold S 133\nhold A 55\nwait 10\nE\nwait 60\nEscape\nwait 60\n");

        List<string[]> screens = Play.Screens(printed);
        Assert.Contains(screens, s => s.Contains("is under maintenance"));
        Assert.DoesNotContain("is under maintenance", screens[^1]);
    }

    [Fact]
    public void MoveTheFeedIntoTheBarnFeeder()
    {
        // Walk over the chicken feed to the feeder and open it (Interact); select the feed (Down), move one of it
        // to the feeder (T) and confirm (Enter). Open it again and move the rest of the stack (O).
        string printed = Play.Run(Play.NewGame + "hold S 167\nhold A 74\nwait 10\nE\nwait 60\nDown\nwait 10\nT\nwait 30\nEnter\nwait 60\n" +
            "E\nwait 60\nDown\nwait 10\nO\nwait 30\nEnter\nwait 60\n");

        Assert.Contains(Play.Screens(printed), s => s.Contains("Move All") && s.Contains("-1 days"));
        Assert.Equal(0, SaveServices.GetOrCreateSave().GetItemQuantity(ChickenFeed));
        List<Road.Core.Inventory.RuntimeItem> feeder = [];
        Dictionary<Guid, int> index = [];
        ItemServices.FetchChestItems(LibraryServices.GetRoadLibrary().Pets.FeederChest, ref feeder, ref index);
        Assert.Equal(3, feeder.Single(i => i.AssetGuid == ChickenFeed).Quantity);
    }

    [Fact]
    public void TheFeederOpensAgainOnItsEmptySide()
    {
        // Right browses the feeder's side, still empty, and Escape closes it; opened again, Left goes back to the
        // inventory, where the feed is selected (Down) and its stack moved (O) and kept (Enter).
        Play.Run(Play.NewGame + "hold S 167\nhold A 74\nwait 10\nE\nwait 60\nRight\nwait 10\nEscape\nwait 60\n" +
            "E\nwait 60\nLeft\nwait 10\nDown\nwait 10\nO\nwait 30\nEnter\nwait 60\n");

        Assert.Equal(0, SaveServices.GetOrCreateSave().GetItemQuantity(ChickenFeed));
    }

    [Fact]
    public void PickUpTheChickenAndPutItDown()
    {
        // Walk to the chicken and pick it up (Interact): the player holds it and carries it along.
        const string pick = "hold S 210\nhold D 36\nwait 30\nE\nwait 360\nhold W 30\nwait 30\n";
        Play.Run(Play.NewGame + pick);
        World world = Game.Instance.ActiveScene!.World!;
        Entity chicken = world.GetEntitiesWith(typeof(AgentComponent)).Single(e => e.TryFetchChild("Pickup") is not null);
        Assert.Equal(chicken.EntityId, world.GetUniqueEntityPlayer().GetHoldingItem().Item);
        Assert.True(chicken.GetGlobalPosition().Y < 280, $"chicken at {chicken.GetGlobalPosition()}");

        // Interact again puts it down: it lands and can be picked up again.
        Play.Run(Play.NewGame + pick + "E\nwait 300\n");
        world = Game.Instance.ActiveScene!.World!;
        chicken = world.GetEntitiesWith(typeof(AgentComponent)).Single(e => e.TryFetchChild("Pickup") is not null);
        Assert.False(world.GetUniqueEntityPlayer().HasHoldingItem());
        Assert.Equal(0, chicken.GetVerticalPosition().Z);
        Assert.False(chicken.TryFetchChild("Pickup")!.HasDisableInteractOnButtonPress());
    }

    [Fact]
    public void AcceptMonicasChickenAndAdoptIt()
    {
        // At night (/skip) Monica knocks with a chicken and the player is in bed: any key wakes the player, who walks
        // to the front door and peeks (Interact), looks out (Enter), and answers her: Yes takes the chicken.
        string printed = Play.Run(Play.NewGame + "/day 4\n/time 0.1\nwait 420\nhold W 5\nwait 400\nhold A 34\nhold W 62\nwait 10\nE\nwait 60\nEnter\nwait 300\n" +
            "Enter\nwait 60\nhold Enter 50\nwait 120\nEnter\nwait 600\n");
        // Her afternoon sowing, cut short by the new day, was skipped: its skip reaches all six tiles of her field.
        Assert.DoesNotContain("Unable to find target 'tile", printed);

        // She walked it to Thomas's chicken area, where it was adopted: its pet id is its slot in the save.
        World world = Game.Instance.ActiveScene!.World!;
        Entity chicken = world.GetEntitiesWith(typeof(PetIdComponent)).Single();
        PetInformation pet = SaveServices.GetOrCreateSave().GetPetAt(chicken.GetPetId().Id);
        Assert.Equal((PetKind.Chicken, "Pepper", 1), (pet.Kind, pet.Name, SaveServices.GetOrCreateSave().TotalPets));
    }
}
