/*
 * Requires a level in a trace. Level 0 or an empty trace guid makes the requirement count as
 * Empty, meaning nothing is required.
 */
using Murder.Assets;
using Murder.Attributes;
using Road.Assets;
using System;

namespace Road.Core;

public readonly struct LevelRequirement
{
    [GameAssetId<TraceAsset>]
    public readonly Guid Trace = Guid.Empty;

    public readonly int Level = 0;

    public bool Empty => Level == 0 || Trace == Guid.Empty;

    public LevelRequirement() { }
}
