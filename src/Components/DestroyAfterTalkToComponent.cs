using Bang.Components;

namespace Road.Components;

/// <summary>
/// Destroys the entity after talking to it.
/// </summary>
public readonly struct DestroyAfterTalkToComponent : IComponent { }
