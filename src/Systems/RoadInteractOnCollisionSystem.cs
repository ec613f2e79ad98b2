using Bang.Entities;
using Murder.Messages;
using Murder.Messages.Physics;
using Murder.Components;
using Murder.Utilities;
using Bang;
using Murder.Systems;
using Murder.Components.Graphics;

namespace Road.Systems;

/// <summary>
/// Adds game rules to collision interactions. The rules are checked in order, and the first rule
/// that decides the case returns.
/// </summary>
public class RoadInteractOnCollisionSystem : InteractOnCollisionSystem
{
    protected override bool IsInteractAllowed(World world, Entity interactor, Entity interacted, InteractOnCollisionComponent interactOnCollision, OnCollisionMessage message)
    {
        if (interacted.HasRuntimeDisableInteraction())
        {
            return false;
        }
        if (interacted.TryGetOnlyApplyOnRule() is OnlyApplyOnRuleComponent requirements)
        {
            if (!BlackboardHelpers.Match(world, requirements))
            {
                return false;
            }
        }
        // Because OnlyPlayer returns here, the OnlyApplyToTarget check below is never reached for
        // interactions with that flag. Player clones count as the player.
        if (interactOnCollision.Flags.HasFlag(InteractOnCollisionFlags.OnlyPlayer))
        {
            return interactor.HasPlayer() || interactor.HasPlayerClone();
        }
        if (interacted.HasOnlyApplyToTarget() && interacted.TryGetIdTarget()?.Target is int validTarget)
        {
            // Only the collider whose id matches the IdTarget may interact. If OnlyApplyToTarget
            // is set but there is no target, any collider passes.
            return message.EntityId == validTarget;
        }
        return true;
    }
}
