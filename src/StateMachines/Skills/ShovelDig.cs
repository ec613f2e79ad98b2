using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Road.Components;
using Road.Components.Harvest;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Components;
using Murder.Helpers;
using Murder.Messages;
using Murder.Serialization;
using Murder.Services;
using Murder.Services.Info;
using Murder.StateMachines;
using Murder.Utilities;
using Road.Assets;
using Road.Services;
using Murder.Core.Sounds;
using Road.Core.Blackboards;
using Road.Core.Ui;

namespace Road.StateMachines.Skills
{
    /// <summary>
    /// Turns the plot the player has selected into a plant tile, spending stamina. The owner is
    /// locked in place until their dig animation ends.
    /// </summary>
    public class ShovelDig : SkillStateMachine
    {
        [GameAssetId<SpriteAsset>]
        public Guid _playerShovelSprite = Guid.Empty;

        [GameAssetId<PrefabAsset>]
        public Guid _plantTilePrefab = Guid.Empty;
        
        [GameAssetId<TraceAsset>]
        public Guid _experienceAttribute = Guid.Empty;

        /// <summary>
        /// Stamina must be strictly greater than this cost. When stamina exactly equals the cost,
        /// the dig is refused.
        /// </summary>
        public readonly Murder.Core.Smart.SmartFloat TotalStaminaCost = new();
        public ShovelDig()
        {
            State(Dig);
        }
        
        private IEnumerator<Wait> Dig()
        {
            Entity player = World.GetEntity(Entity.GetOwner().Owner);
            if (player.IsDestroyed || player.HasStopSelectedSkillOf(StopSelectedFlags.Sword))
            {
                Entity.Destroy();
                yield break;
            }

            RoadSaveData save = SaveServices.GetOrCreateSave();

            if (save.Stamina <= TotalStaminaCost.Float)
            {
                UiSoundDatabaseAsset uiSoundDatabase = LibraryServices.GetUiSoundDatabase();
                UiSkinAsset skin = LibraryServices.GetUiSkin();

                SoundServices.Play(uiSoundDatabase.HarvestError);
                player.SendInteractionUiWarningMessage(skin.TooTired.Guid);
                // Called with no amount, which probably only triggers the tired feedback. After
                // this, Wait.Stop ends the routine without destroying the entity.
                save.SpendStamina(World);

                yield return Wait.Stop;
            }


            // Close the entity behind the pointer with the shovel.
            // We should have stored that target when we are storing the skill.
            AlphaComponent? alpha = default;
            // The candidate is cleared while the dig plays so other systems stop treating the tile
            // as selectable.
            PlantTileCandidateComponent? candidate = player.TryGetPlantTileCandidate();
            Entity? tile = candidate == null ? null : World.TryGetEntity(candidate.Value.EntityId);

            if (tile is not null)
            {
                if (tile.HasIsBuildingBlocked())
                {
                    // This is a building block that has been colliding with a plant tile, so we should not
                    // allow the plant tile to be dug.
                    tile = null;
                }
            }

            // Initialize hiding. If we have a tile and are showing the dig on thw world, hide the tile until the player interrupts the shovel behavior.
            if (tile is not null)
            {
                alpha = tile.TryGetAlpha();
                // The tile is hidden during the dig animation. Its previous alpha is kept so a
                // failed dig can fade it back in.
                tile.SetAlpha(0);
                player.SetPlantTileCandidate(-1);
            }

            player.SetVelocity();
            player.StopSelectedSkills(StopSelectedSkillOrigin.Skill, StopSelectedFlags.All);
            // Movement and other skills stay locked until AnimationCompleteMessage. Every exit
            // after this point has to undo them, but the early player-destroyed exit does not need
            // to.
            player.AddDisableAgent();

            player.PlayAnimationOverload(tile == null ? "fail" : "process", customSprite: _playerShovelSprite);

            // This wait gives the animation a moment before colliding objects are checked and
            // removed.
            yield return Wait.ForMs(180);

            // The check for 'destroyCollidingEntitiesWithShovel' will disconnect the object with the player.
            // we should reconnect to interrupt animation.
            if (tile is not null && !BuildServices.DestroyCollidingEntitiesWithShovel(World, tile))
            {
                tile.SetFadeTransition(1, 0, alpha.HasValue ? alpha.Value.Alpha : 1);

                if (candidate is not null)
                    player.SetPlantTileCandidate(candidate.Value);

                tile.PlaySpriteAnimation("select");
                tile = null;
            }

            if (tile is not null)
            {
                save.SpendStamina(World, TotalStaminaCost.Float);

                // Convert tile to plant tile
                RoadLibraryAsset library = LibraryServices.GetRoadLibrary();
                AssetServices.ReplaceEntity(World, tile, library.PlantTilePrefab);
                // The dig is stamped with the in-game day, which is used later for tile state.
                tile.SetIsPlantTile(save.Time.Day);
                tile.PlaySpriteAnimation("dig", "dry");

                player.RemovePlantTileCandidate();

                // Only allow right side planting conclusively if player prepared the area
                if (player.TryGetShovelEquipped() is { ExitEntityId: var entity })
                {
                    Entity? exit = World.TryGetEntity(entity);
                    if (exit is not null && exit.TryGetOnlyAllowPlanting() is OnlyAllowPlantingComponent owp)
                    {
                        tile.SetOnlyAllowPlanting(owp);
                    }
                }

                SaveServices.CompleteTutorial(Tutorial.Shovel, true);
            }
            

            // Every path waits here, including the fail animation, so the player stays locked
            // until the animation finishes.
            yield return Wait.ForMessage<AnimationCompleteMessage>(player);

            // If the player was destroyed, we should destroy the state machine as well.
            if (player.IsDestroyed)
            {
                Entity.Destroy();
                yield break;
            }

            player.ResumeSelectedSkills(StopSelectedSkillOrigin.Skill);
            player.RemoveDisableAgent();
            player.RemoveAnimationOverload();

            // To avoid weird race conditions where a dig could be available at the time and resume animation after.
            yield return Wait.NextFrame;
            Entity.Destroy();
        }
    }
}
