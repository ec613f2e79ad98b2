/*
 * Runs a stationary shooter that waits until the player comes within 190 units of its starting
 * spot, or until it is attacked. It then fires volleys of three aimed bullets and returns to
 * watching. While no player entity exists, or while the player is inactive, it idles and polls
 * once a second. Each state hands off through GoTo, so Start, Attack and PlayerDead form a cycle.
 */
using Road.Core;
using Road.Services;
using Murder.Messages;
using Murder.Core.Graphics;
using System;
using Bang.StateMachines;
using Murder.Assets;
using Murder.Attributes;
using Bang;
using Bang.Entities;
using Murder.Services;
using Murder.Utilities;
using System.Numerics;

namespace Road.StateMachines.Enemies;


public class Sunflower : StateMachine
{
    [GameAssetId(typeof(PrefabAsset))]
    public Guid BulletPrefab = Guid.Empty;
    public Sunflower() 
    {
        State(Start);
    }

    private IEnumerator<Wait> Start()
    {
        // Find the player
        Entity? player;
        // This is the squared radius, 36100, compared against the squared distance.
        float visionRadiusSq = float.Pow(190, 2);
        
        // The body ends with yield break, so this acts as a single null check rather than a loop.
        while((player = World.TryGetUniqueEntityPlayer()) is null)
        {
            yield return GoTo(PlayerDead);
            yield break;
        }

        Vector2 startPosition = Entity.GetPosition().ToVector2();
        while(true)
        {
            if(!player.IsActive)
            {
                yield return GoTo(PlayerDead);
            }

            if (Entity.HasAttackedBy() ||
                (player.GetGlobalPosition() - startPosition).LengthSquared() < visionRadiusSq)
            {
                yield return Wait.ForSeconds(0.8f);
                yield return GoTo(Attack);
            }
            yield return Wait.NextFrame;
        }
    }

    private IEnumerator<Wait> PlayerDead()
    {
        EntityServices.PlaySpriteAnimation(Entity, "idle");
        Entity? player;
        // Only checks that a player entity exists, not that it is active.
        while ((player = World.TryGetUniqueEntityPlayer()) is null)
        {
            yield return Wait.ForSeconds(1.0f);
        }

        yield return GoTo(Start);
    }

    private IEnumerator<Wait> Attack()
    {
        Entity? player = World.TryGetUniqueEntityPlayer();

        if(player is null)
        {
            yield return GoTo(PlayerDead);
            yield break;
        }
        Vector2 myPosition = Entity.GetGlobalPosition();

        // Attack!
        while(true)
        {
            if (!player.IsActive)
            {
                yield return GoTo(PlayerDead);
            }

            // Shoot 3 bullets
            int shootCount = 3;
            // The post-decrement gives exactly three shots: 3, 2 and 1 pass.
            while (shootCount-- > 0)
            {
                // Shoot to the player
                EntityServices.PlaySpriteAnimationNext(Entity, "shoot", "idle");
                // Wait until the sprite says to shoot
                yield return Wait.ForMessage<AnimationEventMessage>();
                // Reached once the sprite sends its animation event; the bullet fires here, and
                // the routine then waits for the shoot animation to finish.
                if (!player.IsActive)
                {
                    yield return GoTo(PlayerDead);
                }

                // The aim uses the position captured when Attack began.
                Vector2 bulletFacing = (player.GetGlobalPosition() - myPosition).Normalized();
                SkillServices.ShootProjecile(World, BulletPrefab, myPosition, Factions.Enemies, Entity.EntityId, bulletFacing);

                yield return Wait.ForMessage<AnimationCompleteMessage>();
            }
            // Sleeping frames
            yield return Wait.ForSeconds(1.6f);

            // Restart cycle
            yield return GoTo(Start);
        }
    }
}
