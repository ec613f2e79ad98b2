/*
 * Destroys plant tiles left over from an earlier day. The check runs once at startup and again on
 * every time-slot change message. Tiles placed on the current day survive.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder.Components;
using Road.Components;
using Road.Components.Harvest;
using Road.Messages;
using Road.Services;
using System.Collections.Immutable;

namespace Road.Systems
{
    [Filter(typeof(TimeSlotChangeTrackerComponent))]
    [Messager(typeof(OnTimeSlotChangeMessage))]
    public class PlantTileWatcherSystem : IStartupSystem, IMessagerSystem
    {
        public void Start(Context context)
        {
            CheckEntities(context.World.GetEntitiesWith(typeof(IsPlantTileComponent)));
        }

        /// <summary>
        /// The message and the entity that received it are ignored; every plant tile in the world
        /// is checked again.
        /// </summary>
        public void OnMessage(World world, Entity entity, IMessage message)
        {
            CheckEntities(world.GetEntitiesWith(typeof(IsPlantTileComponent)));
        }

        private static void CheckEntities(ImmutableArray<Entity> entities)
        {
            // The current day is read once per pass and shared by all tiles.
            int day = SaveServices.GetOrCreateSave().Time.Day;
            foreach (var e in entities)
            {
                CheckEntity(e, day);
            }
        }

        private static void CheckEntity(Entity e, int day)
        {
            var isPlantTile = e.GetIsPlantTile();
            // Strictly less than: a tile placed on day 3 is destroyed once the day is 4, but stays
            // for the rest of day 3.
            if (isPlantTile.PlacedDay < day)
            {
                e.Destroy();
            }
        }
    }
}
