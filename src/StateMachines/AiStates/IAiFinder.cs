using Bang;
using Bang.Entities;

namespace Road.StateMachines.AiStates;

/// <summary>
/// targetId has no meaning when Search returns false, so callers must check the result before using
/// it.
/// </summary>
public interface IAiFinder : IAiDecision
{
    /// <summary>
    /// Attempts to find a target for this entity.
    /// </summary>
    /// <param name="world"></param>
    /// <param name="targetId">Found target. If no target is found, ignore this value.</param>
    /// <returns>True when a target is found.</returns>
    bool Search(World world, Entity entity, out int targetId);
}
