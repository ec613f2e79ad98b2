/*
 * Scooter skill. Equipping swaps in the scooter sprite, sets the player's speed to 130, adds a
 * drop shadow and a squish, and marks the skill as equipped. Its flags allow unequipping on
 * interaction, custom walk particles and landing, and stop sword, dash and sit. It also ties the
 * entity's "loop" sound to the player's movement and starts a footstep particle system on a child
 * named Custom_particle. Unequipping undoes these and disables the particle, and equipping is
 * refused while the saved floor is water.
 */
using Bang.Components;
using Bang.Entities;
using Murder;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Core.Sounds;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities.Attributes;
using Road.Components;
using Road.Core;
using Road.Messages;
using Road.Services;
using System.Diagnostics.CodeAnalysis;

namespace Road.StateMachines

{
    [EventMessages("equip", "loop", "unequip")]
    public class Scooter : EquippableSkillStateMachine
    {
        #region Attributes
        [GameAssetId<ParticleSystemAsset>]
        public readonly Guid FootstepsParticle = Guid.Empty;

        [GameAssetId<SpriteAsset>]
        public readonly Guid ShadowSprite = Guid.Empty;
        #endregion

        // == Abilities ==

        protected override void EquipImpl(Entity player)
        {
            var spriteComponent = PlayerServices.GetPlayerSpriteComponent(PlayerAnimation.Scooter);
            player.SetAgentSprite(spriteComponent);
            player.SetOverrideAgentSpeed(130f);
            player.SetSpriteDropShadow(ShadowSprite);
            player.SetSquish(Murder.Utilities.EaseKind.CircOut, Game.Now, time: 0.2f, intensity: 0.12f);
            // The first argument is 3 in both methods; the second is 80 here and 40 in
            // UnequipImpl.
            player.SetVerticalPosition(3f, 80f);
            player.SetSkillEquipped(new SkillEquippedComponent(
                SkillEquippedFlags.UnequipOnInteractWithRange
                    | SkillEquippedFlags.UseCustomWalkParticles
                    | SkillEquippedFlags.SupportLand,
                StopSelectedFlags.Sword
                    | StopSelectedFlags.Dash
                    | StopSelectedFlags.Sit
                    ));
            
            // This is just a tell for our friend the [repair person]
            Entity.SendAnimationEventMessage("equip");
            
            // Add play traversing sound
            if (SoundServices.TryGetSoundForEvent(Entity, "loop") is SoundEventId loopSound)
            {
                // Only attached when the entity defines a sound for the "loop" event; otherwise
                // movement plays no track.
                player.SetAgentOnMoveTracker(loopSound);
            }
            
            // Add smoke
            var particleEntity = player.TryFetchChild("Custom_particle");

            // The child is created once and reused on later equips, so equipping again does not
            // pile up particle entities.
            if (particleEntity is null)
            {
                particleEntity = World.AddEntity(new PositionComponent());
                player.AddChild(particleEntity.EntityId, "Custom_particle");
            }

            particleEntity.SetParticleSystem(FootstepsParticle, false);
        }
        // Setting to idle because a scooter messes up _every other_ jump animation
        protected override void UnequipImpl(Entity player)
        {
            var spriteComponent = PlayerServices.GetPlayerSpriteComponent(PlayerAnimation.Idle);
            player.SetAgentSprite(spriteComponent);
            player.RemoveOverrideAgentSpeed();
            player.RemoveSpriteDropShadow();
            player.RemoveSkillEquipped();
            player.SetSquish(Murder.Utilities.EaseKind.CircOut, Game.Now, time: 0.2f, intensity: 0.12f);
            player.SetVerticalPosition(3f, 40f);

            // Remove the traversing track
            player.RemoveAgentOnMoveTracker();
            
            // This is just a tell for our friend the [repair person]
            Entity.SendAnimationEventMessage("unequip");

            // Disable particle
            var particleEntity = player.TryFetchChild("Custom_particle");
            // The child entity is kept and only its particle system is disabled, so the next equip
            // can reuse it.
            if (particleEntity is not null)
            {
                particleEntity.SetDisableParticleSystem();
            }

        }
        protected override bool CanEquip(Entity player, [NotNullWhen(false)] out InteractionUiWarningMessage? warning)
        {
            warning = null;

            var saveData = SaveServices.GetOrCreateSave();
            // Reads the floor from the save's sound blackboard; deep or shallow water blocks
            // equipping, returning a warning built from the UI skin's NotAllowed asset with
            // blinking water text.
            if (saveData.SoundBlackboard.Floor == Road.Core.FloorKind.DeepWater || saveData.SoundBlackboard.Floor == Road.Core.FloorKind.ShallowWater)
            {
                var database = LibraryServices.GetUiSkin();
                warning = new InteractionUiWarningMessage(database.NotAllowed.Guid)
                {
                    BlinkingText = RoadGame.Resources.Interaction.Warning_OnWater
                };
                return false;
            }
            return true;
        }
    }
}
