using Bang.Components;

namespace Road.Components.Ai;

/// <summary>
/// The entity can not be stunned again until <see cref="ResistanceEnd"/>.
/// </summary>
public readonly struct StunResistanceComponent : IComponent
{
    /// <summary>
    /// Game time when the resistance ends.
    /// </summary>
    public readonly float ResistanceEnd;

    public StunResistanceComponent(float resistanceEnd)
    {
        ResistanceEnd = resistanceEnd;
    }
}
