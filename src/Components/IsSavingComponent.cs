using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks that the game is saving.
/// </summary>
public readonly struct IsSavingComponent : IComponent { }
