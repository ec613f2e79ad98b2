/*
 * Describes cables for rendering, each from a start point to an end point in a palette color, plus
 * a Y-sort offset for the entity.
 */
using System.Collections.Immutable;
using Bang.Components;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Utilities.Attributes;

namespace Road.Components;

public readonly struct CableRendererComponent : IComponent
{
    public readonly ImmutableArray<Cable> Cables = ImmutableArray<Cable>.Empty;

    public readonly float YSortOffset = 0f;

    public CableRendererComponent()
    {
    }

    public readonly struct Cable
    {
        public readonly Point Start;

        public readonly Point End;

        [PaletteColor] public readonly Color Color;

        /// <summary>
        /// Declared so that new() is available; with no initializers, every field starts at its
        /// zero value.
        /// </summary>
        public Cable()
        {
        }
    }
}
