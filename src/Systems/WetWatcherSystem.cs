using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder.Core.Geometry;
using Road.Assets;
using Road.Components;
using Road.Components.Harvest;
using Road.Messages;
using Road.Services;
using System.Collections.Immutable;

namespace Road.Systems
{
    [Filter(typeof(TimeSlotChangeTrackerComponent))]
    [Messager(typeof(OnTimeSlotChangeMessage), typeof(OnRainStartMessage))]
    [Requires(typeof(CropHarvestManagerSystem))]
    class WetWatcherSystem : IStartupSystem, IMessagerSystem
    {
        public void Start(Context context)
        {
            var entities = context.World.GetEntitiesWith(typeof(CropComponent));
            CheckEntities(context.World, entities);
        }

        public void OnMessage(World world, Entity entity, IMessage a)
        {
            var entities = world.GetEntitiesWith(typeof(CropComponent));
            CheckEntities(world, entities);
        }

        private static void CheckEntities(World world, ImmutableArray<Entity> entities)
        {
            var save = SaveServices.GetOrCreateSave();

            if (save.Raining > 0)
            {
                // Everything gets wet.
                foreach (var e in entities)
                {
                    // Crops that are already wet get the current time again, which counts as a
                    // modification for WetSystem.
                    e.SetWet(save.Time);
                }


                var roadLibrary = LibraryServices.GetRoadLibrary();
                ToDoServices.CompleteTodo(world, roadLibrary.Todo.WaterPlants, false, true);

                // Returning here skips the drying check, so no crop dries while it is raining.
                return;
            }

            int day = save.Time.Day;
            foreach (var e in entities)
            {
                CheckEntity(e, day);
            }

            
        }

        private static void CheckEntity(Entity e, int day)
        {
            WetComponent? cropComponent = e.TryGetWet();
            if (cropComponent is not WetComponent cropComponentValue)
                return;

            // Strictly earlier day: a crop wetted on day 5 dries once the day is 6, which triggers
            // WetSystem's OnRemoved.
            if (cropComponentValue.PlacedTime.Day < day)
            {
                e.RemoveWet();
            }
        }
    }
}
