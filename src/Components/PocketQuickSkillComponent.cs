using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks the pocket quick skill.
/// </summary>
public readonly struct PocketQuickSkillComponent : IComponent { }
