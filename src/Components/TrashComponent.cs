using Bang.Components;

namespace Road.Components;

public readonly struct TrashComponent : IComponent
{
    /// <summary>
    /// Special trash have a progression to switch between normal and bloody trash.
    /// </summary>
    public readonly int Progression = 0;

    public TrashComponent() { }
}
