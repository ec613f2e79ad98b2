using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Assets;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Diagnostics;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities;
using Road.Components;
using Road.Components.Interactions;
using Road.Core;
using Road.Messages;
using Road.Services;
using System;

namespace Road.Systems;

[Filter(typeof(TimeSlotChangeTrackerComponent))]
[Messager(typeof(Road.Messages.OnTimeSlotChangeMessage))]
public class CropHarvestManagerSystem : IMessagerSystem
{
    /// <summary>
    /// Runs on every time slot change but only does work once per day per crop, since
    /// CheckForGrowth exits early when LastDayChecked already equals today.
    /// </summary>
    public void OnMessage(World world, Entity entity, IMessage message)
    {
        var day = SaveServices.GetOrCreateSave().Time.Day;
        var entities = world.GetEntitiesWith(typeof(ProcessingItemComponent), typeof(CropComponent));
        foreach (var e in entities)
        {
            CheckForGrowth(world, e, day);
        }
    }

    /// <summary>
    /// Crops advance only on days they are wet, or always for NPC crops. A dry crop just moves
    /// LastDayChecked forward, so unwatered days are never counted later.
    /// </summary>
    public static void CheckForGrowth(World world, Entity e, int day)
    {
        if (e.GetProcessingItem() is var processingInformation && 
            e.GetCrop() is var cropInformation)
        {
            // Dry player crops return here, before the daysPassed math, so skipped days are lost
            // rather than banked.
            if (!e.HasWet() && !e.HasIsNpcCrop())
            {
                // Not watered! Update last time we showed to the player...
                e.SetCrop(cropInformation.UpdateDayChecked(day));
                return;
            }

            if (cropInformation.LastDayChecked == day)
                return; // Already updated! Cool stuff! That's what should happen in most cases

            // We have watered today or is a NPC crop, update the information!
            var daysPassed = day - cropInformation.LastDayChecked;
            // Duration is stored in thirds, so ripeness needs Duration/3 days. For example,
            // Duration 12 means 4 processed days.
            if (cropInformation.DaysProcessed + daysPassed >= Calculator.FloorToInt(processingInformation.Duration / 3f))
            {
                // We can go to the next phase
                if (FarmServices.TryGetCropData(processingInformation.CropRecipe, out var cropData))
                {

                    // Set out new interact message
                    if (!e.HasIsNpcCrop())
                    {
                        // Do not allow players to harvest NPCs crops
                        var tracker = FarmServices.GetCropTracker();
                        // NPC crops skip this, so they ripen without ever becoming harvestable by
                        // the player.
                        e.SetInteractOnButtonPress(2, new(RoadGame.Resources.Pickup, 
                            tracker.DefaultProcessingTimeToPickupInSeconds, tracker.DefaultStaminaCostToPickup.Float, null), 
                            true, 
                            false, 
                            InteractOnRangeProperties.DropExperienceInMap | InteractOnRangeProperties.AllowInteractionFromBehind);
                    }
                }
                else
                {
                    // Replace entity with HarvestProperties
                    if (processingInformation.WaitForInteractionProperties is {} harvestProperties && 
                        harvestProperties.ReplaceWithPrefab is Guid replaceWithPrefab)
                    {
                        // The player may not need to interact with this ProcessingItem again
                        AssetServices.ReplaceEntity(world, e, replaceWithPrefab);
                    }
                    else
                    {
                        // Interact message
                        e.SendInteractMessage(); // ProcessingItemSystem will handle
                    }
                }
            }
            
            // Always records progress and today's day, including after a replacement or ripening,
            // so the next call on the same day returns early.
            e.SetCrop(cropInformation.DaysProcessed + daysPassed, day);
        }
    }

}
