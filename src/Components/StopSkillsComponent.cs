using Bang.Components;

namespace Road.Components;

/// <summary>
/// While present, skills can not be used.
/// </summary>
public readonly struct StopSkillsComponent : IComponent { }
