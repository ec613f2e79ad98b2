using Bang.Components;

namespace Road.Components;

/// <summary>
/// Shows the combo count; keeps the last number shown.
/// </summary>
public readonly struct ComboDisplayReceiverComponent : IComponent
{
    public readonly int LastHit;

    public ComboDisplayReceiverComponent(int lastHit)
    {
        LastHit = lastHit;
    }
}
