/*
 * Adds or removes one cosmetic in the current save, with the direction chosen by Kind. The
 * interactor and interacted entities are not used.
 */
using Bang.Entities;
using Bang.Interactions;
using Road.Core;
using Road.Services;

namespace Road.Interactions;

public readonly struct ApplyCosmeticInteraction : IInteraction
{
    public readonly Cosmetic Cosmetic = Cosmetic.None;

    public readonly ApplyCosmeticKind Kind = ApplyCosmeticKind.Use;

    public ApplyCosmeticInteraction()
    {
    }

    public void Interact(Bang.World world, Entity interactor, Entity interacted)
    {
        // The None default means no cosmetic is configured, so the save is left untouched.
        if (Cosmetic == Cosmetic.None)
        {
            return;
        }

        var save = SaveServices.GetOrCreateSave();
        if (Kind == ApplyCosmeticKind.Use)
        {
            save.AddCosmetic(Cosmetic, world);
        }
        else
        {
            save.RemoveCosmetic(Cosmetic, world);
        }
    }
}
