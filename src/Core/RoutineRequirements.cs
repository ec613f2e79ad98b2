/*
 * Gathers what must hold for a routine to be eligible: the time windows, optional extra conditions
 * and the NPCs it needs. Conditions defaults to null rather than to an empty array.
 */
using Murder.Core.Smart;
using System.Collections.Immutable;
using Murder.Core;
using Murder.Attributes;

namespace Road.Core;

public readonly struct RoutineRequirements
{
    [Murder.Attributes.Tooltip("When this is eligible")]
    public ImmutableArray<RoutineWhen> Times { get; init; } = ImmutableArray<RoutineWhen>.Empty;
    
    [Default("Only trigger on...")]
    public readonly ImmutableArray<ICondition> ? Conditions = null;

    [Murder.Attributes.Tooltip("Npcs required for this routine")]
    public readonly ImmutableArray<NpcId> NpcsRequired = ImmutableArray<NpcId>.Empty;

    public RoutineRequirements() { }
}
