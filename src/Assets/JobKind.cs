/*
 * Kinds of job: None is zero, so an unset field reads None.
 */
namespace Road.Assets;

public enum JobKind
{
    None,
    Sell,
    Build,
    Research,
    Computer,
    Medic,
    Barista,
    Admin,
    Gardener,
    Artist,
    Soldier,
    Guard,
    Cat,
}
