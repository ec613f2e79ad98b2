using Bang.Components;
using Murder;
using Murder.Attributes;

namespace Road.Components;

/// <summary>
/// This component defines that this enemy should prioritize retreating until specific time.
/// </summary>
public readonly struct AiRetreat : IComponent
{
    public readonly float RetreatUntil;

    /// <summary>
    /// Stores an absolute time: at Game.Now 12, duration 3 gives 15.
    /// </summary>
    public AiRetreat(float duration) => RetreatUntil = Game.Now + duration;
}
