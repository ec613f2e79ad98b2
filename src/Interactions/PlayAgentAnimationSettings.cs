/*
 * Animation flags; Squish is bit 0, value one, and None is zero.
 */
namespace Road.Interactions;

[Flags]
public enum PlayAgentAnimationSettings
{
    None = 0,
    Squish = 1
}
