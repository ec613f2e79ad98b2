/*
 * Values in flag style without the Flags attribute; OnlyOnce is one and None is zero.
 */
namespace Road.Components;

public enum PlayEventOnStartFlags
{
    None = 0,
    OnlyOnce = 1,
}
