/*
 * Holds the name of a default animation for out of season. It is null unless data sets it, so any
 * reader of the field gets null when nothing was assigned.
 */
using Murder.Core.Graphics;
using Murder.Core.Particles;

using Bang.Components;

using Murder.Attributes;

using Bang.Entities;
using Bang.Contexts;
using Bang;
using Murder.Components;
using Murder.Services;
using Murder.Helpers;
using Murder.Core.Geometry;
using Murder.Assets;
using Murder.Core.Sounds;
using Murder.Core;
using System.Collections.Immutable; using Murder.Utilities.Attributes;

namespace Road.Components;

public readonly struct SeasonsComponent : IComponent
{
    public readonly string DefaultOutOfSeasonAnimation = null;

    public SeasonsComponent()
    {
    }
}
