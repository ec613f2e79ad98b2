/*
 * Records an interaction name and the time it ended, empty and zero by default, and is left out of
 * saves.
 */
using Bang.Components;
using Bang.Interactions;
using Murder.Attributes;

namespace Road.Components;
[DoNotPersistOnSave]
public readonly struct WasInInteractionRangeComponent : IComponent
{
    public readonly string InteractionName = string.Empty;

    public readonly float EndTime = 0;

    public WasInInteractionRangeComponent() { }

    public WasInInteractionRangeComponent(string interactionName, float endTime)
    {
        InteractionName = interactionName;
        EndTime = endTime;
    }
}
