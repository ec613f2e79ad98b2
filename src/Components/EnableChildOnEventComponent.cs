using Bang.Components;
using Murder.Utilities.Attributes;

namespace Road.Components;

/// <summary>
/// Enable child on specific event triggered 
/// </summary>
public readonly struct EnableChildOnEventComponent : IComponent
{
    /// <summary>
    /// An empty name never matches an event, so the child stays disabled.
    /// </summary>
    public readonly string EventName = string.Empty;

    /// <summary>
    /// Identifies the child by its id within the entity.
    /// </summary>
    [ChildId]
    public readonly string Child = string.Empty;
    public EnableChildOnEventComponent()
    { }
}
