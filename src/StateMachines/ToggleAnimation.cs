/*
 * Toggles a target between on and off animations. The machine starts in On. Interact or
 * ToggleLampMessage sends it to TurnOn or TurnOff depending on _state. Those states send a
 * matching animation event, play the transition animation followed by its idle, wait for
 * completion and settle in On or Off, which loop forever. The "On" child is activated in On and
 * deactivated in TurnOff. FetchTarget resolves the animated entity each time from _target.
 */
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Attributes;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;

namespace Road.StateMachines
{
    [EventMessages("turnon", "turnoff")]
    public class ToggleAnimation : StateMachine
    {
        /// <summary>
        /// Decides the direction of the next toggle; every state sets it when it begins.
        /// </summary>
        [Serialize, HideInEditor]
        bool _state = false;

        [Serialize]
        readonly TargetEntity _target = TargetEntity.Parent;

        [Serialize]
        readonly string _turnOn = "turnon";

        [Serialize]
        readonly string _on = "on";

        [Serialize]
        readonly string _turnOff = "turnoff";

        [Serialize]
        readonly string _off = "off";
        public ToggleAnimation()
        {
            State(On);
        }

        public IEnumerator<Wait> TurnOn()
        {
            FetchTarget().SendAnimationEventMessage("turnon");

            EntityServices.PlaySpriteAnimation(FetchTarget(), _turnOn, _on);
            // Set before the wait, so a toggle during the turn-on animation goes to TurnOff.
            _state = true;

            yield return Wait.ForMessage<AnimationCompleteMessage>(FetchTarget());
            yield return GoTo(On);
        }

        public IEnumerator<Wait> On()
        {
            EntityServices.PlaySpriteAnimation(FetchTarget() , _on);
            _state = true;

            Entity.TryFetchChild("On")?.Activate();
            // Keeps the state alive until a message forces a transition.
            while (true)
            {
                yield return Wait.NextFrame;
            }
        }

        public IEnumerator<Wait> TurnOff()
        {
            FetchTarget().SendAnimationEventMessage("turnoff");

            Entity.TryFetchChild("On")?.Deactivate();
            EntityServices.PlaySpriteAnimation(FetchTarget(), _turnOff, _off);
            _state = false;

            yield return Wait.ForMessage<AnimationCompleteMessage>(FetchTarget());
            yield return GoTo(Off);
        }

        public IEnumerator<Wait> Off()
        {
            EntityServices.PlaySpriteAnimation(FetchTarget(), _off);
            _state = false;
            while (true)
            {
                yield return Wait.NextFrame;
            }
        }

        protected override void OnMessage(Bang.Components.IMessage message)
        {
            if (message is Murder.Messages.InteractMessage || message is Road.Messages.ToggleLampMessage)
            {
                if (_state)
                { 
                    Transition(TurnOff);
                }
                else
                {
                    Transition(TurnOn);
                }
            }
        }

        private Entity FetchTarget()
        {
            switch (_target)
            {
                case TargetEntity.Self:
                    return Entity;

                case TargetEntity.Parent:
                    // Falls back to this entity when there is no parent.
                    return Entity.TryFetchParent() ?? Entity;
            }

            // Reached for any TargetEntity value other than Self and Parent; the entity itself is
            // used.
            GameLogger.Error($"Implement {_target} for {nameof(ToggleAnimation)}!");
            return Entity;
        }
    }
}
