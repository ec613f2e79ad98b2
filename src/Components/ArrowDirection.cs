/*
 * Arrow directions; Enter is zero, the default, and Exit is one.
 */
namespace Road.Components;

public enum ArrowDirection
{
    Enter, Exit,
}
