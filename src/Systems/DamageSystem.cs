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
    /// Player invulnerability lasts 0.4 seconds, other entities 0.1.
    /// </summary>
    private const float INVULNERABILITY_DURATION = 0.1f;
    private const float INVULNERABILITY_DURATION_PLAYER = 0.4f;
    private const int AGGRO_AREA_SIZE = 64;
    private const float DEFAULT_STUN_DURATION = 0.1f;

    private static void ApplyDamageFeedback(Entity entity, FeedbackOnHitComponent squish)
    {
        if (squish.SquishAmount > 0f)
        {
            entity.SetSquish(EaseKind.CubeInOut, Game.Now, squish.SquishDuration, squish.SquishAmount);
        }

        if (squish.ZVelocity != 0f)
        {
            // Z velocity is negated before being applied.
            EntityServices.AddVerticalVelocity(entity, -squish.ZVelocity);
        }
    }

    private static void SendInteractionOnDamage(World world, Entity damageDealerEntity, Entity entity, InteractOnDamageComponent interactOnDamage)
    {
        // OnlyFromPlayer ignores damage that does not trace back to the player.
        if (interactOnDamage.Properties.HasFlag(InteractOnDamageProperties.OnlyFromPlayer) &&
            !PlayerServices.IsFromPlayer(world, damageDealerEntity))
        {
            return;
        }

        // It will try to fetch the interactive component on the dealer.
        IInteractiveComponent? interactiveComponent = interactOnDamage.SimpleInteraction;
        // A set simple interaction takes priority over an interact message.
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
