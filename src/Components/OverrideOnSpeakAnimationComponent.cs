using Bang.Components;
using Murder.Services;

namespace Road.Components;

/// <summary>
/// Animations the npc plays while it is spoken to: <see cref="Start"/> then <see cref="Loop"/>
/// during the talk, and <see cref="End"/> (if any) once it is over.
/// </summary>
public readonly struct OverrideOnSpeakAnimationComponent : IComponent
{
    public readonly string Start = string.Empty;
    public readonly string Loop = string.Empty;
    public readonly string? End = null;

    /// <summary>
    /// Passed on with <see cref="End"/> when it plays.
    /// </summary>
    public readonly int Offset = 0;

    public AnimationOverloadProperties Properties { get; init; } = default;

    public OverrideOnSpeakAnimationComponent() { }

    public OverrideOnSpeakAnimationComponent(string start, string loop, string? end = null, int offset = 0)
    {
        Start = start;
        Loop = loop;
        End = end;
        Offset = offset;
    }
}
