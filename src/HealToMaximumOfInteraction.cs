/*
 * On interaction, loads or creates the save and heals the player to Amount through
 * HealPlayerInstantly, doing nothing when saved Health already equals or exceeds Amount.
 */
using Bang;
using Bang.Entities;
using Road.Services;
using Bang.Components;
using Bang.Interactions;

namespace Road
{
    public readonly struct HealToMaximumOfInteraction : IInteraction
    {
        public readonly int Amount = 0;

        public HealToMaximumOfInteraction() { }
        public void Interact(World world, Entity interactor, Entity interacted)
        {
            var save = Road.Services.SaveServices.GetOrCreateSave();
            if (save.Health >= this.Amount)
            {
                return;
            }
            save.HealPlayerInstantly(world, this.Amount);
        }
    }
}
