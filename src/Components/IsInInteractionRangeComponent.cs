/*
 * Records an interaction's name, its id and the time it began, plus an optional Guid for a
 * required item.
 */
using Bang.Components;
using Murder.Assets;
using Murder.Attributes;
using Murder.Interactions;
using System.Numerics;

namespace Road.Components;
[DoNotPersistOnSave]
public readonly struct IsInInteractionRangeComponent : IComponent
{
    public readonly string InteractionName = string.Empty;
    public readonly int InteractionId = 0;

    public readonly float StartTime { get; init; } = 0;

    public readonly Guid? RequiredItem;
    public IsInInteractionRangeComponent() { }

    public IsInInteractionRangeComponent(string interactionName, float startTime, int id)
    {
        InteractionName = interactionName;
        StartTime = startTime;
        InteractionId = id;
    }

    /// <summary>
    /// Chains to the three-argument constructor for the name, time and id, then adds the required
    /// item; the other constructors leave RequiredItem null.
    /// </summary>
    public IsInInteractionRangeComponent(string interactionName, float startTime, int id, Guid? requiredItem) : this(interactionName, startTime, id)
    {
        RequiredItem = requiredItem;
    }
}
