/*
 * Farming helpers built on the crops tracker asset, which is looked up through the road library on
 * every call. For NPCs, PlantCropsForNpc plants six tiles named tile0 to tile5 on a target entity
 * by calling PlantForNpc for each index. PlantForNpc picks the NPC's crop for the current save
 * date and wakes the tile's inactive Plant child with crop, animation and processing state.
 * WaterForNpc marks a single tile wet.
 */
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Murder;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Core;
using System;
using System.Collections.Immutable;

namespace Road.Services;

public static class FarmServices
{
    public static CropsTrackerAsset GetCropTracker()
    {
        RoadLibraryAsset library = LibraryServices.GetRoadLibrary();
        return Game.Data.GetAsset<CropsTrackerAsset>(library.CropsTracker);
    }

    public static Bang.Entities.Entity CreateCropBase(Bang.World world)
    {
        CropsTrackerAsset tracker = GetCropTracker();
        return world.Create(tracker.CropPrefab);
    }

    public static bool TryGetCropData(Guid recipe, out CropData data)
    {
        if (GetCropTracker().CropToData.TryGetValue(recipe, out data))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Unlike TryGetCropData, a missing recipe here logs a warning and returns a default CropData
    /// instead of failing.
    /// </summary>
    public static CropData GetCropData(Guid recipe)
    {
        if (GetCropTracker().CropToData.TryGetValue(recipe, out var data))
        {
            return data;
        }

        GameLogger.Warning($"Unable to find crop data for {recipe}!");

        return new CropData();
    }

    public static void PlantForNpc(World world, Bang.Entities.Entity target, NpcId id, int index)
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        Bang.Entities.Entity? tile = target.FetchTarget(world, $"tile{index}");

        if (tile is null)
        {
            return; // Should not happen.
        }

        CropsTrackerAsset tracker = GetCropTracker();

        if (tracker.TryGetCropDataForNpc(id, save.Time.MonthOfYear, save.Time.DayOfMonth) is not NpcCropDataOnWeek data)
        {
            return; // Should not happen
        }

        // Indexes 0 to 2 get the week's north crop and indexes 3 to 5 the south crop.
        Guid tileId = index < 3 ? data.NorthTiles : data.SouthTiles;

        if (!tracker.CropToData.TryGetValue(tileId, out var cropData))
        {
            return;
        }

        Bang.Entities.Entity? plant = tile.TryFetchChild("Plant");

        // Only an inactive Plant child is set up, so a tile that is already planted is left alone
        // and calling this again doesn't replant it.
        if (plant is not null && !plant.IsActive)
        {
            plant.Activate();
            plant.SetSprite(plant.GetSprite().WithPortrait(new Murder.Core.Portrait(cropData.CropSprite, "planted")).WithSort(100).WithBatch(1));
            // The crop state starts at 0 on the current save day.
            tile.SetCrop(0, save.Time.Day);
            // Stage names and property entries are matched by position, so both arrays must keep
            // the same length and order.
            tile.SetLoadWithAnimation(ImmutableArray.Create("planted", "growing", "grown", "ready"),
                ImmutableArray.Create(
                    new LoadWithAnimationProperties(1, 100),
                    new LoadWithAnimationProperties(0, 10),
                    new LoadWithAnimationProperties(0, 10),
                    new LoadWithAnimationProperties(0, 10)),
                true);
            // Processing starts from the current time slot.
            tile.SetProcessingItem(save.TimeInSlots, 15);
            tile.SetIsNpcCrop(id);
        }
    }

    public static void WaterForNpc(World world, Bang.Entities.Entity target, int index)
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();

        Bang.Entities.Entity? tile = target.FetchTarget(world, $"tile{index}");

        if (tile is null)
        {
            return; // Should not happen.
        }

        // The wet state is stamped with the current save time, and the tile's Water child is
        // hidden.
        tile.SetWet(save.Time);
        tile.TryFetchChild("Water")?.Deactivate();
    }

    /// <summary>
    /// Marks the tile wet from the current time, as watering it does.
    /// </summary>
    public static void AddWet(this Bang.Entities.Entity tile)
    {
        tile.SetWet(SaveServices.GetOrCreateSave().Time);
    }

    /// <summary>
    /// Indexes 0 to 5 cover both rows of the north/south split in PlantForNpc.
    /// </summary>
    public static void PlantCropsForNpc(World world, Bang.Entities.Entity target, NpcId id)
    {
        for (int i = 0; i < 6; i++)
        {
            PlantForNpc(world, target, id, i);
        }
    }
}
