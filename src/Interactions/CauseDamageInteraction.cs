/*
 * Sends the interacted entity a damage message that carries DamageInfo, the interactor's id and
 * the interactor's global position.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Murder;
using Murder.Utilities;
using Road.Core;
using Road.Messages;
using System.Collections.Immutable;

namespace Road.Interactions;

public readonly struct CauseDamageInteraction : IInteraction
{
    /// <summary>
    /// Info about the damage as defined by Road.
    /// </summary>
    public readonly DamageInfo DamageInfo = new();

    public readonly bool EnableOnCutscene = false;

    public CauseDamageInteraction() { }

    public void Interact(Bang.World world, Entity interactor, Entity interacted)
    {
        // While a unique freeze-world entity exists, the damage is dropped unless EnableOnCutscene
        // is set.
        if (!EnableOnCutscene && world.TryGetUniqueEntityFreezeWorld() is not null)
        {
            return;
        }

        interacted?.SendMessage(new Road.Messages.DamageReceivedMessage(interactor.EntityId, interacted.EntityId, interactor.GetGlobalPosition(), DamageInfo));
    }
}
