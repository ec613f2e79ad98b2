/*
 * Pairs an optional routine time with optional conditions; both stay null when not set.
 */
using Murder.Core;
using System.Collections.Immutable;

namespace Road.Core;

public readonly struct AdvancedSchedule
{
    public readonly RoutineWhen? When = null;
    public readonly ImmutableArray<ICondition>? Conditions = null;

    public AdvancedSchedule() { }
}
