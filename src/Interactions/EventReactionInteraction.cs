/*
 * Plays one sound event picked from AnyOfEvents on the interacted entity, gated by a random
 * chance, with an optional delay and an optional cooldown marker kept on the interacted entity.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Murder;
using Murder.Attributes;
using Murder.Core.Sounds;
using Murder.Services;
using Murder.Utilities;
using System.Collections.Immutable;

namespace Road.Interactions
{
    public readonly struct EventReactionInteraction : IInteraction
    {
        public EventReactionInteraction() { }
        public void Interact(World world, Entity interactor, Entity interacted)
        {
            if (AnyOfEvents.Length == 0)
            {
                return;
            }

            // A Chance of 1 or above skips the random roll entirely.
            if (Chance < 1 && !Game.Random.TryWithChanceOf(Chance))
            {
                return;
            }

            // The cooldown applies only when WaitInSecondsUntilPlayAgain is positive and there is
            // an interacted entity to carry the marker.
            if (WaitInSecondsUntilPlayAgain > 0 && interacted is not null && interacted.HasWaitForSecondsBefore())
            {
                return;
            }

            // A single event skips the random pick.
            var chosenEvent = AnyOfEvents.Length == 1 ? AnyOfEvents[0] : Game.Random.AnyOf(AnyOfEvents);

            if (After > 0)
            {
                // The event is chosen now, so the delayed callback plays that same event after
                // After seconds.
                CoroutineServices.FireAfter(world, After, () =>
                {
                    SoundServices.Play(chosenEvent, interacted);
                });
            }
            else
            {
                SoundServices.Play(chosenEvent, interacted);
            }

            // The cooldown starts when the interaction fires, not when a delayed sound plays.
            if (WaitInSecondsUntilPlayAgain > 0 && interacted is not null)
            {
                interacted.SetWaitForSecondsBefore(WaitInSecondsUntilPlayAgain);
            }
        }
        
        public readonly ImmutableArray<SoundEventId> AnyOfEvents = ImmutableArray<SoundEventId>.Empty;

        [Slider(0, 1)]
        public readonly float Chance = 1;
        
        public readonly float After;
        
        public readonly float WaitInSecondsUntilPlayAgain = 0;
    }
}
