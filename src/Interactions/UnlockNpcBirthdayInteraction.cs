/*
 * Unlocks birthdays in the save, either for one chosen NPC or for all of them.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Road.Core;
using Road.Services;

namespace Road.Interactions;

public readonly struct UnlockNpcBirthdayInteraction : IInteraction
{
    public readonly NpcId? OnlyForNpc = null;
    public UnlockNpcBirthdayInteraction() { }

    public void Interact(World world, Entity interactor, Entity interacted)
    {
        var save = SaveServices.GetOrCreateSave();
        // Leaving OnlyForNpc null unlocks every birthday, not none.
        if (OnlyForNpc is {} id)
        {
            save.UnlockBirthday(OnlyForNpc.Value);
        }
        else
        {
            save.UnlockBirthdays();
        }
    }
}
