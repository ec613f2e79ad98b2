/*
 * Makes an NPC react with one event name picked from AnyOfEvents: the target is resolved from Id
 * or Target, and the reaction is a sword event, a speech balloon, a sound event or an animation
 * event message, depending on the target and Flags. It shares EventReactionInteraction's chance,
 * delay and cooldown gates and adds optional once-per-day and out-of-combat checks.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Murder;
using Murder.Attributes;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Services;
using System.Collections.Immutable;

namespace Road.Interactions
{
    public readonly struct NpcEventReactionInteraction : IInteraction
    {
        public NpcEventReactionInteraction() { }
        public void Interact(World world, Entity interactor, Entity interacted)
        {
            // Without a loaded save nothing happens; no save is created here.
            var save = SaveServices.TryGetSave();

            if (save is null)
            {
                return;
            }

            if (AnyOfEvents.Length == 0)
            {
                return;
            }

            if (Chance < 1 && !Game.Random.TryWithChanceOf(Chance))
            {
                return;
            }

            if (WaitInSecondsUntilPlayAgain > 0 && interacted is not null && interacted.HasWaitForSecondsBefore())
            {
                return;
            }

            var chosenEvent = AnyOfEvents.Length == 1 ? AnyOfEvents[0] : Game.Random.AnyOf(AnyOfEvents);

            // Null Flags skips both checks.
            if(Flags is not null)
            {
                // FireEventToday is only called when OncePerDay is set, since && stops first; a
                // false result blocks the event.
                if(Flags.Value.HasFlag(NpcEventReactionFlags.OncePerDay) && !save.FireEventToday(chosenEvent))
                {
                    return;
                }

                if(Flags.Value.HasFlag(NpcEventReactionFlags.SkipDuringCombat) && save.SoundBlackboard.IsPlayerInCombat)
                {
                    return;
                }
            }

            Entity? npc = null;
            // Either Id Player or Target Player sends the reaction to the unique player entity,
            // ahead of any other Target.
            if(Id is NpcId.Player || Target is TargetEntity.Player)
            {
                npc = world.TryGetUniqueEntityPlayer();
            }
            else if (Target is TargetEntity targetEntity)
            {
                switch (targetEntity)
                {
                    case TargetEntity.Self:
                        npc = interacted;
                        break;
                    case TargetEntity.Parent:
                        npc = interacted?.TryFetchParent();
                        break;
                    default:
                        GameLogger.Warning("Unsupported target for NpcEventReactionInteraction.");
                        break;
                }
            }

            // A target that did not resolve, or no Target at all, falls back to searching the
            // world by Id.
            if (npc is null)
            {
                npc = NpcServices.FindEntityWithNpcId(world, Id);
            }

            // Ending here leaves no cooldown on the interacted entity.
            if (npc is null)
            {
                return;
            }
            
            // Copied into locals because a lambda inside a struct's instance method cannot capture
            // this; a null Flags becomes no flags.
            var npcId = Id;
            bool isSword = Id == NpcId.Sword;
            var flags = Flags.GetValueOrDefault();

            // npc.HasPlayer is checked when the delay ends, while the event name and flags are
            // fixed now.
            if (After > 0)
            {
                CoroutineServices.FireAfter(world, After, () =>
                {
                    // Order matters: the sword case first, then DisplayBalloon, then PlayEvent,
                    // then the animation message; with both DisplayBalloon and PlayEvent set only
                    // the balloon is used.
                    if(isSword && npc.HasPlayer())
                    {
                        PlayerServices.PlaySwordEvent(world, chosenEvent);
                    }
                    else if (flags.HasFlag(NpcEventReactionFlags.DisplayBalloon))
                    {
                        NpcServices.SpeakAndSendEvent(npc, chosenEvent);
                    }
                    else if (flags.HasFlag(NpcEventReactionFlags.PlayEvent) && NpcServices.FindNpcEvent(npcId, chosenEvent) is { } eventId)
                    {
                        SoundServices.Play(eventId, npc);
                    }
                    else
                    {
                        npc.SendAnimationEventMessage(chosenEvent);
                    }
                });
            }
            else
            {
                if (isSword && npc.HasPlayer())
                {
                    PlayerServices.PlaySwordEvent(world, chosenEvent);
                }
                else if (flags.HasFlag(NpcEventReactionFlags.DisplayBalloon))
                {
                    NpcServices.SpeakAndSendEvent(npc, chosenEvent);
                }
                else if (flags.HasFlag(NpcEventReactionFlags.PlayEvent) && NpcServices.FindNpcEvent(npcId, chosenEvent) is { } eventId)
                {
                    SoundServices.Play(eventId, npc);
                }
                else
                {
                    npc.SendAnimationEventMessage(chosenEvent);
                }
            }

            // The cooldown starts now even when the reaction is delayed.
            if (WaitInSecondsUntilPlayAgain > 0 && interacted is not null)
            {
                interacted.SetWaitForSecondsBefore(WaitInSecondsUntilPlayAgain);
            }
        }
        
        public readonly NpcId Id = NpcId.None;

        private readonly ImmutableArray<string> _anyOfEvents = ImmutableArray<string>.Empty;
        public ImmutableArray<string> AnyOfEvents { get => _anyOfEvents; init => _anyOfEvents = value; }

        public readonly TargetEntity? Target;

        [Slider(0, 1)]
        public readonly float Chance = 1;
        
        public readonly float After;
        
        public readonly float WaitInSecondsUntilPlayAgain = 0;

        public readonly NpcEventReactionFlags? Flags;
    }
}
