/*
 * Tracks which origins are stopping selected skills, together with the union of their flags. A
 * component built from one origin keeps it in Origin and leaves the Origins map null. With turns
 * this into a map holding both the old and the new origin, and Without takes an origin back out,
 * recomputing Flags as the OR of the remaining entries. Has checks the map when it exists and
 * otherwise compares against the single Origin.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Bang.Components;
using Murder.Attributes;
using Murder.Diagnostics;
using Murder.Serialization;

namespace Road.Components;

[DoNotPersistOnSave]
public readonly struct StopSelectedSkillsComponent : IComponent
{
    public readonly ImmutableDictionary<StopSelectedSkillOrigin, StopSelectedFlags>? Origins;

    public readonly StopSelectedSkillOrigin Origin = StopSelectedSkillOrigin.Any;

    public readonly StopSelectedFlags Flags = StopSelectedFlags.None;

    public StopSelectedSkillsComponent(StopSelectedSkillOrigin origin, StopSelectedFlags flags)
    {
        Origin = origin;
        Flags = flags;
    }

    public StopSelectedSkillsComponent(
        ImmutableDictionary<StopSelectedSkillOrigin, StopSelectedFlags> origins, StopSelectedFlags flags)
    {
        Origins = origins;
        Flags = flags;
    }

    public bool Has(StopSelectedSkillOrigin origin)
    {
        return Origins != null ? Origins.ContainsKey(origin) : Origin == origin;
    }

    public StopSelectedSkillsComponent With(StopSelectedSkillOrigin origin, StopSelectedFlags flags)
    {
        ImmutableDictionary<StopSelectedSkillOrigin, StopSelectedFlags>? origins;

        if (Origins is null)
        {
            var builder = ImmutableDictionary.CreateBuilder<StopSelectedSkillOrigin, StopSelectedFlags>();

            // Seeds the map with the current single origin first; setting through the indexer
            // overwrites rather than throws, so a call with the same origin leaves one entry.
            builder[Origin] = Flags;
            builder[origin] = flags;

            origins = builder.ToImmutable();
        }
        else
        {
            origins = Origins.SetItem(origin, flags);
        }

        // The new Flags is the old union ORed with the incoming flags, for example A|B with C
        // gives A|B|C; only Without rebuilds the union from the map.
        var allFlags = Flags | flags;

        return new StopSelectedSkillsComponent(origins, allFlags);
    }

    public StopSelectedSkillsComponent? Without(StopSelectedSkillOrigin origin)
    {
        // Without a map, the component is dropped only when the given origin is the single one.
        // Null tells the caller to remove it.
        if (Origins is null)
        {
            return Origin == origin ? null : this;
        }

        if (!Origins.TryGetValue(origin, out _))
        {
            // Origin not even present, no change
            return this;
        }

        // The origin was found, so a count of one means it was the only entry and nothing remains.
        if (Origins.Count <= 1)
        {
            return null;
        }

        var reducedOrigins = Origins.Remove(origin);

        // For example, removing an origin holding A from entries A and B leaves Flags equal to B.
        var recomputedFlags = StopSelectedFlags.None;
        foreach (var (_, originFlags) in reducedOrigins)
        {
            recomputedFlags |= originFlags;
        }

        return new StopSelectedSkillsComponent(reducedOrigins, recomputedFlags);
    }
}
