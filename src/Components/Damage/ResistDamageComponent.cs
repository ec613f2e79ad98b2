using Bang.Components;

namespace Road.Components.Damage;

/// <summary>
/// Checks damage events and subtract damage or chance to dodge.
/// </summary>
public readonly struct ResistDamageComponent : IComponent
{
    /// <summary>
    /// Flat amount of damage that is subtracted.
    /// </summary>
    public readonly int ReduceFlat;

    /// <summary>
    /// Percentage of damage that is reduced.
    /// </summary>
    public readonly float ReducePercent;
    
    /// <summary>
    /// Chance to miss attacks.
    /// </summary>
    public readonly float MissChance;

    /// <summary>
    /// Each constructor sets one kind of reduction; the other values and MissChance are always 0.
    /// </summary>
    public ResistDamageComponent(int reduceFlat)
    {
        ReduceFlat = reduceFlat;
        ReducePercent = 0;
        MissChance = 0;
    }
    
    public ResistDamageComponent(float reducePercent)
    {
        ReduceFlat = 0;
        ReducePercent = reducePercent;
        MissChance = 0;
    }
}
