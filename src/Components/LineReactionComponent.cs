using Bang.Components;

namespace Road.Components;

/// <summary>
/// A reaction shown on a dialogue line, and the speaker it belongs to (null for the current one).
/// </summary>
public readonly record struct LineReactionComponent(LineReactionKind Kind, Guid? Speaker) : IComponent;
