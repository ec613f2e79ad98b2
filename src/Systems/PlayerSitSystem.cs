/*
 * Seats the player on a TriggerSitMessage unless the player is already sitting. The coroutine
 * plays "sit", then loops "sit_wait" until another TriggerSitMessage arrives. It then plays
 * "stand" and clears IsSitting 0.6 seconds later.
 */
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Messages;
using Murder.Services;
using Road.Components;
using Road.Messages;
using System.Collections.Generic;
using Bang.Components;
using Bang.Systems;

namespace Road.Systems
{
    [Filter(typeof(PlayerComponent))]
    [Messager(typeof(TriggerSitMessage))]
    internal class PlayerSitSystem : IMessagerSystem
    {
        /// <summary>
        /// Sits the player down, unless the player is already sitting.
        /// </summary>
        public void OnMessage(World world, Entity entity, IMessage message)
        {
            // The second TriggerSitMessage arrives while IsSitting is still set. It starts nothing
            // new and only wakes the waiting coroutine.
            if (!entity.HasIsSitting())
            {
                CoroutineServices.RunCoroutine(world, SitAndWaitToStandUp(entity));
            }
        }
        private static IEnumerator<Wait> SitAndWaitToStandUp(Entity player)
        {
            player.SetAnimationOverload("sit", false);
            player.SetFacing(Murder.Helpers.Direction.UpRight);
            player.SetIsSitting();
            yield return Wait.ForMessage<AnimationCompleteMessage>(player);
            player.SetAnimationOverload("sit_wait", true);
            yield return Wait.ForMessage<TriggerSitMessage>(player);
            player.SetAnimationOverload("stand", false);

            yield return Wait.ForSeconds(0.6f);
            // IsSitting is kept through the stand animation, so triggers during those 0.6 seconds
            // are ignored.
            player.RemoveIsSitting();
        }
    }
}
