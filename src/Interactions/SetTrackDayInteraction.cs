/*
 * Writes the save's current day number into the blackboard fact Fact, replacing whatever value it
 * held.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.Interactions;
using Murder.Core.Dialogs;
using Murder.Save;
using Murder.Utilities;
using Road.Core;
using Road.Services;

namespace Road.Interactions
{
    // Tracks the day into an int.
    public readonly struct SetTrackDayInteraction : IInteraction
    {
        /// <summary>
        /// No initializer, so a default-constructed interaction carries a default Fact.
        /// </summary>
        public readonly Fact Fact;

        public void Interact(World world, Entity interactor, Entity interacted)
        {
            var found = SaveServices.GetOrCreateSave();
            found.BlackboardTracker.SetInt(Fact.Blackboard, Fact.Name, BlackboardActionKind.Set, found.Time.Day);
        }
    }
}
