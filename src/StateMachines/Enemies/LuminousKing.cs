/*
 * Runs a boss that wakes on interaction, then hops at the player and leaves a damage area at each
 * landing. From the fifth landing on, if health is under 66%, it hops back to its home spot,
 * burrows, fires three bullets at the player and rises to resume hopping. It moves to a looping
 * laugh state when the player entity is found destroyed. _startPosition, set when the fight
 * starts, is the burrow home.
 */
using Murder.Messages;
using System;
using System.Collections.Generic;
using Bang.StateMachines;
using Murder.Assets;
using Murder.Attributes;
using System.Numerics;
using Bang;
using Bang.Entities;
using Murder;
using Murder.Services;
using Murder.Utilities;
using Road.Core;
using Road.Services;

namespace Road.StateMachines.Enemies;


public class LuminousKing : StateMachine
{
    private Vector2 _startPosition;
    [GameAssetId(typeof(PrefabAsset))]
    public Guid HitGroundDamageArea = Guid.Empty;

    [GameAssetId(typeof(PrefabAsset))]
    public Guid BulletPrefab = Guid.Empty;
    public LuminousKing() 
    {
        State(WaitToStart);
    }

    private IEnumerator<Wait> WaitToStart()
    {
        yield return Wait.ForMessage<InteractMessage>();
        yield return GoTo(Start);
    }

    private IEnumerator<Wait> Start()
    {
        _startPosition = Entity.GetGlobalPosition();

        Entity? player = World.TryGetUniqueEntityPlayer();
    
        if (player is null)
        {
            yield break;
        }

        // Each pass waits 0.2 and then 0.8 seconds before hopping; if the player is destroyed
        // during the first wait, the routine ends instead of laughing.
        while(true)
        {
            // Make him laugh if the player dies
            if(player.IsDestroyed)
            {
                yield return GoTo(Laugh);
            }

            yield return Wait.ForSeconds(0.2f);

            if(player.IsDestroyed)
            {
                yield break;
            }

            // And jump again!
            yield return Wait.ForSeconds(0.8f);

            yield return GoTo(Jump);
        }
}

    private IEnumerator<Wait> Jump()
    {
        EntityServices.PlaySpriteAnimation(Entity, "idle");

        Entity? player = World.TryGetUniqueEntityPlayer();

        if (player is null)
        {
            yield break;
        }

        Entity? health = Entity.TryFetchChild("Health");

        // This counter is local, so it resets to 3 each time Jump is entered after a burrow.
        int jumpCount = 3;
        while (true)
        {
            // Make him laugh if the player dies
            if (player.IsDestroyed)
            {
                yield return GoTo(Laugh);
            }

            Vector2 playerPosition = player.GetGlobalPosition();
            Vector2 myPosition = Entity.GetGlobalPosition();
            Vector2 delta = (playerPosition - myPosition).Normalized();
            
            // The target and direction are captured before this 0.1-second pause, so the hop aims
            // at where the player was.
            yield return Wait.ForSeconds(0.1f);

            Entity.SetVerticalPosition(0, -250, true);
            Entity.SetVelocity(delta * 200);
            Entity.SetMoveTo(playerPosition);

            yield return Wait.ForMessage<TouchedGroundMessage>();

            // The ground-hit area spawns where the boss lands.
            Game.Data.GetPrefab(HitGroundDamageArea)
                      .CreateAndFetch(World)
                      .SetPosition(Entity.GetGlobalPosition());

            Entity.RemoveMoveTo();

            // If all children are dead,
            if (health.IsDestroyed)
            {
                yield break;
            }

            // Health is read from the "Health" child: with MaxHealth 100, Health 40 gives a
            // 0.4-second rest and Health 70 gives 1.5 seconds.
            var currentHealth = health.GetHealth();

            // If the last one is low, we're not in hurry anymore >:D
            if (currentHealth.Health < (currentHealth.MaxHealth * 0.5f))
            {
                yield return Wait.ForSeconds(0.4f);
            }
            // If we're losing health, let's make him go faster
            else if (currentHealth.Health < (currentHealth.MaxHealth * 0.5f))
            {
                yield return Wait.ForSeconds(0.7f);
            }
            else
            {
                yield return Wait.ForSeconds(1.5f);
            }


            // The post-decrement compares the old value, so 3, 2, 1 and 0 fail and the burrow
            // check first runs on the fifth landing and on every landing after it. For example,
            // with MaxHealth 100, Health 60 burrows while Health 70 keeps hopping.
            if (jumpCount-- < 0)
            {
                // Burrow?
                if (currentHealth.Health < (currentHealth.MaxHealth * 0.66f))
                {
                    yield return GoTo(Burrow);
                }
            }
        }
    }

    private IEnumerator<Wait> Burrow()
    {
        Vector2 myPosition = Entity.GetGlobalPosition();


        // Move till you are in your home!
        Vector2 delta;
        do
        {
            delta = (_startPosition - myPosition).Normalized();

            // Stops hopping once within 10 units of home, comparing the squared distance against
            // 100.
            if ((_startPosition - myPosition).LengthSquared() < float.Pow(10, 2))
            {
                break;
            }

            Entity.SetVerticalPosition(0, -250, true);
            Entity.SetVelocity(delta * 200);
            Entity.SetMoveTo(_startPosition);

            // The position is re-read after each landing, so the distance check uses where the
            // boss actually came down.
            yield return Wait.ForMessage<TouchedGroundMessage>();

            myPosition = Entity.GetGlobalPosition();
        }
        while(true);


        EntityServices.PlaySpriteAnimation(Entity, "burrow");
        yield return Wait.NextFrame;
        yield return Wait.ForMessage<AnimationCompleteMessage>();

        Entity? player = World.TryGetUniqueEntityPlayer();

        if (player is null)
        {
            yield break;
        }

        int shootCount = 3;
        // Runs exactly three times: 3, 2 and 1 pass the post-decrement test.
        while(shootCount-- > 0)
        {
            if (player.IsDestroyed)
            {
                yield return GoTo(Laugh);
            }

            // Spawn bullets and go into shoot position!
            Vector2 bulletFacing = (player.GetGlobalPosition() - myPosition).Normalized();
            // Bullets start from myPosition, the last landing spot before burrowing, and aim at
            // the player's current position.
            SkillServices.ShootProjecile(World, BulletPrefab, myPosition, Factions.Enemies, Entity.EntityId, bulletFacing);
            
            EntityServices.PlaySpriteAnimation(Entity, "burrow-shoot");
            yield return Wait.NextFrame;
            yield return Wait.ForMessage<AnimationCompleteMessage>();
            
            EntityServices.PlaySpriteAnimation(Entity, "burrowed");
            yield return Wait.NextFrame;
            yield return Wait.ForMessage<AnimationCompleteMessage>();
        }

        // Rise!
        EntityServices.PlaySpriteAnimation(Entity, "rise");
        yield return Wait.NextFrame;
        yield return Wait.ForMessage<AnimationCompleteMessage>();

        yield return GoTo(Jump);
    }

    /// <summary>
    /// Idles forever; nothing in this state leaves it.
    /// </summary>
    private IEnumerator<Wait> Laugh()
    {
        while(true)
        {
            yield return Wait.ForSeconds(1.0f);
        }
    }

    public override void OnDestroyed()
    {
        base.OnDestroyed();
    }
}
