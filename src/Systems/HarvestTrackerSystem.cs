/*
 * Stamps harvestables with the time slot in which they became Empty and asks the harvest manager
 * to re-evaluate them. On add, an Empty entity keeps any Harvested timestamp it already has. On
 * modify and activate, it is always restamped, and RefreshMessage then goes to each
 * TimeSlotChangeTrackerComponent entity, which HarvestManagerSystem handles.
 */
using System.Collections.Immutable;
using Bang;
using Bang.Entities;
using Bang.Systems;
using Murder.Services;
using Road.Assets;
using Road.Components;
using Road.Services;

namespace Road.Systems;

[Watch(typeof(HarvestStateComponent), typeof(CanBeHarvestedComponent))]
[Filter(typeof(CanBeHarvestedComponent))]
public class HarvestTrackerSystem : IReactiveSystem
{
    public void OnAdded(World world, ImmutableArray<Entity> entities)
    {
        foreach (var e in entities)
            TrackEntity(e, true);
    }

    public void OnModified(World world, ImmutableArray<Entity> entities)
    {
        foreach (var e in entities)
            TrackEntity(e, false);

        var timeTrackers = world.GetEntitiesWith(typeof(TimeSlotChangeTrackerComponent));
        foreach (var tracker in timeTrackers)
        {
            tracker.SendRefreshMessage();
        }
    }

    public void OnRemoved(World world, ImmutableArray<Entity> entities)
    {
    }

    public void OnActivated(World world, ImmutableArray<Entity> entities)
    {
        foreach (var e in entities)
            TrackEntity(e, false);

        var timeTrackers = world.GetEntitiesWith(typeof(TimeSlotChangeTrackerComponent));
        foreach (var tracker in timeTrackers)
        {
            tracker.SendRefreshMessage();
        }
    }

    public void OnDeactivated(World world, ImmutableArray<Entity> entities)
    {
    }

    public void TrackEntity(Entity e, bool added)
    {
        // Entities without a HarvestState are ignored, and only the Empty state does anything.
        if (e.TryGetHarvestState()?.State is not {} state)
            return;

        if (state == HarvestState.Empty)
        {
            // The child named "effects" is switched off while the entity is empty.
            Entity? effects = e.TryFetchChild("effects");
            if (effects is not null)
                effects.Deactivate();

            // A freshly added entity keeps its existing timestamp, so growth continues from it;
            // otherwise the slot is set to now, which restarts the growth count.
            if (added && e.HasHarvested())
                return;
        
            RoadSaveData save = SaveServices.GetOrCreateSave();
            e.SetHarvested(save.TimeInSlots);
        }
    }
}
