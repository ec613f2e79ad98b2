/*
 * Pet kinds; None, zero, is the default, and Chicken is the only pet.
 */
namespace Road.Assets;

public enum PetKind {
    None,
    Chicken,
}
