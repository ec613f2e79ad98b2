/*
 * Damages entities reported as stuck inside another entity. If the enclosing entity still exists
 * and deals damage, its damage info goes to the stuck entity's child that holds a HealthComponent,
 * placed at the enclosing entity's position. If the enclosing entity is gone, the stuck entity
 * itself takes one point of damage at its own position.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.Systems;
using Murder.Messages;
using Murder.Messages.Physics;
using Murder.Utilities;
using Road.Components;
using Road.Messages;

namespace Road.Systems.Physics;

[Messager(typeof(IsInsideOfMessage))]
public class KillStuckEntitiesSystem : IMessagerSystem
{
    public void OnMessage(World world, Entity entity, IMessage message)
    {
        var msg = (IsInsideOfMessage)message;
        Entity? outerEntity = world.TryGetEntity(msg.InsideOf);
        if (outerEntity is not null)
        {
            // An enclosing entity without a damage dealer, or a stuck entity without a health
            // child, leads to no message at all.
            if (outerEntity.TryGetDamageDealer() is DamageDealerComponent outerDamageDealer)
            {
                var health = entity.TryFetchChildWithComponent<HealthComponent>();
                if (health is not null)
                {
                    health.SendMessage(new DamageReceivedMessage(entity.EntityId, health.EntityId, outerEntity.GetGlobalPosition(), outerDamageDealer.Info));
                }
            }
        }
        else
        {
            entity.SendMessage(new DamageReceivedMessage(entity.EntityId, entity.EntityId, entity.GetGlobalPosition(), new Core.DamageInfo(1)));
        }

    }
}
