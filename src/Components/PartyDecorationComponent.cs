using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks a party decoration.
/// </summary>
public readonly struct PartyDecorationComponent : IComponent { }
