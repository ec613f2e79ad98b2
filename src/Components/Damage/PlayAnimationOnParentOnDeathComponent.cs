using Bang.Components;

namespace Road.Components.Damage;

public readonly struct PlayAnimationOnParentOnDeathComponent : IComponent
{
    /// <summary>
    /// What animation to play on the parent whenever the entity is removed.
    /// </summary>
    public readonly string AnimationName = string.Empty;

    public PlayAnimationOnParentOnDeathComponent()
    {        
    }

    public PlayAnimationOnParentOnDeathComponent(string animationName)
    {
        AnimationName = animationName;
    }
}
