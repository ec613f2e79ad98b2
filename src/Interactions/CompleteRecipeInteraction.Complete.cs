using Bang;
using Bang.Entities;
using Murder;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Assets.Inventory;
using Road.Core.Inventory;
using Road.Services;
using System.Collections.Immutable;

namespace Road.Interactions;

public readonly partial struct CompleteRecipeInteraction
{
    /// <summary>
    /// Finishes the recipe at the workbench: its output items drop towards the interactor, the
    /// recipe is learned (with its prompt) and the workbench stops crafting, replaced by
    /// <paramref name="replaceEntity"/> when given.
    /// </summary>
    internal static void Complete(World world, Entity interactor, Entity workbench, Guid recipe, Guid? replaceEntity = null)
    {
        if (Game.Data.TryGetAsset<CraftingRecipeAsset>(recipe) is CraftingRecipeAsset asset &&
            asset.Output.Items is ImmutableArray<ItemStack> items && !items.IsDefaultOrEmpty)
        {
            CoroutineServices.RunCoroutine(world, DropAll(world, workbench, interactor.GetGlobalPosition(), items));
        }

        LearnRecipeAndShowMessage(world, recipe, triggerInteractions: true);
        StopCraftingForWorkbench(world, interactor, workbench, isStopping: false, replaceEntity);
    }

    /// <summary>
    /// Learns the recipes that this one unlocks and, when asked, runs its on-complete interaction
    /// with the player as interactor.
    /// </summary>
    private static bool CompleteCrafting(CraftingRecipeAsset recipe, World world, bool triggerInteractions)
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        foreach (AssetRef<CraftingRecipeAsset> unlock in recipe.Output.UnlockRecipes ?? [])
        {
            save.LearnRecipe(unlock.Guid);
        }

        if (triggerInteractions && world.TryGetUniqueEntityPlayer() is Entity player)
        {
            recipe.Output.AddInteractionOnComplete?.Interact(world, player, null);
        }

        return true;
    }
}
