using Bang.Components;

namespace Road.Components.Tutorials;

/// <summary>
/// Marks the advanced combo tutorial.
/// </summary>
public readonly struct AdvancedComboTutorialComponent : IComponent { }
