/*
 * Starts a dialogue for a situation on a new entity that is not persisted on save, either now or
 * after a delay, unless the world already has a unique Line entity. The static Trigger builds that
 * entity and is reused by other interactions; StartDialogue then chooses between a pausing dialog
 * state machine and one that advances lines automatically.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;
using Murder.Components;
using Murder.Services;
using Road.StateMachines;

namespace Road.Interactions
{
    public readonly struct NoPauseDialogueInteraction : IInteraction
    {
        public readonly SituationComponent Situation;
        public readonly float Seconds;
        public readonly bool ForcePause;

        public NoPauseDialogueInteraction(SituationComponent situation, float seconds, bool pause)
        {
            Situation = situation;
            Seconds = seconds;
            ForcePause = pause;
        }
        
        public void Interact(World world, Entity interactor, Entity interacted)
        {
            // Skipping here keeps a second dialogue from starting over one already showing a line.
            if (world.TryGetUniqueEntityLine() is not null)
            {
                return;
            }

            Trigger(world, interactor, interacted, Situation, Seconds, ForcePause);
        }

        public static Entity Trigger(World world, Entity player, Entity? target, SituationComponent situation, float seconds, bool pause)
        {
            var dialogEntity = world.AddEntity();
            dialogEntity.SetDoNotPersistEntityOnSave();

            if (target is not null)
            {
                dialogEntity.SetIdTarget(target.EntityId);
            }

            // The speaker comes from the player argument; without one, any speaker component is
            // removed.
            if (player.TryGetSpeaker() is { } speaker)
            {
                dialogEntity.SetSpeaker(speaker);
            }
            else
            {
                dialogEntity.RemoveSpeaker();
            }

            dialogEntity.SetSituation(situation);

            // Exactly zero starts at once; any other value waits through a coroutine.
            if (seconds == 0)
            {
                StartDialogue(world, dialogEntity, pause);
            }
            else
            {
                CoroutineServices.FireAfter(world, seconds, () =>
                {
                    StartDialogue(world, dialogEntity, pause);
                });
            }

            return dialogEntity;
        }

        private static void StartDialogue(World world, Entity e, bool pause)
        {
            // Checked again because a delayed start may find a line that appeared during the wait;
            // the entity then keeps its situation but never gets a state machine.
            if (world.TryGetUniqueEntityLine() is not null)
            {
                return;
            }

            // pause selects RoadDialogStateMachine; otherwise lines advance automatically under
            // Murder's DialogStateMachine.
            if (pause)
            {
                e.SetStateMachine(new StateMachineComponent<RoadDialogStateMachine>());
            }
            else
            {
                e.SetAutomaticNextDialogue();
                e.SetStateMachine(new StateMachineComponent<Murder.StateMachines.DialogStateMachine>());
            }
        }
    }
}
