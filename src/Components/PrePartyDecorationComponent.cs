using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks a decoration shown before the party.
/// </summary>
public readonly struct PrePartyDecorationComponent : IComponent { }
