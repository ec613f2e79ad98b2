/*
 * Spawns a ghost after-image that lives briefly. While it lives, it can strike back once at the
 * first enemy hurtbox that touches it. On start it puts a cooldown buff on the player, or removes
 * itself at once if that buff is already there. It marks save-data flags for using the ghost dash
 * and for attacking with it. A collision on an enemy switches the state machine from the idle
 * animation routine to Rebuke, which spawns a short-lived damage area toward the target.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Core.Graphics;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Messages;
using Murder.Messages.Physics;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Messages;
using Road.Services;
using System.Collections.Immutable;
using System.Numerics;

namespace Road.StateMachines.Skills;

public class DashAfterImage : StateMachine
{
    /// <summary>
    /// Buff added to the player on spawn; while the save holds it, new after-images destroy
    /// themselves at once.
    /// </summary>
    [GameAssetId<BuffAsset>]
    [Serialize]
    private readonly Guid _cooldownBuff = Guid.Empty;

    /// <summary>
    /// Game.Now at spawn, used by Rebuke to delay the counterattack until 0.7 seconds after
    /// spawning.
    /// </summary>
    private float _creationTime;
    private int _target;
    private bool _triggered;

    public DashAfterImage()
    {
        State(Start);
    }

    IEnumerator<Wait> Start()
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        if (save.HasBuff(_cooldownBuff))
        {
            Entity.Destroy();
            yield break;
        }

        // The flag is written only the first time.
        if (!save.GameplayBlackboard.UsedGhostDash)
        {
            SaveServices.SetGameplayValue("UsedGhostDash", true);
        }
        _creationTime = Game.Now;
        
        Entity player = PlayerServices.GetOrCreatePlayer(World);
        save.AddBuff(World, player, _cooldownBuff, true);

        EntityServices.PlaySpriteAnimation(Entity, "appear", "defend_s");
        // Waits for the appear animation to finish, with 0.8 as the time limit.
        yield return Wait.ForMessage<AnimationCompleteMessage>(0.8f);
        EntityServices.PlaySpriteAnimation(Entity, "defend_s");
        yield return Wait.ForSeconds(1.1f);

        EntityServices.PlaySpriteAnimation(Entity, "disappear");
        Entity.SetDoNotLoop();
        yield return Wait.ForMessage<AnimationCompleteMessage>(0.8f);

        Entity.Destroy();
    }

    protected override void OnMessage(IMessage message)
    {
        // After the first trigger all further messages are ignored, so only one counterattack
        // happens.
        if (_triggered)
        {
            return;
        }

        if (message is OnCollisionMessage collision)
        {
            Entity? collisionEntity = World.TryGetEntity(collision.EntityId);
            // Only a damage receiver whose parent is in the Enemies faction counts; the id stored
            // is that of the collider entity itself, not its parent.
            if (collisionEntity?.HasDamageReceiver() == true)
            {
                Entity? parent = collisionEntity.TryFetchParent();
                if (parent != null)
                {
                    FactionComponent? parentFaction = parent.TryGetFaction();
                    if (parentFaction?.Faction == Core.Factions.Enemies)
                    {
                        _target = collisionEntity.EntityId;
                        _triggered = true;
                        Transition(Rebuke);
                    }
                }
            }
        }
    }

    IEnumerator<Wait> Rebuke()
    {
        // A ghost hit right after spawning still waits until 0.7 seconds after creation before
        // attacking.
        while (Game.Now - _creationTime < 0.7f)
        {
            yield return Wait.NextFrame;
        }

        // animation
        Vector2 position;
        Vector2 direction;
        {
            position = EntityServices.GetGlobalPositionIfValid(Entity) ?? Vector2.Zero;

            Entity? targetEntity = World.TryGetEntity(_target);
            // If the target was removed during the wait, no attack is made.
            if (targetEntity == null)
            {
                Entity.Destroy();
                yield break;
            }

            direction = (EntityServices.GetGlobalPositionIfValid(targetEntity) ?? Vector2.Zero) - position;
            Direction cardinal = DirectionHelper.FromVectorCardinal(direction);
            // Only the flip flag from the cardinal conversion is used, to mirror the sprite.
            bool flip = DirectionHelper.ToCardinalFlipped(cardinal).Item2;

            EntityServices.PlaySpriteAnimation(Entity, "attack");
            Entity.SetDoNotLoop();
            Entity.SetFacing(cardinal);
            Entity.SetFlipSprite(flip ? ImageFlip.Horizontal : ImageFlip.None);
            yield return Wait.ForSeconds(0.5f);
        }

        // create attack
        {
            RoadSaveData save = SaveServices.GetOrCreateSave();
            // Damage is rolled from the save's attack range at strike time, with the save's stun
            // chance.
            int damage = save.Attack.GetRandom(Game.Random);

            // The hit area sits 10 units from the ghost toward the target, is a radius-40 circle
            // and carries the Player faction.
            World.AddEntity([
                new PositionComponent(position + Vector2Extensions.NormalizedWithSanity(direction) * 10),
                new DamageDealerComponent(new Core.DamageInfo(damage, save.StunChance,0.1f), 4),
                new FactionComponent(Core.Factions.Player),
                new ColliderComponent(new Murder.Core.Geometry.CircleShape(40f), 2, Color.Red),                
            ]);

            // Waits for the attack animation to finish, with 2 as the time limit, before removing
            // the ghost.
            yield return Wait.ForMessage<AnimationCompleteMessage>(2);

            if (!save.GameplayBlackboard.AttackedWithGhostDash)
            {
                SaveServices.SetGameplayValue("AttackedWithGhostDash", true);
            }
            Entity.Destroy();
        }
    }
}
