/*
 * Facing options; None is zero, the default, and Player is one.
 */
namespace Road.Interactions;

public enum FacingInteractionProperties
{
    None,
    Player,
}
