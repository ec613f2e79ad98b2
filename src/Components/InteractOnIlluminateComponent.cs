using Bang.Components;

namespace Road.Components;

/// <summary>
/// Triggers a list of actions when it is close to a player's light.
/// </summary>
public readonly struct InteractOnIlluminateComponent : IComponent
{
    /// <summary>
    /// When true, the illumination trigger is expected to fire once and then be removed.
    /// </summary>
    public readonly bool RemoveAfter = false;
    public InteractOnIlluminateComponent()
    { }
}
