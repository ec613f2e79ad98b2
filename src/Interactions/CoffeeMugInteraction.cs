/*
 * Restores the player's health by healing the "Health" child by its full maximum, then removes the
 * coffee mug item from the save.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Road.Assets;
using Road.Components;
using Road.Services;

namespace Road.Interactions;

public readonly struct CoffeeMugInteraction : IInteraction
{
    public CoffeeMugInteraction() { }

    public void Interact(World world, Entity interactor, Entity? interacted)
    {
        if (world.GetUniqueEntityPlayer().TryFetchChild("Health") is Entity player)
        {
            if (player.TryGetHealth() is HealthComponent health)
            {
                player.SetHealth(health.Heal(health.MaxHealth));
            }
        }

        var save = SaveServices.GetOrCreateSave();
        var library = LibraryServices.GetRoadLibrary();
        // The mug is removed even when no Health child or HealthComponent was found.
        save.RemoveItem(world, library.CoffeeMug);
    }
}
