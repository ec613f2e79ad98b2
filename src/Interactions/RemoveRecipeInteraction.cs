using Bang;
using Bang.Entities;
using Bang.Interactions;

using Murder.Attributes;
using Murder.Diagnostics;

using Road.Assets;
using Road.Assets.Inventory;
using Road.Services;

namespace Road.Interactions;

/// <summary>
/// Removes a recipe from the local save, and only when there is an interacted entity.
/// </summary>
public readonly struct RemoveRecipeInteraction : IInteraction
{
    [GameAssetId<CraftingRecipeAsset>]
    public readonly Guid Recipe;

    public void Interact(World world, Entity interactor, Entity? interacted)
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();

        // For now we'll leave this to modulate affecting only the owner due to replication
        // issues.
        if (interacted is not null)
        {
            save.RemoveRecipe(Recipe);
        }
    }
}
