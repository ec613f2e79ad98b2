using Bang;
using Murder;
using Murder.Services;
using Road.Components.Interactions;
using Road.Services;
using Xunit;

namespace Road.Tests;

[Collection("Game")]
public class CombatTests
{
    /// <summary>Walks east from the start until the enemy there comes to fight.</summary>
    private const string WalkToTheEnemy = "hold D 980\nwait 150\n";

    [Fact]
    public void TheSwordKillsTheEnemyThatHurtThePlayer()
    {
        string printed = Play.Run(Play.NewGame + "/sword\n" + WalkToTheEnemy + string.Concat(Enumerable.Repeat("J\nwait 50\n", 8)));

        World world = Game.Instance.ActiveScene!.World!;
        Assert.Empty(world.GetEntitiesWith(typeof(IsEnemyComponent)));
        Assert.Contains("[log] Journey log: Kill", printed);
        var save = SaveServices.GetOrCreateSave();
        Assert.InRange(save.Health, 1, save.MaxHealthWithModifier - 2);
    }

    [Fact]
    public void HurtHealAndGodmodeChangeWhatThePlayerReceives()
    {
        string printed = Play.Run(Play.NewGame + "/heal 12\n/hurt 3\nwait 30\n/godmode\n/hurt 3\nwait 30\n");
        Assert.Equal(9, SaveServices.GetOrCreateSave().Health);
        Assert.Contains("[/godmode] Player will no longer receive damage.", printed);

        // With godmode off again the enemy's hit lands: 2 damage.
        Play.Run(Play.NewGame + "/heal 12\n" + WalkToTheEnemy);
        Assert.Equal(10, SaveServices.GetOrCreateSave().Health);
    }

    [Fact]
    public void ALaterDeathEndsTheDayWithItsSummaryAndRespawnsTheNextDay()
    {
        string printed = Play.Run(Play.NewGame + "/blackboard TotalOfDeaths 1\n/suicide\nwait 900\nEnter\nwait 300\nEnter\nwait 300\nEnter\nwait 300\n");

        var save = SaveServices.GetOrCreateSave();
        Assert.Equal(2, save.Time.Day);
        Assert.Equal([1], save.Deaths);
        World world = Game.Instance.ActiveScene!.World!;
        Assert.Equal(LibraryServices.GetRoadLibrary().RespawnWorld, world.Guid());
        Assert.Contains("[log] World 'Apartment' created from the save", printed);
        Assert.True(world.GetUniqueEntityPlayer().IsActive);
    }
}
