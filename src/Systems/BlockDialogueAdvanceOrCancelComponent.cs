using Bang.Components;

namespace Road.Systems;

/// <summary>
/// While present, a dialogue can not be advanced or cancelled.
/// </summary>
public readonly struct BlockDialogueAdvanceOrCancelComponent : IComponent { }
