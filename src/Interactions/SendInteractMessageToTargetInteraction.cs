/*
 * Forwards an interact message from the interacted entity to the entity named by its id target.
 * With collision checking on, a present collision cache sends the interact message, and an absent
 * one sends an exit message instead.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Murder;
using Murder.Attributes;
using Murder.Diagnostics;

namespace Road.Interactions;

public readonly struct SendInteractMessageToTargetInteraction : IInteraction
{
    [Serialize]
    [Tooltip("Whether this will send an OnInteractExitMessage once the interacted object stops being colliding.")]
    private readonly bool _checkForColliding = false;

    public SendInteractMessageToTargetInteraction() { }

    public void Interact(World world, Entity interactor, Entity? interacted)
    {
        // An absent id target and an id with no live entity both log the same warning and return.
        if (interacted?.TryGetIdTarget()?.Target is not int targetEntity ||
            world.TryGetEntity(targetEntity) is not Entity target)
        {
            GameLogger.Warning("Unable to find an IdTargetComponent in entity with SendInteractMessageToTargetInteraction");
            return;
        }

        if (_checkForColliding)
        {
            if (interacted.TryGetCollisionCache() is not null)
            {
                target.SendInteractMessage(interacted);
            }
            else
            {
                target.SendOnExitMessage();
            }
        }
        else
        {
            target.SendInteractMessage(interacted);
        }
    }
}
