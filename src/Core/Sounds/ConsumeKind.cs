/*
 * Consume kinds; Slurpy is zero, and Wear comes last at 7.
 */
namespace Road.Core.Sounds;

public enum ConsumeKind
{
    Slurpy,
    Crunchy,
    Eggy,
    Pill,
    Syringe,
    Drink,
    Bandage,
    Wear
}
