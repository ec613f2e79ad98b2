/*
 * Sends "tick" and "complete" animation event messages while the player is inside the owner's
 * area. WaitUntilPlayer polls each frame for the player. DoEffects then watches the save's
 * stamina: each change of its rounded value sends "tick", and reaching MaxStaminaWithModifiers
 * sends "complete" once per visit.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Messages;
using Murder.Serialization;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using System.Collections.Immutable;
using System.Numerics;
using Murder.Core;
using Road.Assets;
using Road.Services;

namespace Road.StateMachines;

[EventMessages("tick", "complete")]
public class RestingAreaEffectsStateMachine : StateMachine
{
    public RestingAreaEffectsStateMachine()
    {
        State(WaitUntilPlayer);
    }

    public IEnumerator<Wait> WaitUntilPlayer()
    {
        while (!Entity.HasPlayerInside())
        {
            yield return Wait.NextFrame;
        }

        yield return GoTo(DoEffects);
    }

    public IEnumerator<Wait> DoEffects()
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        // If stamina is already full on entry, no events fire during this visit.
        bool isStaminaFull = save.Stamina == save.MaxStaminaWithModifiers;

        // The rounded value is tracked, so fractional gains tick only when the rounded number
        // changes. For example, going from 3.4 to 3.6 rounds 3 to 4 and fires one tick.
        int lastStamina = save.Stamina.RoundToInt();
        while (Entity.HasPlayerInside())
        {
            if (!isStaminaFull && save.Stamina == save.MaxStaminaWithModifiers)
            {
                Entity.SendAnimationEventMessage("complete");

                isStaminaFull = true;
                lastStamina = save.MaxStaminaWithModifiers;
            }

            if (!isStaminaFull)
            {
                int currentStamina = save.Stamina.RoundToInt();
                if (lastStamina != currentStamina)
                {
                    lastStamina = currentStamina;
                    Entity.SendAnimationEventMessage("tick");
                }
            }

            yield return Wait.NextFrame;
        }


        yield return GoTo(WaitUntilPlayer);
    }
}
