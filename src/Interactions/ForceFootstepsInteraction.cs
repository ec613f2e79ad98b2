/*
 * Adds or removes a floor entry in the interactor's FootstepOverrideComponent, keyed by the
 * interacted entity's id. Add picks which of the two happens.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Murder;
using Road.Components;
using Road.Core;
using Road.Services;

namespace Road.Interactions
{
    public readonly struct ForceFootstepsInteraction : IInteraction
    {
        public readonly FloorKind Kind = FloorKind.Default;
        public readonly int Priority = 0;
        public readonly bool Add = false;

        public ForceFootstepsInteraction()
        {
        }

        public void Interact(World world, Entity interactor, Entity? interacted)
        {
            // A null interacted uses -1 as its id, so an add and a later remove that both pass
            // null use the same key.
            int interactedId = interacted?.EntityId ?? -1;

            // Each entry is stamped with Game.Now together with Kind and Priority.
            FloorInformation floorInformation = new(interactedId, Kind, Priority, Game.Now);
            if (Add)
            {
                FootstepOverrideComponent footstepOverrideComponent;
                // An existing override gets the new entry added to it. The component is a value
                // type, so the returned copy must be set back on the entity.
                if (interactor.TryGetFootstepOverride() is FootstepOverrideComponent existingOverride)
                {
                    footstepOverrideComponent = existingOverride.AddFootstep(floorInformation);
                }
                else
                {
                    footstepOverrideComponent = new FootstepOverrideComponent(floorInformation);
                }
                interactor.SetFootstepOverride(footstepOverrideComponent);
            }
            else
            {
                // When the interactor has no override, or RemoveFootstep returns false, nothing
                // changes.
                if (interactor.TryGetFootstepOverride() is not FootstepOverrideComponent existingOverride)
                    return;

                if (!existingOverride.RemoveFootstep(interactedId, out FootstepOverrideComponent? footstepOverrideComponent))
                    return;

                // A null result from RemoveFootstep removes the whole component from the
                // interactor instead of setting one.
                if (footstepOverrideComponent is null)
                {
                    interactor.RemoveFootstepOverride();
                    return;
                }

                interactor.SetFootstepOverride(footstepOverrideComponent.Value);
            }
        }
    }
}
