// Stand-in for the engine's interaction helpers (Murder.Services.InteractServices,
// Murder.Interactions.EnableChildrenInteraction), written from this game's calls.
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;

namespace Murder.Services
{
    public static class InteractServices
    {
        /// <summary>
        /// Runs <paramref name="routine"/> as the state machine of <paramref name="interacted"/>, so the
        /// interaction lasts until the routine ends; then the state machine leaves the entity.
        /// </summary>
        public static void ExtendInteraction(World world, Entity interacted, IEnumerator<Wait> routine)
        {
            CoroutineStateMachine? machine = null;
            machine = new CoroutineStateMachine(RunThenRelease(), destroyWhenDone: false);
            interacted.AddOrReplaceComponent(new StateMachineComponent<CoroutineStateMachine>(machine));

            IEnumerator<Wait> RunThenRelease()
            {
                try { yield return Wait.ForRoutine(routine); }
                finally
                {
                    if (interacted.TryGetComponent(out IStateMachineComponent? current) && current.Machine == machine)
                        interacted.RemoveComponent<IStateMachineComponent>();
                }
            }
        }
    }
}

namespace Murder.Interactions
{
    /// <summary>Activates the children of the entity.</summary>
    public readonly struct EnableChildrenInteraction : IInteraction
    {
        public void Interact(World world, Entity interactor, Entity? interacted) => Enable(world, interactor);

        public static void Enable(World world, Entity e)
        {
            foreach (int id in e.Children) world.TryGetEntity(id)?.Activate();
        }
    }
}
