/*
 * Toggles the door on the interacted trigger's parent and sends that parent an InteractMessage.
 * The trigger is then swapped between a button press and a rule match, so consecutive interactions
 * alternate trigger kinds. It also sets the VillageMusicPlaying gameplay value if it is not
 * already true.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Messages;
using Road.Components;
using Road.Services;

namespace Road.Interactions
{
    /// <summary>
    /// Toggles a door and swaps the trigger used to interact with it.
    /// </summary>
    public readonly struct FrontDoorInteraction : IInteraction
    {
        [Serialize]
        private readonly InteractOnRuleMatchComponent _ruleMatchTrigger = new();

        [Serialize]
        private readonly InteractOnButtonPressComponent _buttonPressTrigger = new();

        public FrontDoorInteraction() { }

        public void Interact(World world, Entity interactor, Entity? interacted)
        {
            if (interacted is null)
            {
                GameLogger.Error("Opened door without an interacted entity.");
                return;
            }

            // The door state lives on the parent. A trigger without a parent logs a warning and
            // changes nothing.
            if (interacted.TryFetchParent() is not Entity parent)
            {
                GameLogger.Warning("Invalid door interaction.");
                return;
            }

            if (!SaveServices.GetOrCreateSave().GameplayBlackboard.VillageMusicPlaying)
            {
                SaveServices.SetGameplayValue("VillageMusicPlaying", true);
            }

            parent.SetToggleDoor();
            parent.SendMessage(new InteractMessage());

            // A trigger with a button press becomes a rule match. Anything else, including a
            // trigger with neither, gets the button press.
            if (interacted.HasInteractOnButtonPress())
            {
                interacted.RemoveInteractOnButtonPress();
                interacted.SetInteractOnRuleMatch(_ruleMatchTrigger);
    
                return;
            }
            interacted.RemoveInteractOnRuleMatch();
            interacted.SetInteractOnButtonPress(_buttonPressTrigger);
        }
    }
}
