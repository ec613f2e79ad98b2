/*
 * Tracks which button-press entities an interactor is touching, from their collision messages.
 * Enter sets PotentialInteraction. Any other movement removes it and clears the range highlight.
 * Collisions with missing entities or with entities that are not interactors are ignored.
 */
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder.Messages.Physics;
using Murder.Utilities;
using Bang.Components;
using Murder;
using Murder.Components;
using System.Collections.Immutable;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Components.Graphics;
using Murder.Utilities.Attributes;
using Road.Components;
using Road.Services;

namespace Road.Systems.Interactions;

[Filter(typeof(InteractOnButtonPressComponent))]
[Messager(typeof(OnCollisionMessage))]
public class InteractionHightlightTriggerSystem : IMessagerSystem
{
    public void OnMessage(World world, Entity entity, IMessage message)
    {
        var msg = (OnCollisionMessage)message;
        if (world.TryGetEntity(msg.EntityId) is not Entity other || !other.HasInteractor())
        {
            return;
        }

        // Only Enter adds the flag; every other collision direction falls through to the removal
        // below.
        if (msg.Movement == CollisionDirection.Enter)
        {
            entity.SetPotentialInteraction();

            // Note:
            // Since this is deferred event, the player might have just
            // exited and instantly changed the highlight distance of
            // this entity.

            return;
        }

        entity.RemovePotentialInteraction();
        RoadEffectServices.RemoveHighlightOnRange(entity);
    }
}
