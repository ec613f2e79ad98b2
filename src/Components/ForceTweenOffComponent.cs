/*
 * Carries one TweenType to force off, None unless passed to the constructor.
 */
using Bang.Components;

namespace Road.Components;

public readonly struct ForceTweenOffComponent : IComponent
{
    public readonly TweenType Type = TweenType.None;

    public ForceTweenOffComponent()
    {
    }

    public ForceTweenOffComponent(TweenType type)
    {
        Type = type;
    }
}
