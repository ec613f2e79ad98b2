/*
 * Has the crop-watering system check for and add a watering to-do, then deactivates the interacted
 * entity when one is given.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Murder.Interactions;
using Road.Systems;

namespace Road.Interactions;

public readonly struct OnDayStartAfterLeaveHouseInteraction : IInteraction
{
    public void Interact(World world, Entity interactor, Entity? interacted)
    {
        WetWatcherForCropHarvestingSystem.CheckAndAddTodoToWater(world);

        interacted?.Deactivate();
    }
}
