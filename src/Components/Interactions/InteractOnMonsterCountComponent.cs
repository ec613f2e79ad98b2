/*
 * Holds a count threshold, a required tag, and two interaction lists: one for counts at or above
 * the threshold and one for counts below it.
 */
using Bang.Components;
using Bang.Interactions;
using Murder.Attributes;
using System.Collections.Immutable;

namespace Road.Components.Interactions;

public readonly struct InteractOnMonsterCountComponent : IComponent
{
    /// <summary>
    /// With the default of 0, any count of zero or more is at or above the threshold, so only
    /// OnAboveCount applies.
    /// </summary>
    public readonly int Count = 0;

    public readonly string RequireTag = string.Empty;
    
    [Tooltip("The interactions will be triggered when the monster count is greater than or equal to the count.")]
    public readonly ImmutableArray<IInteractiveComponent> OnAboveCount = ImmutableArray<IInteractiveComponent>.Empty;

    [Tooltip("The interactions will be be triggered when the monster count is lower than the count.")]
    public readonly ImmutableArray<IInteractiveComponent> OnBellowCount = ImmutableArray<IInteractiveComponent>.Empty;

    public InteractOnMonsterCountComponent()
    {
    }
}
