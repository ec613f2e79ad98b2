/*
 * Plain data rather than a component, with an optional PlayerClothes value that is required and an
 * optional one that is forbidden; each is null when unset.
 */
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Murder;
using Murder.Core;
using Murder.Core.Dialogs;
using Murder.Services;
using System.Collections.Immutable;
using Murder.Diagnostics;
using Murder.Assets;
using Murder.Core.Geometry;
using Bang.Interactions;
using Road.Interactions;
using Murder.Components;
using Road.Core;
using System.Xml.Linq; using Murder.Utilities.Attributes;

namespace Road.Components;
public readonly struct ClothesRequirement
{
    public readonly PlayerClothes? Requires = null;

    public readonly PlayerClothes? Forbids = null;

    public ClothesRequirement()
    {
    }
}
