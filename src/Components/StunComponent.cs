using Bang.Components;
using Murder;
using Murder.Attributes;
using Murder.Utilities.Attributes;

namespace Road.Components;

/// <summary>
/// This component is a flag and used to mark when the target is stunned.
/// </summary>
[RuntimeOnly]
[DoNotPersistOnSave]
public readonly struct StunComponent : IComponent
{
    public readonly float StunStart;
    public readonly float StunEnd;
    /// <summary>
    /// Start and end are both given by the caller, not a duration. The stun spans end minus start.
    /// </summary>
    public StunComponent(float start, float end)
    {
        StunStart = start;
        StunEnd = end;
    }
}
