/*
 * Configures a lean spot: which directions are supported for entering and exiting, a player
 * animation plus a list of animation names, lean flags, and an optional number of seconds after
 * which to interact.
 */
using Bang.Components;
using Murder.Core;
using Murder.Helpers;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Murder.Core.Geometry;
using Murder.Attributes;
using System.Collections.Immutable;
using Murder.Serialization;
using Road.Core;

namespace Road.Components;

public readonly struct LeanComponent : IComponent
{
    /// <summary>
    /// Both direction sets default to Down only, so any other direction has to be added to the
    /// flags.
    /// </summary>
    public readonly DirectionFlags SupportedEnterDirections = DirectionFlags.Down;
    public readonly DirectionFlags SupportedExitDirections = DirectionFlags.Down;

    public readonly PlayerAnimation Animation = PlayerAnimation.Idle;
    public readonly ImmutableArray<string> Animations = ImmutableArray<string>.Empty;
    public readonly LeanFlags Flags = LeanFlags.None;

    /// <summary>
    /// Stays null unless a number of seconds is set.
    /// </summary>
    [Default("Interact after seconds...")]
    public readonly float? InteractAfter = null;
    public LeanComponent()
    { }
}
