/*
 * Starts the shared talk intro with the interacted NPC's current situation. When there is no
 * dialogue, it instead plays the Emote animation event on the interactor and drops the NPC's
 * button interaction.
 */
using Bang.Entities;
using Bang.Interactions;
using Murder;
using Murder.Attributes;
using Murder.Components;
using Murder.Interactions;
using Murder.Services;
using Murder.Utilities;

namespace Road.Interactions;

public readonly struct TalkToOrEmoteOnEmptyInteraction : IInteraction
{
    public readonly string Emote = string.Empty;

    public TalkToOrEmoteOnEmptyInteraction()
    {
    }

    public void Interact(Bang.World world, Entity interactor, Entity interacted)
    {
        // If we want to pause, then, we should add a dialog child...
        Entity? dialog = TalkToInteraction.CreateDialogueChild(world, interacted);
        if (interacted is null || dialog is null)
        {
            return;
        }

        // The override situation is checked first and the plain situation second, matching
        // RoadTalkToInteraction.
        if ((interacted.TryGetOverrideSituation()?.Peek ?? interacted.TryGetSituation()) is not SituationComponent situation)
        {
            return;
        }

        if (!DialogueServices.HasDialogue(world, interactor, situation))
        {
            interactor.SendAnimationEventMessage(Emote);
            // After the emote, this NPC no longer responds to button presses.
            interacted.RemoveInteractOnButtonPress();
            return;
        }

        CoroutineServices.RunCoroutine(dialog, RoadTalkToInteraction.DoTalkIntro(world, interactor, interacted, situation));
    }
}
