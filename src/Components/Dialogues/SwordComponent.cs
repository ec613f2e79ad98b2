using Bang.Components;

namespace Road.Components.Dialogues;

/// <summary>
/// Marks the talking sword.
/// </summary>
public readonly struct SwordComponent : IComponent { }
