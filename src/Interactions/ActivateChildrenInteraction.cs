/*
 * Activates the children of the interacted entity, optionally gated by blackboard criteria checked
 * against the save's tracker.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Murder.Core.Dialogs;
using Murder.Save;
using Murder.Services;
using Murder.Utilities;
using System.Collections.Immutable;

namespace Road.Interactions
{
    public readonly struct ActivateChildrenInteraction : IInteraction
    {
        public ActivateChildrenInteraction() { }
        public readonly ImmutableArray<CriterionNode> Requirements = ImmutableArray<CriterionNode>.Empty;

        public void Interact(World world, Entity interactor, Entity interacted)
        {
            // A null target has no children to walk, so nothing happens.
            if (interacted is null)
            {
                return;
            }

            BlackboardTracker blackboard = MurderSaveServices.CreateOrGetSave().BlackboardTracker;
            // Empty Requirements means no gate; a failed match leaves every child untouched.
            if (Requirements.Length != 0 && !BlackboardHelpers.Match(world, blackboard, Requirements))
            {
                return;
            }

            foreach (var child in interacted.Children)
            {
                // Child ids that no longer resolve to an entity are skipped by the
                // null-conditional call.
                var childEntity = world.TryGetEntity(child);
                childEntity?.Activate();
            }
        }
    }
}
