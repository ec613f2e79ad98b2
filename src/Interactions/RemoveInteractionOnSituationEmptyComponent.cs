using Bang.Components;

namespace Road.Interactions;

/// <summary>
/// Removes the interaction when its situation is empty.
/// </summary>
public readonly struct RemoveInteractionOnSituationEmptyComponent : IComponent { }
