using System.Numerics;
using System.Reflection;
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Helpers;
using Murder.Services;
using Murder.Utilities;
using Road.Components;
using Road.Components.Interactions;
using Road.Services;
using Road.StateMachines.AiStates;
using Road.StateMachines.Enemies;
using Xunit;

namespace Road.Tests;

[Collection("Game")]
public class CombatTests
{
    /// <summary>Walks east from the start over the sword on the floor, and waits for the enemy that sees the player there.</summary>
    private const string WalkToTheEnemy = "hold D 1010\nwait 150\n";

    [Fact]
    public void ThePickedUpSwordKillsTheEnemyThatHurtThePlayer()
    {
        string printed = Play.Run(Play.NewGame + WalkToTheEnemy + string.Concat(Enumerable.Repeat("J\nwait 50\n", 8)));

        World world = Game.Instance.ActiveScene!.World!;
        Assert.Empty(world.GetEntitiesWith(typeof(IsEnemyComponent)));
        Assert.Contains("[log] Journey log: Kill", printed);
        var save = SaveServices.GetOrCreateSave();
        Assert.Equal(1, save.GetItemQuantity(LibraryServices.GetRoadLibrary().Sword));
        Assert.InRange(save.Health, 1, save.MaxHealthWithModifier - 2);
    }

    /// <summary>The enemy's own damage area (<c>assets/prefabs/EnemyHit.json</c>).</summary>
    private static readonly Guid EnemyHit = new("37ea234a-3e7d-40c4-bd66-3cacc248ac26");

    [Fact]
    public void AChargeCutShortTakesItsDamageAreaAway()
    {
        Play.Run(Play.NewGame);
        World world = Game.Instance.ActiveScene!.World!;
        Entity enemy = world.GetEntitiesWith(typeof(IsEnemyComponent)).Single();
        ChargeState charge = new();
        typeof(ChargeState).GetField("JumpHeight")!.SetValue(charge, 0f);
        typeof(ChargeState).GetField("DamagePrefab")!.SetValue(charge, EnemyHit);

        // Two moves toward the player, then the charge's first frame; then the state machine leaves the state.
        IEnumerator<Wait> routine = charge.State(world, enemy, world.GetUniqueEntityPlayer().EntityId);
        for (int i = 0; i < 3; i++) routine.MoveNext();
        Entity damage = enemy.TryFetchChildWithComponent<DamageDealerComponent>()!;
        routine.Dispose();
        Assert.True(damage.IsDestroyed);
    }

    [Fact]
    public void AWaitStateWaitsItsTimeOnAnEnemyThatIsNotStunned()
    {
        Play.Run(Play.NewGame);
        World world = Game.Instance.ActiveScene!.World!;
        object wait = new StateWait();
        typeof(StateWait).GetField("WaitForTime")!.SetValue(wait, 1f);

        IEnumerator<Wait> routine = ((StateWait)wait).State(world, world.GetEntitiesWith(typeof(IsEnemyComponent)).Single());
        Assert.True(routine.MoveNext());
        Assert.Equal(1f, routine.Current.Seconds);
    }

