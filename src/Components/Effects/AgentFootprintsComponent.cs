/*
 * Per-agent footprint placement settings: leg spacing, random jitter, offset and scale, each
 * editable through tooltipped fields.
 */
using Bang.Components;
using Murder.Attributes;
using System.Numerics;

namespace Road.Components.Effects;

public readonly struct AgentFootprintsComponent : IComponent
{
    [Tooltip("Perpendicular distance between steps, basically how wide this character is")]
    public readonly float LegDistance = 2f;

    /// <summary>
    /// Defaults to one unit of variance on each axis.
    /// </summary>
    [Tooltip("Random variance on the position of each step")]
    public readonly Vector2 Variance = new(1, 1);

    public readonly Vector2 Offset = Vector2.Zero;

    [Tooltip("Scale of each footprint, avoid going higher than 2 or lower than 0.5")]
    public readonly float FootprintScale = 1f;

    public AgentFootprintsComponent() { }
}
