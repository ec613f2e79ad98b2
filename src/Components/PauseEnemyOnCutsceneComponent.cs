using Bang.Components;

namespace Road.Components;

/// <summary>
/// Pauses enemies during a cutscene.
/// </summary>
public readonly struct PauseEnemyOnCutsceneComponent : IComponent { }
