using Bang.Components;

namespace Road.Components;

/// <summary>
/// Destroys the entity once it is hit, at once or at a later time.
/// </summary>
public readonly struct DestroyOnAttackComponent : IComponent
{
    public readonly bool DestroyImmediatelly;

    public DestroyOnAttackComponent(bool destroyImmediatelly)
    {
        DestroyImmediatelly = destroyImmediatelly;
    }
}
