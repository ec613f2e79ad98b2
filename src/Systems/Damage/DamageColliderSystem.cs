/*
 * Deals contact damage. A collision with a dealer is filtered, and each accepted receiver is
 * either hit at once through CheckAndSendHit or queued with a DelayMessage.
 * ChooseEntitiesToDamageSystem later calls the same static method for queued receivers.
 * FixedUpdate counts down each dealer's lifetime and removes the dealer as its RemoveStyle says
 * once the count reaches zero. CheckAndSendHit resolves frontal and plain shields before sending
 * damage. AlertAttacker records each receiver on the dealer's DamageHitComponent, which
 * DestroyOnAttackSystem watches.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder.Components;
using Murder.Helpers;
using Murder.Messages.Physics;
using Murder.Utilities;
using Road.Components;
using Road.Services;
using System.Numerics;

namespace Road.Systems.Damage;

[Filter(typeof(PositionComponent), typeof(ColliderComponent), typeof(DamageDealerComponent))]
[Messager(typeof(OnCollisionMessage))]
public class DamageColliderSystem : IFixedUpdateSystem, IMessagerSystem
{
    public void FixedUpdate(Context context)
    {
        foreach (Entity e in context.Entities)
        {
            if (!e.IsActive)
            {
                continue;
            }

            DamageDealerComponent dealer = e.GetDamageDealer();
            if (dealer.Remove == RemoveStyle.None)
            {
                continue;
            }

            // A CurrentDuration below 1 means no count is running, so the count starts from
            // Duration. Example: Duration 3 is stored as 2, then 1, then 0 on the third tick,
            // which removes the dealer.
            int duration = dealer.CurrentDuration;
            if (dealer.CurrentDuration < 1)
            {
                duration = dealer.Duration;
            }

            // Dealers with Duration 1 are decremented only once a hit has set the count, so they
            // are removed only after a hit sets the count to 1 and a later tick takes it to 0.
            if (duration >= 1 && (dealer.Duration > 1 || dealer.CurrentDuration >= 1))
            {
                duration--;
                e.SetDamageDealer(dealer with { CurrentDuration = duration });
            }

            // With Duration 0 and no count running, duration is 0 here, so such a dealer is
            // removed on its first tick.
            if (duration == 0)
            {
                switch (dealer.Remove)
                {
                    case RemoveStyle.None:
                        break;

                    case RemoveStyle.Destroy:
                        e.Destroy();
                        break;

                    case RemoveStyle.Deactivate:
                        // The component is replaced by its Reset() value before the entity is
                        // deactivated.
                        e.SetDamageDealer(dealer.Reset());
                        e.Deactivate();
                        break;

                    default:
                        e.RemoveCollider();
                        e.RemoveDamageDealer();
                        break;
                }
            }
        }
    }

    public void OnMessage(World world, Entity entity, IMessage message)
    {
        OnCollisionMessage collision = (OnCollisionMessage)message;
        if (collision.EntityId == entity.EntityId)
        {
            return;
        }

        if (collision.Movement == CollisionDirection.Exit)
        {
            return;
        }

        Entity? receiver = world.TryGetEntity(collision.EntityId);
        if (receiver is null)
        {
            return;
        }

        if (receiver.TryGetDamageReceiver() is null)
        {
            return;
        }

        if (receiver.TryGetTemporaryInvulnerability() is { HasExpired: false })
        {
            return;
        }

        if (!FactionServices.ShouldDamageBecauseOfFaction(world, entity, receiver))
        {
            return;
        }

        DamageDealerComponent dealer = entity.GetDamageDealer();
        // Setting the count to 1 makes FixedUpdate take it to 0 on the next fixed tick and remove
        // the dealer.
        entity.SetDamageDealer(dealer with { CurrentDuration = 1 });

        if (entity.HasDelayedDamageCheck())
        {
            // Delayed dealers only queue the receiver here; ChooseEntitiesToDamageSystem decides
            // which queued receivers are hit.
            entity.SendDelayMessage(receiver);
            return;
        }

        CheckAndSendHit(world, entity, receiver);
    }

    public static void CheckAndSendHit(World world, Entity damageDealerEntity, Entity damageReceiverEntity)
    {
        if (damageReceiverEntity.TryGetDamageReceiver() is not DamageReceiverComponent receiverComponent)
        {
            return;
        }

        if (damageDealerEntity.TryGetDamageDealer() is not DamageDealerComponent dealerComponent)
        {
            return;
        }

        Entity? shieldEntity = null;
        if (damageReceiverEntity.HasFrontalShield())
        {
            shieldEntity = damageReceiverEntity;
        }

        // When both the receiver and its parent have a frontal shield, the parent's shield is
        // used.
        Entity parent = damageReceiverEntity.TryFetchParent() ?? damageReceiverEntity;
        if (parent.HasFrontalShield())
        {
            shieldEntity = parent;
        }

        if (shieldEntity is not null)
        {
            Vector2 shieldDirection = DirectionHelper.ToVector(shieldEntity.GetFacing().Direction);

            float dot;
            if (damageDealerEntity.TryGetFacing() is FacingComponent dealerFacing)
            {
                dot = Vector2.Dot(DirectionHelper.ToVector(dealerFacing.Direction), shieldDirection);
            }
            else
            {
                dot = Vector2.Dot((shieldEntity.GetGlobalPosition() - damageDealerEntity.GetGlobalPosition()).Normalized(), shieldDirection);
            }

            // The hit is blocked when the directions are more than 120 degrees apart. Example: a
            // shield facing right (1, 0) with a dealer standing to its right gives the vector (-1,
            // 0) and dot -1, so the hit is blocked.
            if (dot < -0.5f)
            {
                CombatServices.DrawHit(world, 0, damageReceiverEntity.GetGlobalPosition(), dealerComponent.Info.Type);
                parent.SendAnimationEventMessage("hit-shield");
                AlertAttacker(damageDealerEntity, damageReceiverEntity, receiverComponent);
                return;
            }
        }

        // A plain shield blocks from every direction unless DisableShield is present. Both blocked
        // paths still record the hit on the dealer through AlertAttacker.
        if (damageReceiverEntity.HasShield() && !damageReceiverEntity.HasDisableShield())
        {
            parent.SendAnimationEventMessage("hit-shield");
            damageReceiverEntity.SendHitShieldMessage();
            parent.SendHitShieldMessage();

            CombatServices.DrawHit(world, 0, damageReceiverEntity.GetGlobalPosition(), dealerComponent.Info.Type);
            AlertAttacker(damageDealerEntity, damageReceiverEntity, receiverComponent);
            return;
        }

        AlertAttacker(damageDealerEntity, damageReceiverEntity, receiverComponent);

        if (damageReceiverEntity.TryGetOverrideStatusOnDamage() is OverrideStatusOnDamageComponent overrideStatus &&
            overrideStatus.ExtraAmountSwordHit != 0)
        {
            SaveServices.GetOrCreateSave().AmountSwordHitEnemy += overrideStatus.ExtraAmountSwordHit;
        }

        if (damageReceiverEntity.HasFaction())
        {
            damageDealerEntity.SendAnimationEventMessage("hit");
        }

        Vector2 position = damageDealerEntity.GetGlobalPosition();
        // Damage is credited to the owner id when the dealer has an owner, but the hit position is
        // always the dealer's own position.
        int attackerId = damageDealerEntity.TryGetOwner()?.Owner ?? damageDealerEntity.EntityId;

        damageReceiverEntity.SendDamageReceivedMessage(attackerId, damageReceiverEntity.EntityId, position, dealerComponent.Info);

        // RecoilOnHit only decides whether the push happens. The attacker's velocity is set away
        // from the receiver at RecoilMultiplier times 50, so a multiplier of 2 gives a speed of
        // 100.
        if (dealerComponent.Info.RecoilOnHit > 0 && receiverComponent.RecoilMultiplier > 0)
        {
            Entity attacker = world.TryGetEntity(attackerId) ?? damageDealerEntity;
            Vector2 direction = (attacker.GetGlobalPosition() - damageReceiverEntity.GetGlobalPosition()).Normalized() * receiverComponent.RecoilMultiplier;
            attacker.SetVelocity(direction * 50f);
        }
    }

    private static void AlertAttacker(Entity damageDealerEntity, Entity damageReceiverEntity, DamageReceiverComponent damageReceiverComponent)
    {
        // With DoNotConnectHits, the receiver is never added to the dealer's DamageHitComponent,
        // so systems watching that component do not see this hit.
        if (damageReceiverComponent.Properties.HasFlag(DamageReceiverProperties.DoNotConnectHits))
        {
            return;
        }

        if (damageDealerEntity.TryGetDamageHit() is DamageHitComponent hit)
        {
            damageDealerEntity.SetDamageHit(hit.Hit(damageReceiverEntity.EntityId));
            return;
        }

        damageDealerEntity.SetDamageHit(damageReceiverEntity.EntityId);
    }
}
