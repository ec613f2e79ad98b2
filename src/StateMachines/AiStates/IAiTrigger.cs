using Bang;
using Bang.Entities;

namespace Road.StateMachines.AiStates;
/// <summary>
/// Check receives a targetId that is expected to come from a successful search.
/// </summary>
public interface IAiTrigger : IAiDecision
{
    /// <summary>
    /// Validate the current state given this entity and its target.
    /// </summary>
    /// <param name="world">World this entity lives in.</param>
    /// <param name="entity">The entity that interacts with the state.</param>
    /// <param name="targetId">The target of this entity.</param>
    /// <returns>True if it should happen.</returns>
    bool Check(World world, Entity entity, int targetId);
}
