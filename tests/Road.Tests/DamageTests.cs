/*
 * Tests the game's DamageSystem on its own. Each test gets a fresh game whose world runs only that
 * system. Enemies are built with health and a damage receiver, hits are sent as damage messages
 * from an attacker entity, and health, the attacker record, invulnerability, fatal messages and
 * resistance are then read back.
 */
using System.Numerics;
using Bang.Components;
using Bang.Entities;
using Murder;
using Murder.Assets;
using Murder.Core;
using Murder.Messages;
using Road.Components;
using Road.Components.Damage;
using Road.Core;
using Xunit;

namespace Road.Tests;

[Collection("Game")]
public class DamageTests : IDisposable
{
    private readonly Game _game = new(new RoadGame());
    private readonly MonoWorld _world;
    private readonly Entity _attacker;

    public DamageTests()
    {
        // Begin must run before the asset is added and the world transition is queued.
        _game.Begin();
        // A world asset listing the game's DamageSystem, loaded as the game loads worlds.
        Type damageSystem = typeof(RoadGame).Assembly.GetType("Road.Systems.DamageSystem", throwOnError: true)!;
        WorldAsset asset = new() { Systems = [(damageSystem, true)] };
        Game.Data.AddAsset(asset);
        _game.QueueWorldTransition(asset.Guid);
        // The queued transition only takes effect on a Step, so the world is read after it.
        _game.Step();
        _world = _game.ActiveScene!.World!;
        _attacker = _world.AddEntity(new PositionComponent(0, 0));
    }

    public void Dispose()
    {
        _game.Close();
        _game.Dispose();
    }

    private Entity Enemy(int health, params IComponent[] extra) =>
        _world.AddEntity([new PositionComponent(10, 10), new DamageReceiverComponent(), new HealthComponent(health, health), .. extra]);

    // What DamageColliderSystem sends on a hit.
    private void Hit(Entity enemy, int damage) =>
        enemy.SendDamageReceivedMessage(_attacker.EntityId, enemy.EntityId, Vector2.Zero, new DamageInfo(damage));

    [Fact]
    public void HitTakesHealthThenIgnoresHitsUntilInvulnerabilityEnds()
    {
        Entity enemy = Enemy(10);

        Hit(enemy, 3);
        _game.Step();
        // 10 health less a 3-damage hit leaves 7.
        Assert.Equal(7, enemy.GetHealth().Health);
        Assert.Equal(_attacker.EntityId, enemy.GetAttackedBy().Attacker);

        Hit(enemy, 3); // right away: still invulnerable
        _game.Step();
        Assert.Equal(7, enemy.GetHealth().Health);

        for (int i = 0; i < 8; i++) _game.Step(); // past the enemy's 0.1s of invulnerability
        Hit(enemy, 3);
        // Health is read without a Step, so the hit is handled as its message is sent.
        Assert.Equal(4, enemy.GetHealth().Health);
    }

    [Fact]
    public void FatalHitSendsFatalMessageButClampedHealthStopsAtOne()
    {
        Entity enemy = Enemy(2);
        Hit(enemy, 5);
        Assert.Equal(0, enemy.GetHealth().Health);
        Assert.True(enemy.HasMessage<FatalDamageMessage>());

        // Without the clamp, 2 health less 5 damage gives 0 and a fatal message; with it, health
        // stops at 1 and no fatal message is sent.
        Entity clamped = Enemy(2, new ClampHealthOnOneComponent());
        Hit(clamped, 5);
        Assert.Equal(1, clamped.GetHealth().Health);
        Assert.False(clamped.HasMessage<FatalDamageMessage>());
    }

    [Fact]
    public void ResistanceReducesDamageFlatOrByPercent()
    {
        Entity flat = Enemy(10, new ResistDamageComponent(2));
        Hit(flat, 5);
        // The integer argument takes 2 off the hit: 5 - 2 = 3 damage, so 10 becomes 7.
        Assert.Equal(7, flat.GetHealth().Health);

        Entity percent = Enemy(10, new ResistDamageComponent(0.5f));
        Hit(percent, 6);
        // The float argument halves the hit: 6 × 0.5 = 3 damage, so 10 becomes 7.
        Assert.Equal(7, percent.GetHealth().Health);
    }
}
