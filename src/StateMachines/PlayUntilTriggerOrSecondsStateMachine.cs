/*
 * Plays a start animation that runs into an idle loop, holds the idle until an interact message
 * arrives or WaitFor seconds pass, then plays the end animation once and marks the entity to be
 * destroyed when that animation completes. PlayAndWait runs first and moves to WaitForEnd, and
 * OnMessage sets the _triggered flag that WaitForEnd polls every frame.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Messages;
using Murder.Services;
using System.Collections.Generic;

namespace Road.StateMachines
{
    public class PlayUntilTriggerOrSecondsStateMachine : StateMachine
    {
        /// <summary>
        /// Set only by OnMessage and never cleared, so one interaction ends the idle for good.
        /// </summary>
        private bool _triggered = false;

        public readonly string AnimationStart = string.Empty;
        public readonly string AnimationIdle = string.Empty;
        public readonly string AnimationEnd = string.Empty;

        public readonly float WaitFor = 2f;


        public PlayUntilTriggerOrSecondsStateMachine()
        {
            State(PlayAndWait);
        }

        private IEnumerator<Wait> PlayAndWait()
        {
            EntityServices.PlaySpriteAnimation(Entity, AnimationStart, AnimationIdle, AnimationEnd);

            // The timeout lets idle start after 2 seconds even if no completion message arrives.
            yield return Wait.ForMessage<AnimationCompleteMessage>(2f);

            yield return GoTo(WaitForEnd);
        }

        private IEnumerator<Wait> WaitForEnd()
        {
            EntityServices.PlaySpriteAnimation(Entity, AnimationIdle);

            float triggerAfter = Game.Now + WaitFor;

            // Example: with WaitFor 2 and idle starting at Now 10, the loop ends on the first
            // frame past 12, or sooner on interact.
            while (!_triggered && (triggerAfter >= Game.Now))
            {
                yield return Wait.NextFrame;
            }

            EntityServices.PlaySpriteAnimationOnce(Entity, AnimationEnd);

            Entity.SetDestroyOnAnimationComplete();
        }

        protected override void OnMessage(Bang.Components.IMessage message)
        {
            base.OnMessage(message);

            if (message is InteractMessage)
            {
                _triggered = true;
            }
        }
    }
}
