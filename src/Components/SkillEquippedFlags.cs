namespace Road.Components;

/// <summary>
/// Flags on bits 0 to 4; several unequip rules can apply together.
/// </summary>
[Flags]
public enum SkillEquippedFlags
{
    None = 0,

    /// <summary>
    /// Will unequip itself when <see cref="Road.Components.Interactions.InteractOnRangeComponent.Range"/> is over the custom hit range.
    /// </summary>
    UnequipOnInteractWithRange = 1 << 0,

    /// <summary>
    /// Items that use the walking movement will use Fiona Particle Palette.
    /// </summary>
    UseCustomWalkParticles = 1 << 1,

    /// <summary>
    /// The player can land with the skill.
    /// </summary>
    SupportLand = 1 << 2,

    /// <summary>
    /// If the attack is not possible (breath empty), the move will not be done and 
    /// the skill will be unequipped;
    /// </summary>
    UnequipOnAttack = 1 << 3,

    /// <summary>
    /// If you're not on a valid terrain, this skill will be unequipped.
    /// </summary>
    UnequipOnOddTerrain = 1 << 4,
}
