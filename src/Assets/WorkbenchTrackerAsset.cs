/*
 * Holds the authored workbenches and the crafting recipes each one offers. It answers three
 * lookups: a workbench by id, the recipe that produces an item, and the workbench where a recipe
 * is built. A single Initialize pass fills all three dictionaries, resolving each recipe Guid to
 * its CraftingRecipeAsset to read the output items. That pass runs whenever the dictionary a
 * lookup needs is null. OnModified nulls all three, and TryGetWhereToBuildRecipe passes its result
 * on to TryGetInfo.
 */
using Bang;
using Murder;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Core;
using Murder.Diagnostics;
using Murder.Save;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Assets.Inventory;
using Road.Core;
using Road.Core.Inventory;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;

namespace Road.Assets
{
    public readonly struct RecipeWorkbenchInfo
    {
        [GameAssetId<CraftingRecipeAsset>]
        public readonly Guid Guid = Guid.Empty;

        public RecipeWorkbenchInfo() {}
        public RecipeWorkbenchInfo(Guid guid) { Guid = guid; }
    }

    /// <summary>
    /// A parameterless construction gives the Workbench id, empty name and icon, and no recipes.
    /// </summary>
    public readonly struct WorkbenchInfo
    {
        public readonly WorkbenchId Id = WorkbenchId.Workbench;
        public readonly LocalizedString WorkbenchName = new();
        public readonly Portrait SmallIcon = new();

        [GameAssetId<CraftingRecipeAsset>]
        public readonly ImmutableArray<RecipeWorkbenchInfo> Recipes = ImmutableArray<RecipeWorkbenchInfo>.Empty;

        public WorkbenchInfo() {}
    }

    public class WorkbenchTrackerAsset : GameAsset
    {
        public readonly ImmutableArray<WorkbenchInfo> Workbenches = ImmutableArray<WorkbenchInfo>.Empty;

        /// <summary>
        /// These three dictionaries are filled together by Initialize and cleared together by
        /// OnModified.
        /// </summary>
        private Dictionary<WorkbenchId, WorkbenchInfo>? _cache = null;
        private Dictionary<Guid, Guid>? _itemToRecipe = null;
        private Dictionary<Guid, WorkbenchId>? _recipeToWorkbench = null;

        public override char Icon => '\uF568';
        public override Vector4 EditorColor => new Vector4(0.23f, 0.9f, 0.4f, 1);

        public override string EditorFolder => "#\uF568Trackers";

        public WorkbenchInfo? TryGetInfo(WorkbenchId id)
        {
            if (_cache is null)
            {
                Initialize();
            }

            if (!_cache.TryGetValue(id, out var result))
            {
                return null;
            }

            return result;
        }

        public Guid? TryGetRecipeForItem(Guid item)
        {
            if (_itemToRecipe is null)
            {
                Initialize();
            }

            if (!_itemToRecipe.TryGetValue(item, out var recipe))
            {
                return null;
            }

            return recipe;
        }

        public WorkbenchInfo? TryGetWhereToBuildRecipe(Guid recipe)
        {
            if (_recipeToWorkbench is null)
            {
                Initialize();
            }

            if (!_recipeToWorkbench.TryGetValue(recipe, out var workbench))
            {
                return null;
            }

            // The workbench id comes from the same pass that filled _cache, so the second lookup
            // uses the same data.
            return TryGetInfo(workbench);
        }

        [MemberNotNull(nameof(_cache), nameof(_itemToRecipe), nameof(_recipeToWorkbench))]
        private void Initialize()
        {
            // Each call allocates fresh dictionaries, so a rebuild never keeps entries from an
            // earlier version of Workbenches.
            _cache = new();
            _itemToRecipe = new();
            _recipeToWorkbench = new();

            foreach (var info in Workbenches)
            {
                // If an id is repeated, the warning is logged, the later info replaces the earlier
                // one, and the recipes of both entries still map to that id.
                if (_cache.ContainsKey(info.Id))
                {
                    GameLogger.Warning($"{info.Id} present twice in dictionary for workbenches!");
                }
                _cache[info.Id] = info;

                foreach (var recipe in info.Recipes)
                {
                    var asset = Game.Data.TryGetAsset<CraftingRecipeAsset>(recipe.Guid);
                    // A recipe Guid that does not resolve to a CraftingRecipeAsset is skipped and
                    // appears in neither recipe map.
                    if (asset is CraftingRecipeAsset recipeAsset)
                    {
                        // If several workbenches list the same recipe, it maps to the last one
                        // processed.
                        _recipeToWorkbench[recipe.Guid] = info.Id;

                        // A recipe with no output items adds nothing to the item map, but it still
                        // records where it is built.
                        if (recipeAsset.Output.Items is ImmutableArray<ItemStack> items && items.Length > 0)
                        {
                            foreach (var item in items)
                            {
                                // An item produced by several recipes maps to the last recipe
                                // processed.
                                _itemToRecipe[item.Item.Guid] = recipe.Guid;
                            }
                        }
                    }
                }
            }
        }

        protected override void OnModified()
        {
            // Nulling all three dictionaries makes the next lookup rebuild them from Workbenches
            // and the current recipe assets.
            _cache = null;
            _itemToRecipe = null;
            _recipeToWorkbench = null;
        }
    }
}
