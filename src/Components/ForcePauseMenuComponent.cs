using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks the entity that forces the pause menu.
/// </summary>
public readonly struct ForcePauseMenuComponent : IComponent { }
