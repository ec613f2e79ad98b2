using Bang;
using Bang.Contexts;
using Bang.Entities;
using Murder;
using Murder.Assets;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Messages;
using Murder.Services;
using Murder.Systems;
using Murder.Utilities;
using Road.Components;
using Road.Services;
using System.Numerics;
using Bang.Systems;

namespace Road.Systems
{
    /// <summary>
    /// Figures out what save to load and creates/modifies player accordingly
    /// </summary>
    [Filter(typeof(PlayerComponent))]
    internal class PlayerSpawnerSystem : IStartupSystem
    {
        public void Start(Context context)
        {
            var save = SaveServices.GetOrCreateSave();

            // hax hax (we really need a better solution for this)
            // force clothes should only be after map, then overwritten by player()?
            if (context.World.TryGetUniqueForceClothes() is ForceClothesComponent { Clothes: var clothesToWear })
            {
                SaveServices.SetGameplayValue("FionaClothes", (int)clothesToWear);
            }

            Entity player;
            if (!context.HasAnyEntity)
            {
                player = PlayerServices.CreatePlayer(context.World);
            }
            else
            {
                player = context.Entity;
                // An entity with a single component has not been initialized yet and needs full
                // player setup.
                if (player.Components.Length == 1)
                {
                    // Avoid loading a world that was saved *in* the awake scene.
                    PlayerServices.InitializePlayer(context.World, player, NpcInitializeFlags.None);
                }
            }

            // The refresh asks the passive updater to recalculate on its next update.
            player.SendRefreshMessage();

            // Overwrite player with the correct position from save.
            Entity? resetPosition = context.World.TryGetUniqueEntityDisableSceneTransitionEffects();
            // A scene-transition entity means the position is not taken from the save or the level
            // spawn.
            if (resetPosition is null)
            {
                // Try getting the last position in the save file.
                if (save.ConsumeLastPosition(context.World.Guid()) is Point { } savePos)
                {
                    player.SetGlobalPosition(savePos);
                    player.SetFacing(Murder.Helpers.Direction.Up);
                }
                else
                {
                    // Try getting the last position from the level.
                    if (SaveServices.LoadAndSetSpawnPosition(context.World, out _) is Vector2 { } pos)
                    {
                        player.SetPosition(pos);
                    }

                }
            }

            // Restore the equipped items
            save.RestoreEquippedItems(context.World);

            if (save.GameplayBlackboard.ShouldWakeUp)
            {
                // When waking up, the camera stops following its id target.
                context.World.GetUniqueEntityCameraFollow().RemoveIdTarget();
            }
        }
    }
}
