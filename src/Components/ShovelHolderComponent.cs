using Bang.Components;

namespace Road.Components;

/// <summary>
/// Marks a shovel holder.
/// </summary>
public readonly struct ShovelHolderComponent : IComponent { }
