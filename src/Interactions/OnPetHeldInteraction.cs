using Bang;
using Bang.Entities;
using Bang.Interactions;
using Murder.Services;
using Road.Services;

namespace Road.Interactions;

/// <summary>
/// This interaction is called whenever the player holds the pet.
/// </summary>
public readonly struct OnPetHeldInteraction : IInteraction
{
    public void Interact(World world, Entity interactor, Entity? interacted)
    {
        // This interaction should be a pet
        if (interacted is null)
            return;

        // Find its parent, which should have the PetIdComponent
        var pet = interacted.FindRootEntity();

        var save = SaveServices.GetOrCreateSave();
        // A root without a pet id shows no heart; the save lookup above does not depend on this.
        if (pet.TryGetPetId() is not { } petId)
            return;

        // The heart appears only when the save reports this pet as held today.
        if (save.PetWasHeldToday(petId.Id))
        {
            // Show a heart
            CoroutineServices.FireAfter(world, 0.75f, () =>
            {
                var heart = pet.TryFetchChild("Heart");
                heart?.Activate();

                heart?.PlaySpriteAnimation("1");
                heart?.SetDestroyOnAnimationComplete();
            });
        }
    }
}
