/*
 * Kick tuning for an entity that declares a "kick" event message: force, jump range and optional
 * animations.
 */
using Bang.Components;
using Murder.Utilities.Attributes;
using System.Collections.Immutable;

namespace Road.Components.Effects;

[EventMessages("kick")]
public readonly struct CanBeKickedComponent : IComponent
{
    public readonly float KickForce = 100f;
    public readonly float MinJump = 50;
    public readonly float MaxJump = 90;

    /// <summary>
    /// Nullable, but it defaults to an empty array rather than null.
    /// </summary>
    public readonly ImmutableArray<string>? PlayAnimation = ImmutableArray<string>.Empty;

    public CanBeKickedComponent() { }
}
