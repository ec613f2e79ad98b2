using Bang.Entities;
using Bang.StateMachines;
using Murder.Components;
using Murder.Messages;
using Road.Interactions;

namespace Road.StateMachines
{
    public partial class FriendshipEventStateMachine
    {
        /// <summary>
        /// When interacted with, plays the event's dialogue (the entity's situation) and then
        /// removes the event, so it shows once.
        /// </summary>
        private IEnumerator<Wait> ShowEvent()
        {
            yield return Wait.ForMessage<InteractMessage>();

            if (Entity.TryGetSituation() is SituationComponent situation)
            {
                yield return Wait.ForRoutine(RoadTalkToInteraction.Talk(World, situation));
            }

            Entity.Destroy();
        }
    }
}
