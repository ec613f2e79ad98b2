using Bang;
using Bang.Entities;
using Bang.Interactions;
using Murder.Assets;
using Murder.Diagnostics;
using Road.Assets;
using Road.Assets.Inventory;
using Road.Components;
using Road.Core;
using Road.Core.Inventory;
using Road.Services;
using System.Collections.Immutable;
using System.Numerics;

namespace Road.Interactions
{
    public partial class GemsCraftingStateMachine
    {
        /// <summary>
        /// Starts the chosen recipe at the station (its ingredients are already spent): an
        /// immediate recipe completes now and the station goes back to idle; an automatic one turns
        /// the station into the processing prefab until its time is up. Items drop the same way as
        /// from the crafting UI's workbenches.
        /// </summary>
        private void ChooseRecipe(World world, Entity interactor, Entity workbench, CraftingRecipeAsset recipe)
        {
            RoadSaveData save = SaveServices.GetOrCreateSave();
            save.MakeRecipe(recipe.Guid);

            CraftingInfo outputInfo = recipe.Output.Info;
            switch (outputInfo.Kind)
            {
                case CraftingOutputKind.Immediate:
                    CompleteRecipeInteraction.Complete(world, interactor, workbench, recipe.Guid, _idlePrefab.Guid);
                    break;

                case CraftingOutputKind.Automatic when _automaticProcessingPrefab.TryAsset is PrefabAsset automatic:
                    automatic.Replace(
                        world,
                        workbench,
                        new ProcessingItemComponent(
                            recipe.Output.Items ?? ImmutableArray<ItemStack>.Empty,
                            save.TimeInSlots,
                            outputInfo.GetProcessingTimeInSlots(),
                            recipe.Output.WaitForInteractionProperties,
                            _idlePrefab,
                            new Vector2(0, 2),
                            outputInfo.Experience ?? new ExperienceInfo(),
                            recipe.Output.AddInteractionOnComplete),
                        new InteractiveComponent<ItemProcessingCompleteInteraction>());
                    break;

                default:
                    GameLogger.Warning("Asset of workbench not set!");
                    break;
            }
        }
    }
}
