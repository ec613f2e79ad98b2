/*
 * Condition that holds when BlackboardHelpers.Match accepts the requirements for the given world,
 * and is true whenever the requirements list is empty. Unlike the other conditions here, it is a
 * class rather than a struct.
 */
using System.Collections.Immutable;
using Bang;
using Murder.Core;
using Murder.Attributes;
using Murder.Utilities;
using Murder.Core.Dialogs;

namespace Road.Conditions;

public class GameplayBlackboardCondition : ICondition
{
    [Tooltip("Set of requirements that will trigger")]
    [BlackboardField(BlackboardKind.All)]
    public readonly ImmutableArray<CriterionNode> Requirements = ImmutableArray<CriterionNode>.Empty;

    public bool IsSatisfiedBy(World world)
    {
        if (Requirements.Length > 0)
        {
            if (!BlackboardHelpers.Match(world, Requirements))
            {
                return false;
            }
        }

        return true;
    }
}
