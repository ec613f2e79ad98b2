using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Road.Assets;
using Road.Components;
using Road.Services;

namespace Road.Systems;

/// <summary>
/// System responsible for converting the temporary inventory and player status into a permanent one
/// </summary>
[Filter(ContextAccessorFilter.None)]
public class OverrideStatusAndInventorySystem : IStartupSystem
{
    #region Lifecycle
    public void Start(Context context)
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        // Buffs are switched before inventory, then the sword is added on top.
        save.SwitchToTemporaryBuffs(context.World, false);
        save.SwitchToTemporaryInventory(context.World, false);

        RoadLibraryAsset library = LibraryServices.GetRoadLibrary();

        Entity? player = context.World.TryGetUniqueEntityPlayer();
        if(player is not null)
        {
            // Assert that the Sword is in the inventory.
            ItemServices.AddItemToInventoryAndNotNotify(context.World, player, library.Sword);
        }
    }
    #endregion
}
