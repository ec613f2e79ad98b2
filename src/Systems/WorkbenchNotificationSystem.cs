/*
 * When the player enters a tracked entity (PlayerInsideComponent is added), the pending recipe
 * notifications that belong to its workbench are used up. The root entity supplies the WorkbenchId
 * and an "Attention" child, which is sent an interact message for recipes shown after learning.
 */
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Bang;
using Murder;
using Murder.Messages;
using Murder.Services;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Assets.Inventory;
using Road.Components;
using Road.Services;
using System.Collections.Immutable;

namespace Road.Systems;

[Filter(typeof(WorkbenchNotificationTrackerComponent))]
[Watch(typeof(PlayerInsideComponent))]
public class WorkbenchNotificationSystem : IReactiveSystem
{
    public void OnAdded(World world, ImmutableArray<Entity> entities)
    {
        foreach (var e in entities)
        {
            CheckWorkbenchInMap(e);
        }
    }

    public void OnRemoved(World world, ImmutableArray<Entity> entities)
    {

    }
    public void OnModified(World world, ImmutableArray<Entity> entities)
    {

    }

    private static void CheckWorkbenchInMap(Entity e)
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();

        // An empty pending list returns early, before the root entity is looked up.
        var all = save.GetAllPendingRecipesToNotify();
        if (all.Count == 0)
        {
            return;
        }

        var rootEntity = EntityServices.FindRootEntity(e);
        if (rootEntity.HasBlueprint())
        {
            // This is showing the recipe in the cart, do not show
            return;
        }

        // Without an Attention child or a WorkbenchId nothing is notified, so pending recipes stay
        // pending for a later entry.
        var attention = rootEntity.TryFetchChild("Attention");
        if (attention is null)
        {
            return;
        }

        var workbenchId = rootEntity.TryGetWorkbenchId()?.Id;
        if (workbenchId is null)
        {
            return;
        }

        var lookup = ItemServices.GetWorkbenchTracker();

        foreach (var recipeId in all)
        {
            var where = lookup.TryGetWhereToBuildRecipe(recipeId);
            // Only recipes whose build place matches this workbench are handled; the rest stay
            // pending.
            if (where is not null && where?.Id == workbenchId)
            {
                var recipe = Game.Data.TryGetAsset<CraftingRecipeAsset>(recipeId);
                if (recipe is not null)
                {
                    // Every matching recipe is marked as notified, but only AfterLearning recipes
                    // trigger the Attention child. Recipe ids with no asset stay pending.
                    save.OnRecipeNotified(recipeId);
                    if (recipe.ShowRecipeWhen == ShowRecipeWhen.AfterLearning)
                    {
                        attention.SendInteractMessage();
                    }
                }
            }
        }

    }

}
