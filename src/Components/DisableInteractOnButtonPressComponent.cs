using Bang.Components;

namespace Road.Components;

/// <summary>
/// While present, the entity can not be interacted with by a button press.
/// </summary>
public readonly struct DisableInteractOnButtonPressComponent : IComponent { }
