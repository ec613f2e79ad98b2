using Bang.Components;

namespace Road.Components;

/// <summary>
/// Held by the entity that refers to the Arrow Staff of Directing while it is in the world.
/// </summary>
public readonly struct ArrowStaffOfDirectingReferenceComponent : IComponent { }
