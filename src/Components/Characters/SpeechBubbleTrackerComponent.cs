using Bang.Components;

namespace Road.Components.Characters;

/// <summary>
/// Marks an entity that tracks a speech bubble.
/// </summary>
public readonly struct SpeechBubbleTrackerComponent : IComponent { }
