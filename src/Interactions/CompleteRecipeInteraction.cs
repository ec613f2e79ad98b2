/*
 * Finishes crafting recipes and break activities, and cleans up a workbench once crafting ends.
 * LearnRecipeAndShowMessage looks up the guid first as a BreakActivityAsset and then as a
 * CraftingRecipeAsset. A match on the first goes to the break-activity unlock path, and a match on
 * the second goes to CompleteCrafting. The break-activity path writes its unlocks into the save
 * and shows a single message prompt for the first kind of effect that matches.
 * StopCraftingForWorkbench returns stored items through the DropAll coroutine, records the recipe
 * to ignore on completion, and swaps the workbench for a prefab.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;
using Murder;
using Murder.Services;
using System.Collections.Immutable;
using Murder.Core;
using Murder.Diagnostics;
using Murder.Utilities;
using Murder.Attributes;
using Road.Assets.Inventory;
using Road.Core.Inventory;
using Murder.Components;
using Bang.Components;
using Murder.Utilities.Attributes;
using Road.Services;
using Road.Components;
using System.Collections.Generic;
using System.Linq;
using Murder.Assets;
using System.Numerics;
using Murder.Core.Geometry;
using Road.Assets;
using Road.Core;

namespace Road.Interactions;

[RuntimeOnly]
[PersistOnSave]
[Requires(typeof(CraftingItemsComponent))]
public readonly partial struct CompleteRecipeInteraction : IInteraction
{
    /// <summary>
    /// Recipe guid that Interact hands to the completion routine; it stays Guid.Empty unless the
    /// constructor sets it.
    /// </summary>
    [Serialize]
    private readonly Guid _recipe = Guid.Empty;

    public CompleteRecipeInteraction(Guid recipe)
    {
        _recipe = recipe;
    }
    
    /// <summary>
    /// Break activities are checked before crafting recipes, so a guid that resolves as a break
    /// activity never reaches CompleteCrafting. The method returns false when the guid matches
    /// neither asset type, and triggerInteractions is only passed on to the crafting path.
    /// </summary>
    internal static bool LearnRecipeAndShowMessage(World world, Guid guid, bool triggerInteractions)
    {
        if (Game.Data.TryGetAsset<BreakActivityAsset>(guid) is BreakActivityAsset activity)
        {
            return ShowAndUnlockRecipePrompt(activity, world);
        }

        if (Game.Data.TryGetAsset<CraftingRecipeAsset>(guid) is CraftingRecipeAsset recipe)
        {
            return CompleteCrafting(recipe, world, triggerInteractions);
        }

        return false;
    }

    /// <summary>
    /// Returns true in every case, even when the activity has no PlayerEffect. The unlocks of break
    /// activities and recipes are written to the save, but at most one prompt is shown: recipes
    /// take priority over calendar events, which take priority over custom info, which takes
    /// priority over buffs.
    /// </summary>
    private static bool ShowAndUnlockRecipePrompt(BreakActivityAsset activity, World world)
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();

        // Break activities always unlock a recipe.
        save.MakeRecipe(activity.Guid);

        if (activity.Effect is PlayerEffect playerEffect)
        {
            if (playerEffect.UnlockBreakActivities is ImmutableArray<Guid> breakActivitiesToUnlock)
            {
                foreach (var breakActivityToUnlock in breakActivitiesToUnlock)
                {
                    save.UnlockBreakActivity(breakActivityToUnlock);
                }
            }
            if (playerEffect.UnlockRecipes is ImmutableArray<Guid> unlockedRecipes)
            {
                if (playerEffect.UnlockRecipes.Value.Length > 0)
                {
                    RoadLibraryAsset library = LibraryServices.GetRoadLibrary();
                    ToDoServices.CompleteTodo(world, library.Todo.LearnManual);
                }
                
                foreach (var unlockedRecipe in unlockedRecipes)
                {
                    save.LearnRecipe(unlockedRecipe);
                }

                LocalizedString message;
                string flavor;
                int count = playerEffect.UnlockRecipes.Value.Length;
                // Two or more recipes select the plural text; for example, three recipes give the
                // plural title and a flavor line with 3 formatted into it. One or zero recipes use
                // the singular strings.
                if (count > 1)
                {
                    message = RoadGame.Resources.Items.RecipesUnlockedPlural;
                    flavor = StringHelper.FormatSafe(RoadGame.Resources.Items.YouLearnedXRecipes, count);
                }
                else
                {
                    message = RoadGame.Resources.Items.RecipeUnlockedSingular;
                    flavor = RoadGame.Resources.Items.YouLearnedOneRecipe;
                }

                // Show message
                UiServices.ShowMessagePrompt(world, new(
                    message,
                    flavor,
                    MessageStyle.Book,
                        playerEffect.UnlockRecipes.Value.Select(guid => new AssetRef<CraftingRecipeAsset>(guid)).ToArray().ToImmutableArray()));
            }
            else if (playerEffect.UnlockCalendarEvents is CalendarEventUnlockedInfo newEvent)
            {
                // Calendar and custom unlocks pass only a style and the info object to the prompt,
                // with no separate title or flavor text.
                UiServices.ShowMessagePrompt(world, new(
                    MessageStyle.Calendar,
                    newEvent));
            }
            else if (playerEffect.UnlockedCustom is CustomInfoUnlocked customInfo)
            {
                UiServices.ShowMessagePrompt(world, new(
                    customInfo.Style,
                    customInfo));
            }
            else if (playerEffect.AddBuffs is ImmutableArray<Guid>)
            {
                // Show the buffs unlocked in prompt.
                UiServices.ShowMessagePrompt(world, new(
                    RoadGame.Resources.Items.YouAcquiredKnowledge,
                    MessageStyle.Book,
                    playerEffect.AddBuffs.Value
                ));
            }
        }

        return true;
    }

    /// <summary>
    /// Returns true only when a replacement prefab was found and applied. It returns false when the
    /// workbench has no crafting items or no valid prefab guid. isStopping marks a cancelled craft,
    /// which returns the items and skips the ignore record. A replaceEntity guid overrides the
    /// component's ReplacePrefabOnComplete.
    /// </summary>
    internal static bool StopCraftingForWorkbench(World world, Entity interactor, Entity workbench, bool isStopping, Guid? replaceEntity = null)
    {
        // Get a list of the items, then drop all of them around the player.
        if (workbench.TryGetCraftingItems() is not CraftingItemsComponent currentItems)
        {
            return false;
        }

        RoadSaveData save = SaveServices.GetOrCreateSave();

        // Items are also returned on a normal completion when ReturnOnComplete is set. They drop
        // toward the interactor's global position through a coroutine, so they appear over later
        // frames rather than at once.
        if (isStopping || currentItems.ReturnOnComplete)
        {
            // Return the items to the player in case it's cancelled early.
            CoroutineServices.RunCoroutine(world, DropAll(world, workbench, interactor.GetGlobalPosition(), currentItems.ItemsUsedInRecipe));
        }

        if (!isStopping)
        {
            // Remember never to use the same recipe again if it's completed.
            if (workbench.TryGetIgnoreRecipeOnComplete() is IgnoreRecipeOnCompleteComponent ignore)
            {
                // The ignore record is keyed by the world guid together with the workbench's
                // entity id.
                save.IgnoreRecipeAt(new(
                    world.Guid(),
                    workbench.EntityId),
                    ignore.Recipe);
            }
        }

        // We replace the workbench with the finished prefab once we complete the recipe.
        Guid assetGuid = replaceEntity ?? currentItems.ReplacePrefabOnComplete;
        // Guid.Empty skips the lookup, and a guid that is not a PrefabAsset also leads to false.
        if (assetGuid != Guid.Empty && Game.Data.TryGetAsset<PrefabAsset>(assetGuid) is PrefabAsset asset)
        {
            asset.Replace(world, workbench);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Makes at most 30 attempts while count is above zero. A failed DropInventory waits a frame
    /// and tries again. After a successful drop, the number of stacks with positive quantity is
    /// recounted. If that number fell, count is lowered and the coroutine waits a frame; if it did
    /// not fall, it logs a warning, waits a frame and moves on to the next attempt.
    /// </summary>
    public static IEnumerator<Wait> DropAll(World world, Entity source, Vector2 toPosition, ImmutableArray<ItemStack> drops)
    {
        int count = drops.Length;

        for (int i = 0; i < 30 && count > 0; ++i)
        {
            int advanceCounter = 0;

            if (ItemServices.DropInventory(world, source, drops, toPosition, out var newDrops))
            {
                // drops is replaced by its join with newDrops, so the recount below works on the
                // result of this attempt.
                var newDropsJoined = drops.Join(newDrops);
                drops = newDropsJoined;
                advanceCounter++;
            }

            if (advanceCounter == 0)
            {
                yield return Wait.NextFrame;
                continue;
            }

            int remain = drops.Count(item => item.Quantity > 0);
            // Asserts that the number of remaining stacks never grows between attempts.
            GameLogger.Verify(remain <= count);

            if (remain < count)
            {
                count = remain;

                yield return Wait.NextFrame;

                continue;
            }

            GameLogger.Warning("Unable to drop all items! Cancelling!");

            yield return Wait.NextFrame;
        }
    }

    /// <summary>
    /// Forwards the stored recipe guid and both entities to Complete.
    /// </summary>
    public void Interact(World world, Entity interactor, Entity interacted)
    {
        Complete(world, interactor, interacted, _recipe);
    }

    /// <summary>
    /// True only for items of the Common tier.
    /// </summary>
    internal static bool IsCommon(Item item)
    {
        return item.Tier == ItemTier.Common;
    }
}
