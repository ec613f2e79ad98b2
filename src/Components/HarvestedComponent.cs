using Bang.Components;
using System.Text.Json.Serialization;
using System.Collections.Immutable;
using Murder.Attributes;

namespace Road.Components;

/// <summary>
/// Indicates that the harvest function is over on the gridmap for non-instantiated entities
/// </summary>
[HideInEditor]
public readonly struct HarvestedComponent : IComponent
{
    /// <summary>
    /// In which day this was harvested
    /// </summary>
    public readonly int AddedTime;

    /// <summary>
    /// Holds the day value passed in, stored unchanged.
    /// </summary>
    public HarvestedComponent(int addedTime)
    {
        AddedTime = addedTime;
    }
}
