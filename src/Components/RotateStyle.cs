/*
 * Rotation styles; All8 is zero, and FullRotation comes last at 4.
 */
namespace Road.Components;

public enum RotateStyle
{
    All8,
    Only4,
    Horizontal,
    Vertical,
    FullRotation,
}
