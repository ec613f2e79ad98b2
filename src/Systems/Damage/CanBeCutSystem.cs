/*
 * Turns damage on a cuttable child into a harvest of its parent, but only while the parent's
 * harvest state is Full. If the save has the sword flag or the player has a shovel equipped, the
 * harvest is done with the damage source. Otherwise the parent's "effects" child only receives an
 * interact message.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.Systems;
using Road.Components;
using Road.Components.Damage;
using Road.Interactions;
using Road.Messages;
using Road.Services;

namespace Road.Systems.Damage;

[Filter(typeof(CanBeCutComponent))]
[Messager(typeof(DamageReceivedMessage))]
internal class CanBeCutSystem : IMessagerSystem
{
    public void OnMessage(World world, Entity entity, IMessage message)
    {
        DamageReceivedMessage damage = (DamageReceivedMessage)message;

        Entity? parent = entity.TryFetchParent();
        if (parent is null)
        {
            return;
        }

        if (parent.TryGetHarvestState() is not HarvestStateComponent harvest || harvest.State != HarvestState.Full)
        {
            return;
        }

        Entity? player = world.TryGetUniqueEntityPlayer();
        if (SaveServices.GetOrCreateSave().GameplayBlackboard.Sword || (player is not null && player.HasShovelEquipped()))
        {
            // If the source entity no longer exists, nothing is harvested.
            Entity? from = world.TryGetEntity(damage.FromId);
            if (from is not null)
            {
                HarvestInteraction.Harvest(world, from, entity, false);
            }
        }
        else
        {
            parent.TryFetchChild("effects")?.SendInteractMessage();
        }
    }
}
