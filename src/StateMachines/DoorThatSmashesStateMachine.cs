/*
 * Runs a door that crushes a player caught inside when it shuts. It cycles through Closed, Open,
 * Opened and Close, moving on from each resting state on an OpenMessage or a CloseMessage. Each
 * transition plays matching animations on four optional child sprites. The "Solid" child is
 * toggled by ApplyOpened and ApplyClosed. These run both when the animation events "open_passage"
 * and "close_passage" arrive through OnMessage, and after the resting states finish waiting for
 * AnimationCompleteMessage. The "open-timer" sound starts when the door opens and fades out when
 * it closes.
 */
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Components;
using Murder.Core.Graphics;
using Murder.Core.Sounds;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Components;
using Road.Core;
using Road.Messages;
using System;
using System.Collections.Generic;
using Bang;

namespace Road.StateMachines
{
    /// <summary>
    /// Declares the "open-timer" event that Open and Close look up for the door's sound.
    /// </summary>
    [EventMessages("open-timer")]
    public class DoorThatSmashesStateMachine : CutsceneStateMachine
    {
        public DoorThatSmashesStateMachine()
        {
            State(Closed);
        }

        /// <summary>
        /// Puts all four sprites through the plain close-then-closed sequence, without the
        /// smash-clean step that Close uses.
        /// </summary>
        protected override void OnStart()
        {
            Entity.TryFetchChild("top-sprite")?.PlaySpriteAnimation("close", "closed");
            Entity.TryFetchChild("bottom-sprite")?.PlaySpriteAnimation("close", "closed");
            Entity.TryFetchChild("fx-sprite")?.PlaySpriteAnimation("close", "closed");
            Entity.TryFetchChild("fx-floor")?.PlaySpriteAnimation("close", "closed");
        }

        public IEnumerator<Wait> Close()
        {
            // The sound started in Open is stopped with a fade before the smash plays.
            var soundEvent = SoundServices.TryGetSoundForEvent(Entity, "open-timer");
            if (soundEvent is { } id)
            {
                SoundServices.Stop(id, fadeOut: true, entityId: Entity.EntityId);
            }

            Entity.TryFetchChild("top-sprite")?.PlaySpriteAnimation("close", "smash-clean", "closed");
            Entity.TryFetchChild("bottom-sprite")?.PlaySpriteAnimation("close", "smash-clean", "closed");
            Entity.TryFetchChild("fx-sprite")?.PlaySpriteAnimation("close", "smash-clean", "closed");
            Entity.TryFetchChild("fx-floor")?.PlaySpriteAnimation("close", "smash-clean", "closed");

            yield return Wait.NextFrame;
            yield return GoTo(Closed);
        }
        public IEnumerator<Wait> Closed()
        {
            // ApplyClosed can run here after it already ran from the close_passage event. The
            // Health > 0 check stops a player already at zero from being hit again.
            yield return Wait.ForMessage<AnimationCompleteMessage>(2);

            ApplyClosed();

            yield return Wait.ForMessage<OpenMessage>();
            yield return GoTo(Open);
        }

        public IEnumerator<Wait> Open()
        {
            var soundEvent = SoundServices.TryGetSoundForEvent(Entity, "open-timer");
            if (soundEvent is { } id)
            {
                // Played on the ambience layer and tied to this entity, so Close can stop it by
                // the same event and entity id.
                SoundServices.Play(id, Entity, Murder.Core.Sounds.SoundLayer.Ambience);
            }

            Entity.TryFetchChild("top-sprite")?.PlaySpriteAnimation("open", "opened");
            Entity.TryFetchChild("bottom-sprite")?.PlaySpriteAnimation("open", "opened");
            Entity.TryFetchChild("fx-sprite")?.PlaySpriteAnimation("open", "opened");
            Entity.TryFetchChild("fx-floor")?.PlaySpriteAnimation("open", "opened");

            yield return Wait.NextFrame;
            yield return GoTo(Opened);
        }

        public IEnumerator<Wait> Opened()
        {
            yield return Wait.ForMessage<AnimationCompleteMessage>(2);

            ApplyOpened();

            yield return Wait.ForMessage<CloseMessage>();
            yield return GoTo(Close);
        }

        // State Machines are also handy to handle messages differently based on the state we are in.
        protected override void OnMessage(IMessage message)
        {
            // The base handler runs first; only animation events get extra handling here. Names
            // match case-insensitively, so "Open_Passage" also counts.
            base.OnMessage(message);

            if (message is not AnimationEventMessage animationEvent)
            {
                return;
            }

            if (string.Equals("open_passage", animationEvent.Event,
                    StringComparison.InvariantCultureIgnoreCase))
            {
                ApplyOpened();
            }

            if (string.Equals("close_passage", animationEvent.Event,
                    StringComparison.InvariantCultureIgnoreCase))
            {
                ApplyClosed();
            }
        }

        /// <summary>
        /// The player is hurt only if the "Inside" child reports the player inside and the player
        /// has a "Health" child above zero.
        /// </summary>
        private void ApplyClosed()
        {
            Entity.TryFetchChild("Solid")?.Activate();
            if (Entity.TryFetchChild("Inside") is { } inside)
            {
                if (inside.HasPlayerInside() &&
                    World.TryGetUniqueEntityPlayer() is { } player &&
                    player.TryFetchChild("Health") is { } health)
                {
                    if (health.GetHealth().Health > 0)
                    {
                        // Removes temporary invulnerability
                        if (health.HasTemporaryInvulnerability())
                        {
                            health.RemoveTemporaryInvulnerability();
                        }
                        // Sends 100 damage from the door, at the door's position.
                        health.SendDamageReceivedMessage(Entity.EntityId, health.EntityId, Entity.GetPosition().ToVector2(), new DamageInfo(100));

                        Entity.TryFetchChild("top-sprite")?.PlaySpriteAnimation("smash-bloody", "closed-bloody");
                        Entity.TryFetchChild("bottom-sprite")?.PlaySpriteAnimation("smash-bloody", "closed-bloody");
                        Entity.TryFetchChild("fx-sprite")?.PlaySpriteAnimation("smash-bloody", "closed-bloody");
                        Entity.TryFetchChild("fx-floor")?.PlaySpriteAnimation("smash-bloody", "closed-bloody");

                        // Hide the player
                        player.SetAlpha(0);
                        player.SetDisableDropShadow();
                    }
                }
            }
        }
        
        private void ApplyOpened()
        {
            // Only the solid collider is disabled; the player checks happen only on closing.
            Entity.TryFetchChild("Solid")?.Deactivate();
        }
    }
}
