using Bang.Components;

namespace Road.Components.Agents;

/// <summary>
/// Marks an agent that is running an action.
/// </summary>
public readonly struct ActionComponent : IComponent { }
