using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks a message prompt.
/// </summary>
public readonly struct MessagePromptComponent : IComponent { }
