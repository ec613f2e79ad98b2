using Bang.Components;

namespace Road.Components;

/// <summary>
/// Hides the balloon when there is no dialogue.
/// </summary>
public readonly struct HideBalloonOnNoDialogueComponent : IComponent { }
