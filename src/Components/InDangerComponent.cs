/*
 * A marker component with no data, so its presence on an entity is the only information it
 * carries.
 */
using Bang.Components;
using Murder.Attributes;

namespace Road.Components;

public readonly struct InDangerComponent() : IComponent;
