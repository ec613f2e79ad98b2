using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.StateMachines;
using Bang.Systems;
using Murder;
using Murder.Messages;
using Murder.Save;
using Murder.Services;
using Murder.Utilities;
using Road;
using Road.Components;
using Road.Components.Damage;
using Road.Components.Interactions;
using Road.Core;
using Road.Messages;
using Road.Services;

namespace Road.Systems;

/// <summary>
/// Handles tracking the amount of ticks inflicted.
/// </summary>
[Filter(ContextAccessorFilter.AllOf, typeof(DamageOverTimeRuntimeComponent), typeof(DamageReceiverComponent))]
internal class DamageOverTimeSystem : IFixedUpdateSystem
{ 
    public void FixedUpdate(Context context)
    {
        foreach (var entity in context.Entities)
        {
            DamageOverTimeRuntimeComponent runtime = entity.GetDamageOverTimeRuntime();

            // The damage lasts while its source is around and still deals damage.
            if (context.World.TryGetEntity(runtime.Source) is not { IsActive: true } source ||
                source.TryGetDamageDealer() is not DamageDealerComponent dealer)
            {
                entity.RemoveDamageOverTimeRuntime();
                continue;
            }

            // Each tick lands once the invulnerability of the previous one has worn off.
            if (entity.TryGetTemporaryInvulnerability() is not { HasExpired: false })
            {
                int attacker = source.TryGetOwner()?.Owner ?? source.EntityId;
                entity.SendDamageReceivedMessage(attacker, entity.EntityId, source.GetGlobalPosition(), dealer.Info);
            }
        }
    }
}
