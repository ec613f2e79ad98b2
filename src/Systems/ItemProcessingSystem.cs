/*
 * Advances non-crop processing items using the save's time slots and draws their progress. Each
 * fixed update works out how much of an item's Duration has passed. When an item is complete, it
 * stops the processing sound and turns the item into a pickup interaction. Crop recipes get a
 * pickup whose time and stamina cost come from the crop tracker asset. Other items are either
 * swapped for a replacement prefab or get a free pickup and play their ready animation. Items that
 * already carry an interaction are skipped, so each completion is handled once.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder.Components;
using Murder.Core.Graphics;
using Murder.Core.Sounds;
using Murder.Services;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Core.Inventory;
using Road.Services;

namespace Road.Systems
{
    [Filter(typeof(ProcessingItemComponent))]
    [Filter(ContextAccessorFilter.NoneOf, typeof(CropComponent))]
    public partial class ItemProcessingSystem : IFixedUpdateSystem, IMurderRenderSystem
    {
        /// <summary>
        /// Per-entity times when the player came into or left display range (see DrawEntity).
        /// </summary>
        private readonly Dictionary<int, float> _playerEnterThresholdAt = new();
        private readonly Dictionary<int, float> _playerExitThresholdAt = new();
        public void Draw(RenderContext render, Context context)
        {
            // Never changes, so every entity is drawn with the same fade of 1.
            float fade = 1;

            var save = SaveServices.GetOrCreateSave();
            // The player may be null; it is passed to DrawEntity as is.
            var player = context.World.TryGetUniqueEntityPlayer();
            foreach (var e in context.Entities)
            {
                // A child item is drawn when its root entity is in camera, even if the child
                // itself has no InCamera component.
                if (e.HasInCamera() || e.FindRootEntity().HasInCamera())
                {
                    var processingData = e.GetProcessingItem();
                    int remaining = processingData.CalculateRemainingTime(save.TimeInSlots); // How many seconds left
                    DrawEntity(render, player, e, remaining, fade);
                }
            }
        }

        public void FixedUpdate(Context context)
        {
            var save = SaveServices.GetOrCreateSave();

            // Returning before the loop means no item can complete or change state while the world
            // is frozen.
            if (context.World.TryGetUniqueFreezeWorld() is not null)
            {
                // Do not update if there is a freeze going on.
                return;
            }

            foreach (var e in context.Entities)
            {
                // Having the interaction means completion was already handled on an earlier tick.
                // Skipping stops the sound, interaction and prefab replacement from being applied
                // again every tick.
                if (e.HasInteractOnButtonPress())
                {
                    // Interactable entities are already finished, they're just waiting on the player to pick them up.
                    continue;
                }

                ProcessingItemComponent processingData = e.GetProcessingItem();

                int remaining = processingData.CalculateRemainingTime(save.TimeInSlots); // How many seconds left
                // Fraction of the duration already elapsed, e.g. Duration 10 with 4 seconds
                // remaining gives 1 - 0.4 = 0.6. With 0 remaining it gives 1, which enters the
                // completion branch below.
                float amount = 1 - remaining / ((float)processingData.Duration); // 0, 1

                if (amount >= 1)
                {
                    var sounds = e.TryGetProcessingItemSounds();
                    if (sounds is ProcessingItemSoundsComponent soundsValue)
                    {
                        if (soundsValue.Processing is SoundEventId id)
                        {
                            SoundServices.Stop(id, fadeOut: true, e.EntityId);
                            // Clearing Processing after stopping means the sound is not stopped a
                            // second time and ItemProcessingSoundSystem has nothing left to play
                            // for this entity.
                            e.SetProcessingItemSounds(soundsValue with { Processing = null });
                        }
                    }

                    // Only the presence of crop data matters here; crop results get a pickup that
                    // costs time and stamina and drops experience in the map.
                    if (FarmServices.TryGetCropData(processingData.CropRecipe, out _))
                    {
                        CropsTrackerAsset asset = FarmServices.GetCropTracker();

                        e.SetInteractOnButtonPress(2,
                            new(
                                interactionName: RoadGame.Resources.Pickup,
                                processingTime: asset.DefaultProcessingTimeToPickupInSeconds,
                                staminaCost: asset.DefaultStaminaCostToPickup.Float,
                                experience: null),
                            highlightOnRange: true,
                            important: false,
                            properties: Components.Interactions.InteractOnRangeProperties.DropExperienceInMap);
                    }
                    else
                    {
                        var harvestProperties = processingData.WaitForInteractionProperties;
                        if (harvestProperties is HarvestProperties properties)
                        {
                            // A replacement prefab takes over the entity. The continue skips the
                            // pickup and animation setup, which would otherwise be applied to the
                            // replaced entity.
                            if (properties.ReplaceWithPrefab is Guid prefabGuid)
                            {
                                AssetServices.ReplaceEntity(context.World,
                                    e,
                                    prefabGuid);
                                continue;
                            }
                        }
                        // What if you want it to just be there forever. Fine.
                        e.SetInteractOnButtonPress(2,
                            new(
                                interactionName: RoadGame.Resources.Pickup,
                                processingTime: 0,
                                staminaCost: 0,
                                experience: new()),
                            highlightOnRange: true,
                            important: false,
                            properties: Components.Interactions.InteractOnRangeProperties.None);


                        // We change the sprite ready of the root or the own sprite
                        Entity entityWithSprite = e;
                        // Items without their own sprite show readiness on their root entity's
                        // sprite instead.
                        if (!e.HasSprite())
                        {
                            entityWithSprite = e.FindRootEntity();
                        }

                        // With no OnReady name set, the animation named "ready" is played.
                        EntityServices.PlaySpriteAnimation(
                            entityWithSprite,
                            [processingData.OnReady ?? "ready"]);
                    }
                }
            }
        }
    }
}
