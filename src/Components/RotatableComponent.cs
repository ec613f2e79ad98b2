/*
 * Lists the directions an entity may rotate to, starting empty; a FacingComponent is required on
 * the same entity.
 */
using System.Collections.Immutable;
using Bang.Components;
using Murder.Attributes;
using Murder.Components;
using Murder.Helpers;

namespace Road.Components;

[Requires(typeof(FacingComponent))]
public readonly struct RotatableComponent : IComponent
{
    /// <summary>
    /// Define the supported directions when rotating
    /// </summary>
    [Tooltip("Supported directions for this entity")]
    public readonly ImmutableArray<Direction> SupportedDirections = ImmutableArray<Direction>.Empty;

    public RotatableComponent() { }
}
