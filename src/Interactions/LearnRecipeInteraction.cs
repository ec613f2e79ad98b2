/*
 * Teaches every listed recipe through the save and, when the Notify flag is set, shows a
 * book-style prompt listing them.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Murder.Attributes;
using Murder.Utilities;
using Road.Assets;
using Road.Assets.Inventory;
using Road.Core;
using Road.Services;
using System.Collections.Immutable;
using System.Linq;

namespace Road.Interactions;

public readonly struct LearnRecipeInteraction : IInteraction
{
    [GameAssetId<CraftingRecipeAsset>]
    public readonly ImmutableArray<Guid> Recipes = ImmutableArray<Guid>.Empty;

    public readonly LearnRecipeFlags Flags = LearnRecipeFlags.None;

    public LearnRecipeInteraction() { }

    public void Interact(World world, Entity interactor, Entity interacted)
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();

        foreach (var recipe in Recipes)
        {
            save.LearnRecipe(recipe);
        }

        // The prompt always uses the singular title and the one-recipe flavor text, whatever the
        // number of recipes. An empty list teaches nothing, yet with Notify set it still shows the
        // prompt.
        if (Flags.HasFlag(LearnRecipeFlags.Notify))
        {
            UiServices.ShowMessagePrompt(world, new(
                RoadGame.Resources.Items.RecipeUnlockedSingular,
                RoadGame.Resources.Items.YouLearnedOneRecipe,
                MessageStyle.Book,
                    Recipes.Select(g => new AssetRef<CraftingRecipeAsset>(g)).ToArray().ToImmutableArray()));
        }
    }
}
