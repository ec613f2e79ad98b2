/*
 * Marks an enemy with optional tags and a threat kind that is Common by default.
 */
using Bang.Components;
using System.Collections.Immutable;

namespace Road.Components.Interactions;

public readonly struct IsEnemyComponent : IComponent
{
    /// <summary>
    /// Defaults to null, not to an empty array.
    /// </summary>
    public readonly ImmutableArray<string>? Tags = null;
    public readonly ThreatKind Threat = ThreatKind.Common;

    public IsEnemyComponent ()
    {
    }

    public IsEnemyComponent(ThreatKind threat)
    {
        Threat = threat;
    }
}
