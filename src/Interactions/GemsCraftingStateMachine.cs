/*
 * A crafting-station state machine that waits for an interaction and then runs a menu loop. The
 * menu offers a small randomized set of tracker recipes and crafts the chosen one with materials
 * from the linked chests. Control alternates between WaitForInteraction and Open, and cancelling
 * the menu sends it back to waiting. Open builds _chestInfo before calling Initialize or
 * RefreshAvaibility, because both read it to decide whether each recipe can be completed. _recipes
 * and _menuInfo are shared by the loop and those methods and are kept the same length. Open pushes
 * a UI scenario, sets a custom draw and unfolds UI panels, then undoes each of these after the
 * loop.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Bang;
using Bang.StateMachines;
using Bang.Systems;
using Murder;
using Murder.Attributes;
using Murder.Core.Graphics;
using Murder.Core.Input;
using Murder.Messages;
using Murder.Utilities;
using Road.Services;
using Bang.Entities;
using Murder.Utilities.Attributes;
using Bang.Interactions;
using Murder.Diagnostics;
using Murder.Core;
using Murder.Services;
using Road.Assets.Inventory;
using Road.Core;
using Road.Interactions;
using Road.Interactions.Ui;
using Road.Assets;
using Murder.Assets;

namespace Road.Interactions
{
    [EventMessages("open", "close", "crafting-start", "crafting-loop", "crafting-ready", "auto-processing-start", "auto-processing-loop")]
    public partial class GemsCraftingStateMachine : StateMachine
    {
        [Serialize]
        private readonly AssetRef<PrefabAsset> _idlePrefab;

        [Serialize]
        private readonly AssetRef<PrefabAsset> _automaticProcessingPrefab;

        /// <summary>
        /// The current offer pairs each recipe guid with whether the linked chests can pay for it.
        /// An empty array means no offer has been built yet, so the next Open calls Initialize.
        /// </summary>
        [Serialize]
        [HideInEditor]
        private ImmutableArray<RecipeInfo> _recipes = ImmutableArray<RecipeInfo>.Empty;
        /// <summary>
        /// These hold the unscaled times of the latest open and cancel. _close stays at
        /// float.MaxValue while the menu is up.
        /// </summary>
        private float _open = 0;
        private float _close = float.MaxValue;

        [Serialize]
        private readonly LocalizedString _stationName = new();
        [Serialize]
        private readonly LocalizedString _description = new();
        [Serialize]
        private readonly Portrait _icon = new();

        /// <summary>
        /// Selection state that VerticalMenu reads and updates each frame; it is rebuilt or resized
        /// whenever _recipes changes length.
        /// </summary>
        private MenuInfo _menuInfo = new();
        /// <summary>
        /// Rebuilt on every Open from the currently linked chests; both the requirement checks and
        /// SpendRecipe go through it.
        /// </summary>
        private ItemServices.InventoryInformation _chestInfo;

        public GemsCraftingStateMachine()
        {
            // The machine starts idle, waiting for an interaction.
            State(WaitForInteraction);
        }
        
        public IEnumerator<Wait> WaitForInteraction()
        {
            // At start we wait for the interaction.
            yield return Wait.ForMessage<InteractMessage>();
            yield return GoTo(Open);
        }
        
        public IEnumerator<Wait> Open()
        {
            Entity? player = World.TryGetUniqueEntityPlayer();
            // With no player present, the machine waits one frame and returns to idle instead of
            // opening the menu.
            if (player is null)
            {
                yield return Wait.NextFrame;
                yield return GoTo(WaitForInteraction);
                yield break;
            }

            (int[] linkedChests, Guid[] guids) = CraftingUiInteraction.FetchAdditionalLinkedChests(World, Entity);
            _chestInfo = new ItemServices.InventoryInformation(World)
            {
                LinkedChests = linkedChests,
                LinkedChestsGuid = guids,
            };
            // The first open builds the offer. Later opens keep the same recipes and only
            // recompute CanComplete, because chest contents may have changed since then.
            if (_recipes.Length == 0)
                Initialize();
            else
                RefreshAvaibility();

            player.RemoveVelocity();

            _open = Game.NowUnscaled;
            _close = float.MaxValue;

            SaveServices.GetOrCreateSave();
            
            var sound = LibraryServices.GetUiSoundDatabase();
            
            Entity.SendAnimationEventMessage("open");
            SaveServices.PushScenario(GameUiState.Crafting);
            Entity.SetCustomDraw(Draw);

            // The player freeze lasts until this state finishes, which covers the whole menu loop
            // and teardown.
            using var _ = new FreezeForCutscene(World, FreezeForCutsceneFlags.StopPlayer);
            
            UiServices.UnfoldBuffs(World);
            UiServices.UnfoldTodo(World);
            
            while(true) 
            {
                // VerticalMenu returns true only when the current selection is confirmed.
                if (Game.Input.VerticalMenu(ref _menuInfo))
                {
                    // TryGet keeps an out-of-range selection, such as one on an emptied list, from
                    // throwing.
                    if (_recipes.TryGet(_menuInfo.Selection) is RecipeInfo recipeInfo
                        && Game.Data.TryGetAsset<CraftingRecipeAsset>(recipeInfo.Guid) is CraftingRecipeAsset recipe)
                    {
                        if (recipeInfo.CanComplete)
                        {
                            Entity.SendAnimationEventMessage("select");
                            ItemServices.SpendRecipe(World, recipe, _chestInfo);
                            // The gemless recipe in slot 0 is rerolled instead of removed. After spending it, Initialize
                            // builds a new shuffled list and resets the menu.
                            if (_menuInfo.Selection == 0 && recipe.Output.Gems is null)
                            {
                                Initialize();
                            }
                            else
                            {
                                // Any other recipe is crafted, then removed from the offer, and the
                                // cursor goes back to the top of the shorter list.
                                ChooseRecipe(World, player, Entity, recipe);
                                _recipes = _recipes.RemoveAt(_menuInfo.Selection);
                                // Spending consumed materials, so the remaining recipes must be
                                // rechecked.
                                RefreshAvaibility();
                                _menuInfo.Resize(_recipes.Length);
                                _menuInfo.Select(0);
                            }
                            
                        }
                        else
                        {
                            // A recipe the chests cannot pay for only plays the error sound, and
                            // the menu stays open.
                            sound.OnError.Play();
                        }
                    }
                }

                // On cancel, the close time is recorded and a short wait runs before the teardown
                // below.
                if (_menuInfo.Canceled)
                {
                    _close = Game.NowUnscaled;
                    yield return Wait.ForSeconds(0.1f);
                    break;
                }
                else
                {
                    yield return Wait.NextFrame;
                }
            }
            
            // Teardown mirrors the setup: close animation, fold the panels, pop the scenario and
            // drop the custom draw.
            Entity.SendAnimationEventMessage("close");
            

            UiServices.FoldTodo(World);
            UiServices.FoldBuffs(World, false);
            
            SaveServices.PopScenario(GameUiState.Crafting);

            Entity.RemoveCustomDraw();

            yield return GoTo(WaitForInteraction);
        }
        
        /// <summary>
        /// Rebuilds _recipes in the same order with the same guids, recomputing only CanComplete
        /// against the current _chestInfo.
        /// </summary>
        public void RefreshAvaibility()
        {
            SaveServices.GetOrCreateSave();

            var recipes = ImmutableArray.CreateBuilder<RecipeInfo>();
            for (int i = 0; i < _recipes.Length; ++i)
            {
                RecipeInfo info = _recipes[i];
                var recipe = Game.Data.GetAsset<CraftingRecipeAsset>(info.Guid);
                bool hasRequirements = ItemServices.HasRequirements(recipe, _chestInfo);

                recipes.Add(new(info.Guid, hasRequirements));
            }

            _recipes = recipes.ToImmutable();
        }
        
        /// <summary>
        /// Builds a fresh offer. Example: the tracker returns six recipes with the gemless one at
        /// position 2, so index becomes [0,1,3,4,5,0] and j=5. The first five entries are shuffled,
        /// and the offer is the gemless recipe followed by three of them.
        /// </summary>
        private void Initialize()
        {
            var linkedChestRecipes = new List<AssetRef<CraftingRecipeAsset>>();
            
            CraftingUiInteraction.FetchRecipesFromTracker(WorkbenchId.Bioreactor, ref linkedChestRecipes);

            // Fetch a maximum of 3 recipes from the linked chest and 1 recipe without gems.
            int[] index = new int[linkedChestRecipes.Count];
            // j counts the gem recipes written into index.
            int j = 0;
            
            // When several gemless recipes exist, the loop overwrites this each time, so only the
            // last one is offered.
            int recipeWithoutSpecificGems = -1;
            for (int i = 0; i < linkedChestRecipes.Count; ++i)
            {
                var recipe = linkedChestRecipes[i].TryAsset;
                if (recipe is not null)
                {
                    if (recipe.Output.Gems is null)
                    {
                        // Recipe doesn't have a "selected gem color".
                        recipeWithoutSpecificGems = i;
                    }
                    else
                    {
                        index[j++] = i;
                    }
                }
            }

            // Slicing to j keeps the unused zero slots at the end of index out of the shuffle.
            var selected = index.AsSpan().Slice(0, j);
            Game.Random.Shuffle<int>(selected);

            SaveServices.GetOrCreateSave();
            

            var recipes = ImmutableArray.CreateBuilder<RecipeInfo>();
            // The gemless recipe is added first so it lands at slot 0, which is what Open checks
            // before rerolling.
            if (recipeWithoutSpecificGems != -1)
            {
                recipes.Add(GetInfo(linkedChestRecipes[recipeWithoutSpecificGems]));
            }

            const int maxRecipesPerAttempt = 3;
            for (int i = 0; i < maxRecipesPerAttempt && i < selected.Length; i++)
            {
                int sel = selected[i];
                recipes.Add(GetInfo(linkedChestRecipes[sel]));
            }

            _recipes = recipes.ToImmutable();
            // A new MenuInfo sized to the offer replaces the old one, so the cursor starts fresh.
            _menuInfo = MenuServices.CreateMenuInfo(_recipes.Length);

            RecipeInfo GetInfo(AssetRef<CraftingRecipeAsset> @ref)
            {
                var recipe = @ref.Asset;
                bool hasRequirements = ItemServices.HasRequirements(recipe, _chestInfo);
                return new RecipeInfo(recipe.Guid, hasRequirements);
            }
        }
    }
}
