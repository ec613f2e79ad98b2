/*
 * Pairs a trace asset id with an experience amount; Empty is true when the trace id is empty or
 * the amount is zero.
 */
using Murder.Attributes;
using Road.Assets;

namespace Road.Core;

[field: DataOptions(HideConstructor = true)]
public readonly struct ExperienceInfo
{
    [GameAssetIdAttribute<TraceAsset>]
    public readonly Guid Trace = Guid.Empty;
    public int Amount { get; init; } = 0;

    public ExperienceInfo() { }

    public ExperienceInfo(Guid trace, int amount)
    {
        Trace = trace;
        Amount = amount;
    }

    public bool Empty => Trace == Guid.Empty || Amount == 0;
}
