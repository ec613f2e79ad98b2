/*
 * Acts as a NOR over the conditions in All: it holds only when no entry is satisfied by the world.
 */
using System.Collections.Immutable;
using Bang;
using Murder.Core;
using Murder.Serialization;

namespace Road.Conditions;

public readonly struct NotCondition : ICondition
{
    public NotCondition() { }

    public bool IsSatisfiedBy(World world)
    {
        if (All.Length == 0)
        {
            return true; //Default behavior is to always return true
        }
        
        foreach (var condition in All)
        {
            // One satisfied entry is enough to fail, so later entries are never checked.
            if (condition.IsSatisfiedBy(world))
            {
                return false;
            }
        }
        
        return true;
    }
    
    public readonly ImmutableArray<ICondition> All = ImmutableArray<ICondition>.Empty;
}
