/*
 * Handles DamageReceivedMessage on damage receivers that are not indestructible. Hits during
 * temporary invulnerability are ignored. Otherwise the message may be forwarded to the parent, and
 * ResistDamage can turn the hit into a miss or reduce it. The amount is then subtracted from save
 * health when the root is the player, or from the HealthComponent for other entities. Afterwards
 * the system draws the hit, starts invulnerability, and plays feedback and animations. It also
 * fires on-damage interactions, alerts nearby AI for non-player hits, and finally sends
 * FatalDamageMessage or tries a stun.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Interactions;
using Bang.Systems;
using Murder;
using Murder.Components;
using Murder.Core.Geometry;
using Murder.Messages;
using Murder.Save;
using Murder.Services;
using Murder.Utilities;
using Road;
using Road.Assets;
using Road.Components;
using Road.Components.Damage;
using Road.Components.Interactions;
using Road.Core;
using Road.Interactions;
using Road.Messages;
using Road.Services;

namespace Road.Systems;

[Filter(typeof(DamageReceiverComponent))]
[Filter(ContextAccessorFilter.NoneOf, typeof(IndestructibleComponent))]
[Messager(typeof(DamageReceivedMessage))]
internal class DamageSystem : IMessagerSystem
{
    /// <summary>
    /// Length of the invulnerability window set after each accepted hit. The player gets the longer
    /// window on the next line.
    /// </summary>
    private const float INVULNERABILITY_DURATION = 0.1f;
    private const float INVULNERABILITY_DURATION_PLAYER = 0.4f;
    /// <summary>
    /// Size of the area around the hit position that AiServices.Alert uses to draw others into the
    /// fight.
    /// </summary>
    private const int AGGRO_AREA_SIZE = 64;
    /// <summary>
    /// Used when the damage info gives no positive stun duration.
    /// </summary>
    private const float DEFAULT_STUN_DURATION = 0.1f;

    public void OnMessage(World world, Entity entity, IMessage message)
    {
        DamageReceivedMessage damage = (DamageReceivedMessage)message;
        // This check comes first, so a blocked hit is not forwarded to the parent either.
        if (entity.TryGetTemporaryInvulnerability() is { HasExpired: false })
        {
            return;
        }

        DamageReceiverComponent receiver = entity.GetDamageReceiver();
        if (receiver.Properties.HasFlag(DamageReceiverProperties.BroadcastDamageToParent))
        {
            // The parent receives the raw message before resistance and applies its own rules to
            // it.
            entity.TryFetchParent()?.SendMessage(damage);
        }

        // The player check uses the root, so a child part of the player counts as the player and
        // adds the Player damage flag.
        Entity root = entity.FindRootEntity() ?? entity;
        bool isPlayer = root.HasPlayer();
        DamageInfo info = damage.Info;
        DamageType type = isPlayer ? info.Type | DamageType.Player : info.Type;
        // Negative damage is clamped to 0, so a hit can never heal.
        int amount = Math.Max(0, info.Damage);
        System.Numerics.Vector2 position = entity.GetGlobalPosition();

        if (entity.TryGetResistDamage() is ResistDamageComponent resist)
        {
            // A miss draws 0 with the Miss flag and returns before any health change,
            // invulnerability or other effect.
            if (Game.Random.TryWithChanceOf(resist.MissChance))
            {
                CombatServices.DrawHit(world, 0, position, type | DamageType.Miss);
                return;
            }

            // For example, amount 10 with ReduceFlat 2 and ReducePercent 0.5 gives (10 - 2) * 0.5
            // = 4. Amount 1 with ReduceFlat 3 clamps to 0 and is marked FullyResisted.
            int resisted = Math.Max(0, Calculator.RoundToInt((amount - resist.ReduceFlat) * (1 - resist.ReducePercent)));
            if (resisted == 0 && amount > 0)
            {
                type |= DamageType.FullyResisted;
            }
            amount = resisted;
        }

        // Non-lethal damage and a clamp on one never take health below 1.
        bool nonLethal = type.HasFlag(DamageType.NonLethal) || root.HasClampHealthOnOne() || entity.HasClampHealthOnOne();
        bool fatal = false;
        // An entity with neither a player root nor a HealthComponent loses no health and is never
        // fatal, but still gets every effect below.
        if (isPlayer)
        {
            RoadSaveData save = SaveServices.GetOrCreateSave();
            // A player already at 0 health ignores further hits entirely.
            if (save.Health <= 0)
            {
                return;
            }

            // For example, health 3 and amount 5 gives 1 when non-lethal, or 0 and fatal
            // otherwise.
            save.SetPlayerHealth(world, Math.Max(nonLethal ? 1 : 0, save.Health - amount));
            fatal = save.Health <= 0;
        }
        else if (entity.TryGetHealth() is HealthComponent health)
        {
            if (health.Health <= 0)
            {
                return;
            }

            // The non-lethal floor is capped by the current health, so the clamp never raises it.
            health.Health = Math.Max(nonLethal ? Math.Min(1, health.Health) : 0, health.Health - amount);
            entity.SetHealth(health);
            fatal = health.Health <= 0;
        }

        // Zero-damage hits are still drawn unless the receiver sets DoNotDisplayOnZero.
        if (amount > 0 || !receiver.Properties.HasFlag(DamageReceiverProperties.DoNotDisplayOnZero))
        {
            CombatServices.DrawHit(world, amount, position, type);
        }

        entity.SetTakingDamage(damage.FromId, Game.Now);
        // Invulnerability is set after every hit that was not a miss, even one of zero damage.
        // This spaces out repeated hits such as the ticks DamageOverTimeSystem sends.
        entity.SetTemporaryInvulnerability(isPlayer ? INVULNERABILITY_DURATION_PLAYER : INVULNERABILITY_DURATION);

        if (entity.TryGetFeedbackOnHit() is FeedbackOnHitComponent feedback)
        {
            ApplyDamageFeedback(entity, feedback);
        }

        if (info.HitAnimation.HasValue && AssetServices.TryCreate(world, info.HitAnimation.Guid) is Entity hit)
        {
            hit.SetGlobalPosition(position);
        }

        if (entity.TryGetPlayAnimationOnDamage() is PlayAnimationOnDamageComponent playAnimation)
        {
            if (playAnimation.CustomGuid is Guid sprite)
            {
                entity.SetSprite(new SpriteComponent(sprite));
            }
            entity.PlaySpriteAnimation(playAnimation.Animations);
            if (playAnimation.OnAnimationComplete is DestroyOnAnimationCompleteComponent onComplete)
            {
                entity.SetDestroyOnAnimationComplete(onComplete);
            }
            // Clearing the SOLID layer lets the entity stop blocking movement once it has been
            // hit.
            if (playAnimation.RemoveSolid && entity.TryGetCollider() is ColliderComponent collider)
            {
                entity.SetCollider(collider.WithoutLayerFlag(Murder.Core.Physics.CollisionLayersBase.SOLID));
            }
            // OnlyOnce removes the component, so later hits skip this whole block.
            if (playAnimation.OnlyOnce)
            {
                entity.RemovePlayAnimationOnDamage();
            }
        }

        // The dealer must still exist. Zero-damage hits interact only when InteractOnDamageZero is
        // set.
        if (world.TryGetEntity(damage.FromId) is Entity dealer && entity.TryGetInteractOnDamage() is InteractOnDamageComponent interactOnDamage &&
            (amount > 0 || interactOnDamage.Properties.HasFlag(InteractOnDamageProperties.InteractOnDamageZero)))
        {
            SendInteractionOnDamage(world, dealer, entity, interactOnDamage);
        }

        // AttackedBy is stamped on the root with the current time, and AttackedByCleanupSystem
        // removes it one fixed step later.
        if (!isPlayer)
        {
            // A hit enemy knows its attacker and draws the ones around it into the fight.
            root.SetAttackedBy(Game.Now, damage.FromId);
            AiServices.Alert(world, position, AGGRO_AREA_SIZE, damage.FromId);
        }

        // A fatal hit returns here, so no stun is attempted.
        if (fatal)
        {
            entity.SendMessage(new FatalDamageMessage(damage.FromId));
            return;
        }

        // A non-player root is sent a stun message. The player root is stunned only when it has
        // CanBeStunned.
        if (info.StunChance > 0)
        {
            float duration = info.StunDuration > 0 ? info.StunDuration : DEFAULT_STUN_DURATION;
            if (!isPlayer)
            {
                root.SendStunMessage(info.StunChance, duration, false);
            }
            else if (root.HasCanBeStunned())
            {
                AiServices.TryToStun(root, new StunMessage(info.StunChance, duration, false), info.StunChance, duration);
            }
        }
    }

    /// <summary>
    /// Each effect is independent: a squish needs a positive amount, and a vertical push needs a
    /// non-zero ZVelocity, which is applied negated.
    /// </summary>
    private static void ApplyDamageFeedback(Entity entity, FeedbackOnHitComponent squish)
    {
        if (squish.SquishAmount > 0f)
        {
            entity.SetSquish(EaseKind.CubeInOut, Game.Now, squish.SquishDuration, squish.SquishAmount);
        }

        if (squish.ZVelocity != 0f)
        {
            EntityServices.AddVerticalVelocity(entity, -squish.ZVelocity);
        }
    }

    private static void SendInteractionOnDamage(World world, Entity damageDealerEntity, Entity entity, InteractOnDamageComponent interactOnDamage)
    {
        // With OnlyFromPlayer set, hits from dealers that PlayerServices does not count as the
        // player are ignored. Otherwise the SimpleInteraction runs if one is set, or an interact
        // message goes to the damaged entity with the dealer as interactor.
        if (interactOnDamage.Properties.HasFlag(InteractOnDamageProperties.OnlyFromPlayer) &&
            !PlayerServices.IsFromPlayer(world, damageDealerEntity))
        {
            return;
        }

        // It will try to fetch the interactive component on the dealer.
        IInteractiveComponent? interactiveComponent = interactOnDamage.SimpleInteraction;
        if (interactiveComponent is not null)
        {
            interactiveComponent.Interact(world, damageDealerEntity, entity);
        }
        else
        {
            entity.SendInteractMessage(damageDealerEntity);
        }
    }
}
