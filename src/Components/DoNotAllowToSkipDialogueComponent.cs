using Bang.Components;

namespace Road.Components;

/// <summary>
/// While present, the dialogue can not be skipped.
/// </summary>
public readonly struct DoNotAllowToSkipDialogueComponent : IComponent { }
