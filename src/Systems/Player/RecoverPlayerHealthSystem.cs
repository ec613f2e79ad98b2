/*
 * Keeps the player from dying. When a damaged entity's parent is the player and the damage would
 * drop saved health to zero or below, the player is healed at once and the AlmostDied state is
 * set.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.Systems;
using Murder.Messages;
using Murder.Services;
using Road.Components;
using Road.Messages;
using Road.Services;

namespace Road.Systems.Player;

[Messager(typeof(DamageReceivedMessage))]
internal class RecoverPlayerHealthSystem : IMessagerSystem
{
    public void OnMessage(World world, Entity entity, IMessage message)
    {
        var damage = (DamageReceivedMessage)message;
        var attacker = entity.TryFetchParent();
        if (attacker is null)
        {
            return;
        }

        var save = SaveServices.GetOrCreateSave();
        if (attacker.HasPlayer() && save.Health - damage.Info.Damage <= 0)
        {
            // We avoid death
            int healAmount = damage.Info.Damage - save.HealthTarget + 1;
            save.HealPlayerInstantly(world, healAmount);
            SaveServices.SetStateValue("AlmostDied", true);
        }
    }
}
