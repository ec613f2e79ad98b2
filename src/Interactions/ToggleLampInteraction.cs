/*
 * Sends a ToggleLampMessage to the single entity in the interacted entity's IdTarget and to every
 * entity in its IdTargetCollection. Both are checked, so a lamp listed in both receives two
 * messages.
 */
using Bang.Entities;
using Bang.Interactions;
using Murder.Components;
using Bang;

namespace Road.Interactions;

public readonly struct ToggleLampInteraction : IInteraction
{
    public void Interact(Bang.World world, Entity interactor, Entity interacted)
    {
        if (interacted?.TryGetIdTarget()?.Target is int id && world.TryGetEntity(id) is Entity c)
        {
            c.SendMessage<Road.Messages.ToggleLampMessage>();
        }

        if (interacted?.TryGetIdTargetCollection()?.Targets is var targets && targets is not null)
        {
            foreach (var idPath in targets)
            {
                if (world.TryGetEntity(idPath.Value) is Entity toggledLamp)
                {
                    toggledLamp.SendMessage<Road.Messages.ToggleLampMessage>();
                }
            }
        }
    }
}
