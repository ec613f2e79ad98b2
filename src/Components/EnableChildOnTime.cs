/*
 * Describes which named children to show for which time ranges, and holds runtime state for the
 * nodes. The story component lists ChildOnTimeNode entries, each pairing a list of child names
 * with a float range, plus a flag for switching only off camera. The status component holds an
 * immutable set of integers named as deactivated nodes.
 */
using Bang.Components;
using Murder.Attributes;
using Murder.Core;
using Murder.Utilities.Attributes;
using System.Collections.Immutable;

namespace Road.Components;

[Story, EventMessages("on_active")]
public readonly struct EnableChildOnTimeComponent : IComponent
{
    public readonly ImmutableArray<ChildOnTimeNode> Children = ImmutableArray<ChildOnTimeNode>.Empty;

    /// <summary>
    /// Whether this should only switch while off camera.
    /// </summary>
    [Tooltip("Whether this should only switch while off camera.")]
    public readonly bool OnlyOffCamera = false;

    public EnableChildOnTimeComponent() { }
}

public readonly record struct ChildOnTimeNode
{
    [ChildId]
    [Tooltip("Children which will be displayed once this time range is met")]
    public readonly ImmutableArray<string> Children = ImmutableArray<string>.Empty;

    public readonly FloatRange Range = default;

    public ChildOnTimeNode() { }
}

[RuntimeOnly]
public readonly struct EnableChildOnTimeStatusComponent : IComponent
{
    /// <summary>
    /// Because the set is immutable, any change means building a new component through the
    /// constructor; the set is empty by default.
    /// </summary>
    public readonly ImmutableHashSet<int> DeactivatedNodes = ImmutableHashSet<int>.Empty;

    public EnableChildOnTimeStatusComponent(ImmutableHashSet<int> set)
    {
        DeactivatedNodes = set;
    }
}
