/*
 * Marks a building as unlocked in the save and may announce it with a map-style prompt. Interact
 * ignores both entities and passes its configured Id and Flags to the static Unlock.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Road.Assets;
using Road.Components.Objects;
using Road.Core;
using Road.Services;

namespace Road.Interactions;

public readonly struct UnlockBuildingInteraction : IInteraction
{
    public readonly BuildingId Id = BuildingId.None;
    public readonly UnlockBuildingFlags Flags = UnlockBuildingFlags.None;

    public UnlockBuildingInteraction() { }

    public void Interact(World world, Entity a, Entity __)
    {
        Unlock(world, Id, Flags);
    }

    public static void Unlock(World world, BuildingId id, UnlockBuildingFlags flags)
    {
        // Unlock a building in the map
        var save = SaveServices.GetOrCreateSave();

        // The result of UnlockMapBuilding decides whether a prompt can be shown.
        var added = save.UnlockMapBuilding(id);
        
        // Show a prompt about it
        var library = LibraryServices.GetUiSkin();
        // The save is updated regardless of these conditions. A prompt needs all three: the unlock
        // call returned true, the map is unlocked in the blackboard, and ShowPrompt is set.
        if (added && save.GameplayBlackboard.UnlockedMap && flags.HasFlag(UnlockBuildingFlags.ShowPrompt))
        {
            // A building with no info entry is unlocked without any prompt.
            if (LibraryServices.TryGetBuildingInfo(id) is {} info)
            {
                UiServices.ShowMessagePrompt(world, new(MessageStyle.Map,
                    new Core.CustomInfoUnlocked(library.MapUi.BuildingIcon, info.Name, MessageStyle.Map)));

            }
        }
    }
}
