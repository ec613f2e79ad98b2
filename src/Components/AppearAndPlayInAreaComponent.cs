/*
 * Lists strings to play when the entity appears in an area, an optional list for disappearing, and
 * flags.
 */
using Bang.Components;
using System.Collections.Immutable;

namespace Road.Components
{
    public readonly struct AppearAndPlayInAreaComponent : IComponent
    {
        public readonly ImmutableArray<string> OnAppear = ImmutableArray<string>.Empty;

        /// <summary>
        /// Nullable, so an absent list can be told apart from an empty one.
        /// </summary>
        public readonly ImmutableArray<string>? OnDisapppear = null;

        public readonly AppearOnAreaFlags Flags = AppearOnAreaFlags.None;

        public AppearAndPlayInAreaComponent()
        {
        }
    }
}
