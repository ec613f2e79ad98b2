/*
 * Configures a gate with a facing, a size, a flip flag and gate flags, plus separate interaction
 * lists for the player and for actors entering or exiting it.
 */
using Bang.Components;
using Bang.Interactions;
using Murder.Core;
using Murder.Core.Geometry;
using System.Collections.Immutable;

namespace Road.Components;

public readonly struct GateComponent : IComponent
{
    public readonly Orientation Orientation = Orientation.Down;
    public readonly float Size { get; init; } = 64f;
    public readonly bool Flip = false;
    public readonly GateFlags Flags = GateFlags.All;

    /// <summary>
    /// Each list is nullable and starts as null, so an unset list is null rather than an empty
    /// array.
    /// </summary>
    public readonly ImmutableArray<IInteractiveComponent>? OnEnterGate = null;
    public readonly ImmutableArray<IInteractiveComponent>? OnExitGate = null;
    public readonly ImmutableArray<IInteractiveComponent>? OnActorEnterGate = null;
    public readonly ImmutableArray<IInteractiveComponent>? OnActorExitGate = null;
    public GateComponent()
    { }
}
