using Bang.Components;

namespace Road.Components.Interactions;

/// <summary>
/// Marks a button that is pressed.
/// </summary>
public readonly struct IsPressedComponent : IComponent { }
