using Bang.Components;

namespace Road.Components;

/// <summary>
/// Lets dialogue advance while the forced pause menu is up.
/// </summary>
public readonly struct AllowToProgressDialogueComponent : IComponent { }
