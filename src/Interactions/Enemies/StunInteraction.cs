/*
 * Stuns the interacted entity from the current game time until StunDuration seconds later, and
 * does nothing when no entity is given.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Murder;

namespace Road.Interactions.Enemies;

public readonly struct StunInteraction() : IInteraction
{
    public readonly float StunDuration = 1.0f;

    public void Interact(World world, Entity interactor, Entity? interacted)
    {
        if (interacted == null)
            return;
        interacted.SetStun(Game.Now, Game.Now + StunDuration);
    }
}
