using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Bang.Systems;
using Murder.Services;
using Road.Components;
using Road.Services;
using Road.StateMachines.Skills;
using System.Collections.Generic;
using System.Collections.Immutable;
using LibraryServices = Road.Services.LibraryServices;
using SaveServices = Road.Services.SaveServices;

namespace Road.Systems
{
    [Watch(typeof(CropComponent))]
    class WetWatcherForCropHarvestingSystem : IReactiveSystem
    {
        public void OnAdded(World world, ImmutableArray<Entity> entities)
        {
            var save = SaveServices.GetOrCreateSave();
            var library = LibraryServices.GetRoadLibrary();
            if (save.Raining > 0)
            {
                foreach (var e in entities)
                {
                    e.SetWet(save.Time);
                }
            }
            else
            {
                if (save.HasTodo(library.Todo.WaterPlants))
                {
                    return; // Nothing matters because we are good to go
                }

                foreach (var e in entities)
                {
                    // Only one coroutine starts however many dry new crops arrive; it waits 5
                    // seconds before checking.
                    if (!e.HasWet() && e.GetCrop().DaysProcessed == 0)
                    {
                        // Do delay only once
                        world.RunCoroutine(CheckToAddWaterTodo(world, 5f));
                        break;
                    }
                }
            }
        }

        public void OnModified(World world, ImmutableArray<Entity> entities) { }

        public void OnRemoved(World world, ImmutableArray<Entity> entities)
        {
            var watered = world.GetEntitiesWith(typeof(CropComponent));
            WateringCan.CheckToCompleteWaterTodo(world, watered);
        }

        public static IEnumerator<Wait> CheckToAddWaterTodo(World world, float seconds)
        {
            yield return Wait.ForSeconds(seconds);
            CheckAndAddTodoToWater(world);
        }

        public static bool CheckAndAddTodoToWater(World world)
        {
            var save = SaveServices.GetOrCreateSave();
            var library = LibraryServices.GetRoadLibrary();

            // Check if raining or todo already exists
            if (save.Raining > 0 || save.HasTodo(library.Todo.WaterPlants))
            {
                return false;
            }

            var day = save.Time.Day;

            var plants = world.GetEntitiesWith(typeof(CropComponent));

            foreach (var e in plants)
            {
                if (ShouldAddTodoToWaterForEntity(e, day))
                {
                    ToDoServices.AddTodo(world, save, library.Todo.WaterPlants, true, false);
                    return true;
                }
            }

            return false;
        }
        private static bool ShouldAddTodoToWaterForEntity(Entity e, int day)
        {
            // Skip if plant is already wet or has interaction
            if (e.HasWet() || e.HasInteractOnButtonPress())
            {
                return false;
            }

            // Handle NPC crops
            if (e.HasIsNpcCrop())
            {
                e.TryFetchChild("Water")?.Activate();
                return false;
            }

            // Handle processing items
            var processedItem = e.TryGetProcessingItem();
            if (processedItem is { } processing)
            {
                var crop = e.GetCrop();
                var daysToProcess = day - crop.LastDayChecked;

                // Skip if it will be processed today
                if (!((crop.DaysProcessed + daysToProcess) * 3 < processing.Duration))
                {
                    return false;
                }
            }

            // Should add todo for this entity
            return true;
        }
    }
}
