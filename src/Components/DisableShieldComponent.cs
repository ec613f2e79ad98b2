using Bang.Components;

namespace Road.Components;

/// <summary>
/// While present, the shield of the entity is off.
/// </summary>
public readonly struct DisableShieldComponent : IComponent { }
