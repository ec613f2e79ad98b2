using Bang.Components;

namespace Road.Components;

/// <summary>
/// The last hit an entity took: from whom and when.
/// </summary>
public readonly struct TakingDamageComponent : IComponent
{
    public readonly int FromWho;
    public readonly float When;

    public TakingDamageComponent(int fromWho, float when)
    {
        FromWho = fromWho;
        When = when;
    }
}
