/*
 * Broadcast targets; None, zero, is the default, followed by Children, Parent and Target.
 */
namespace Road.Components;

public enum BroadcastTo
{
    None,
    Children,
    Parent,
    Target,
}
