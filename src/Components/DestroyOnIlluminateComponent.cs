using Bang.Components;

namespace Road.Components;

/// <summary>
/// Destroys the target when the player is close by
/// </summary>
public readonly struct DestroyOnIlluminateComponent : IComponent
{
    /// <summary>
    /// An empty string means no animation is given before destruction.
    /// </summary>
    public readonly string PlayAnimation = string.Empty;
    /// <summary>
    /// When true the parent is destroyed as well as the target.
    /// </summary>
    public readonly bool DestroyParent = false;
    public DestroyOnIlluminateComponent()
    { }
}
