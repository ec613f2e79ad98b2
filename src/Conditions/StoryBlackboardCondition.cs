/*
 * Gates on the story blackboard: the condition holds when BlackboardHelpers.Match accepts the
 * Requirements list for this world.
 */
using System.Collections.Immutable;
using Bang;
using Murder;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Core;
using Murder.Core.Dialogs;
using Murder.Serialization;
using Murder.Utilities;
using Road.Assets;
using Road.Services;

namespace Road.Conditions
{
    public class StoryBlackboardCondition : ICondition
    {
        #region ICriterion Implementation
        public bool IsSatisfiedBy(World world)
        {
            // An empty Requirements array skips the match and passes, so a condition with no
            // criteria is satisfied whatever the blackboard holds.
            if (Requirements.Length > 0 && !BlackboardHelpers.Match(world, Requirements))
            {
                return false;
            }

            return true;
        }
        #endregion

        [Tooltip("Set of requirements that will trigger")]
        [BlackboardField(BlackboardKind.Story)]
        public readonly ImmutableArray<CriterionNode> Requirements = ImmutableArray<CriterionNode>.Empty;
    }
}
