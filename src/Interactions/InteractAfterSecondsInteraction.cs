/*
 * Schedules the configured interactions to run after Seconds, in array order, passing each one the
 * same world, interactor and interacted.
 */
using System.Collections.Immutable;
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Murder.Services;

namespace Road.Interactions
{
    /// <summary>
    /// Invoke a set of actions after the given time.
    /// </summary>
    public readonly struct InteractAfterSecondsInteraction : IInteraction
    {
        public readonly ImmutableArray<IInteractiveComponent> Actions = ImmutableArray<IInteractiveComponent>.Empty;
        public readonly float Seconds;

        public InteractAfterSecondsInteraction() { }
        
        public void Interact(World world, Entity interactor, Entity? interacted)
        {
            // Copied to a local because a lambda inside a struct cannot capture instance fields
            // through this. The array is captured as it is at the time of the call.
            var actions = Actions;
            CoroutineServices.FireAfter(world, Seconds, () =>
            {
                foreach (var action in actions)
                {
                    action.Interact(world, interactor, interacted);
                }
            });
        }
    }
}
