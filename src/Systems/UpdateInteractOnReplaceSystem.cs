/*
 * When an interactable entity's components are replaced, refreshes the player's target if it
 * points at that entity. A disabled entity is dropped as the target; otherwise the target is
 * rewritten with the entity's localized name and required item.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Messages;
using Road.Components;

namespace Road.Systems
{
    [Filter(typeof(InteractOnButtonPressComponent))]
    [Messager(typeof(OnReplacedMessage))]
    public class UpdateInteractOnReplaceSystem : IMessagerSystem
    {
        public void OnMessage(World world, Entity entity, IMessage message)
        {
            var player = world.TryGetUniqueEntityPlayer();
            if (player is null)
            {
                return;
            }

            if (player.TryGetIsInInteractionRange()?.InteractionId == entity.EntityId)
            {
                if (entity.HasDisableInteractOnButtonPress())
                {
                    player.RemoveIsInInteractionRange();
                }
                else
                {
                    var interaction = entity.GetInteractOnButtonPress();
                    // Rewriting stamps a new StartTime, which restarts the sign's rise animation.
                    player.SetIsInInteractionRange(interaction.Info.LocalizedName, Game.NowUnscaled, entity.EntityId, interaction.Requirements?.Item);
                }
            }
        }
    }
}
