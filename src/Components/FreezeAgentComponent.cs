using Bang.Components;

namespace Road.Components;

/// <summary>
/// While present, the agent is frozen.
/// </summary>
public readonly struct FreezeAgentComponent : IComponent { }
