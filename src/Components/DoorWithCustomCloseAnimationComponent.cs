/*
 * Holds the animation name a door plays when it closes, which is "closed" unless the constructor
 * is given another name.
 */
using Bang.Components;

namespace Road.Components;

public readonly struct DoorWithCustomCloseAnimationComponent : IComponent
{
    public readonly string Animation = "closed";
    public DoorWithCustomCloseAnimationComponent()
    { }
    public DoorWithCustomCloseAnimationComponent(string animation)
    {
        Animation = animation;
    }
}
