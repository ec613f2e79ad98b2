using Bang.Components;
using Murder.Assets;
using Murder.Attributes;
using Road.Assets;

namespace Road.Components;

/// <summary>
/// When the player looks at an <see cref="LoiterActorComponent"/>, it checks for an adjacent entity with the same <see cref="BreakActivityId"/> and requests a <see cref="WalkIntoRangeComponent"/>.
/// When the actor reaches the entity, the player is forced to do this action prior to anything else
/// </summary>
public readonly struct BreakActivityIdComponent : IComponent
{
    /// <summary>
    /// The location kind that links an actor's break to a nearby entity; defaults to MealTable.
    /// </summary>
    public readonly BreakActivityLocationId Id = BreakActivityLocationId.MealTable;

    /// <summary>
    /// Whether a actor may choose to do nothing if they are attempting to access this location.
    /// </summary>
    public readonly bool AllowDoNothing = false;
    public BreakActivityIdComponent()
    { }
    /// <summary>
    /// Chains to the parameterless constructor so AllowDoNothing keeps its false default.
    /// </summary>
    public BreakActivityIdComponent(BreakActivityLocationId id) : this ()
    {
        Id = id;
    }
}