    [Fact]
    public void TheBurrowedLuminousKingShootsAtThePlayer()
    {
        Play.Run(Play.NewGame);
        World world = Game.Instance.ActiveScene!.World!;
        Vector2 player = world.GetUniqueEntityPlayer().GetGlobalPosition();
        // Back at its start, 100 right of the player, it burrows and shoots its first bullet.
        LuminousKing king = new() { BulletPrefab = EnemyHit };
        typeof(LuminousKing).GetField("_startPosition", BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(king, player + new Vector2(100, 0));
        world.AddEntity(new PositionComponent(player.X + 100, player.Y), new StateMachineComponent<LuminousKing>(king));
        var routine = (IEnumerator<Wait>)typeof(LuminousKing).GetMethod("Burrow", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(king, null)!;
        for (int i = 0; i < 3; i++) routine.MoveNext();

        Entity bullet = world.GetEntitiesWith(typeof(DamageDealerComponent)).Single();
        Assert.Equal(Direction.Left, bullet.TryGetFacing()?.Direction);
        Assert.InRange(bullet.GetGlobalPosition().X, player.X + 1, player.X + 99);
    }

    [Fact]
    public void DashPushesThePlayerFurtherThanWalkingInTheSameTime()
    {
        // D is down for 40 frames, Left Shift pressed in them: walking alone at the player's speed 90 goes at most 60.
        Play.Run(Play.NewGame + "/blackboard Dash true\ndown D\nwait 10\nLeftShift\nwait 28\nup D\n");

        float x = Game.Instance.ActiveScene!.World!.GetUniqueEntityPlayer().GetGlobalPosition().X;
        Assert.True(x > 60 + 20, $"player at x {x}");
    }

    [Fact]
    public void HurtHealGodmodeAndKillChangeWhatThePlayerAndTheEnemyReceive()
    {
        string printed = Play.Run(Play.NewGame + "/heal 12\n/hurt 3\nwait 30\n/godmode\n/hurt 3\nwait 30\n");
        Assert.Equal(9, SaveServices.GetOrCreateSave().Health);
        Assert.Contains("[/godmode] Player will no longer receive damage.", printed);

        // Without godmode the enemy's hits land, 2 damage each; /kill takes what is on screen but the player.
        printed = Play.Run(Play.NewGame + "/heal 12\n" + WalkToTheEnemy + "/kill\nwait 10\n");
        int health = SaveServices.GetOrCreateSave().Health;
        Assert.True(health < 12 && (12 - health) % 2 == 0, $"health {health}");
        Assert.Contains("[/kill] Successfully commited murder.", printed);
        Assert.Empty(Game.Instance.ActiveScene!.World!.GetEntitiesWith(typeof(IsEnemyComponent)));
    }

    [Fact]
    public void TheEnemyKillsThePlayerWhoseFirstDeathRespawnsTheNextDayAndALaterDeathEndsTheDayWithItsSummary()
    {
        const string die = "/suicide\nwait 900\nEnter\nwait 300\nEnter\nwait 300\nEnter\nwait 300\n";
        string printed = Play.Run(Play.NewGame + WalkToTheEnemy + "wait 1200\n" + die);

        // The first death's cutscene lays its dark palettes (read from their images) and wakes the player the next day.
        Assert.Contains("[log] I died after obtaining the sword.", printed);
        Assert.DoesNotContain("[error]", printed.Split("I died after obtaining the sword.")[1].Split("World 'Apartment' created from the save")[0]);
        var save = SaveServices.GetOrCreateSave();
        Assert.Equal(3, save.Time.Day);
        Assert.Equal([1, 2], save.Deaths);
        Assert.Equal(2, save.GameplayBlackboard.TotalOfDeaths);
        World world = Game.Instance.ActiveScene!.World!;
        Assert.Equal(LibraryServices.GetRoadLibrary().RespawnWorld, world.Guid());
        Assert.Contains("[log] World 'Apartment' created from the save", printed);
        Assert.True(world.GetUniqueEntityPlayer().IsActive);
    }

    [Fact]
    public void TheApartmentRebuiltFromTheSaveAfterADeathLetsThePlayerWalkAndPause()
    {
        // The game over writes the world under its cinematic border, which is runtime-only: the rebuilt world holds none,
        // so the player, back at the start (0, 0), walks right and Escape opens the pause menu.
        string printed = Play.Run(Play.NewGame + "/suicide\nwait 900\nhold D 30\nEscape\nwait 60\n");

        string reloaded = printed.Split("[log] World 'Apartment' created from the save")[1];
        Assert.True(Game.Instance.ActiveScene!.World!.GetUniqueEntityPlayer().GetGlobalPosition().X > 20);
        Assert.Contains("[screen] Backpack", reloaded);
    }
}
