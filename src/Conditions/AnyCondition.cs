/*
 * Condition that ORs together groups of ANDed conditions. It holds when at least one inner group
 * has every condition satisfied, checking the groups in order and stopping at the first group that
 * passes.
 */
using System.Collections.Immutable;
using Bang;
using Murder.Core;

namespace Road.Conditions;

public readonly struct AnyCondition : ICondition
{
    public readonly ImmutableArray<ImmutableArray<ICondition>> AnyOf = ImmutableArray<ImmutableArray<ICondition>>.Empty;

    public AnyCondition() { }

    public bool IsSatisfiedBy(World world)
    {
        if (AnyOf.Length == 0)
        {
            return false;
        }

        foreach (var conditions in AnyOf)
        {
            // An empty inner group stays true here, so it satisfies the whole condition.
            bool result = true;
            foreach (var cond in conditions)
            {
                if (!cond.IsSatisfiedBy(world))
                {
                    result = false;
                    break;
                }
            }

            if (result)
            {
                return true;
            }
        }

        return false;
    }
}
