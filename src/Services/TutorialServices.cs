/*
 * Keeps tutorial and progression flags in the save's gameplay blackboard in step with what the
 * player has done. Event hooks set a flag when a recipe is learned or an item is bought, and clear
 * a prompt once its recipe is made. The check methods derive flags from the day count, the
 * inventory, the equipped slots and encumbrance. Flags are written by name through
 * SaveServices.SetGameplayValue and read through blackboard properties of the same names.
 */
using System;

namespace Road.Services;

public static class TutorialServices
{
    public static void OnRecipeLearned(Guid recipe)
    {
        var asset = LibraryServices.GetRoadLibrary();
        // Only sets flags. Tutorial_BuildWoodwork is cleared in OnRecipeMade.
        if (recipe == asset.Tutorial.Woodwork)
        {
            Road.Services.SaveServices.SetGameplayValue("Tutorial_BuildWoodwork", true);
        }

        if (recipe == asset.Tutorial.FishingRodRecipe)
        {
            Road.Services.SaveServices.SetGameplayValue("Tutorial_LearnedFishingRod", true);
        }
    }

    public static void OnRecipeMade(Guid recipe)
    {
        var asset = LibraryServices.GetRoadLibrary();
        var save = Road.Services.SaveServices.GetOrCreateSave();

        // Each prompt is cleared only while it is on, and only by its own recipe.
        if (save.GameplayBlackboard.Tutorial_BuildWoodwork)
        {
            if (recipe == asset.Tutorial.Woodwork)
            {
                Road.Services.SaveServices.SetGameplayValue("Tutorial_BuildWoodwork", false);
            }
        }

        if (save.GameplayBlackboard.Tutorial_BuildForge)
        {
            if (recipe == asset.Tutorial.Forge)
            {
                Road.Services.SaveServices.SetGameplayValue("Tutorial_BuildForge", false);
            }
        }

        if (save.GameplayBlackboard.Tutorial_CraftAxe)
        {
            if (recipe == asset.Tutorial.Axe)
            {
                Road.Services.SaveServices.SetGameplayValue("Tutorial_CraftAxe", false);
            }
        }
    }

    public static void OnItemBought(Guid item)
    {
        var save = Road.Services.SaveServices.GetOrCreateSave();
        var asset = LibraryServices.GetRoadLibrary();
        // Only ever sets BoughtScooter to true; nothing here resets it.
        if (!save.GameplayBlackboard.BoughtScooter)
        {
            if (item == asset.Quests.Scooter)
            {
                Road.Services.SaveServices.SetGameplayValue("BoughtScooter", true);
            }
        }
    }

    public static void CheckTutorialProgression()
    {
        var asset = LibraryServices.GetRoadLibrary();
        var save = Road.Services.SaveServices.GetOrCreateSave();
        int day = save.QuestBlackboard.DaysSinceArrivedToIsland;

        // The forge prompt can appear only on day 2 and the axe prompt only on day 3. Neither is
        // set if its flag is already on or the recipe has already been made.
        if (day == 2 && !save.GameplayBlackboard.Tutorial_BuildForge && !save.MadeRecipe(asset.Tutorial.Forge))
        {
            Road.Services.SaveServices.SetGameplayValue("Tutorial_BuildForge", true);
        }

        if (day == 3 && !save.GameplayBlackboard.Tutorial_CraftAxe && !save.MadeRecipe(asset.Tutorial.Axe))
        {
            Road.Services.SaveServices.SetGameplayValue("Tutorial_CraftAxe", true);
        }
    }

    public static void CheckBeforeMovingToIsland()
    {
        var save = Road.Services.SaveServices.GetOrCreateSave();
        // Turns on the first-mug prompt when no empty flask has been obtained. It is never cleared
        // here.
        if (!save.GameplayBlackboard.GotEmptyFlask)
        {
            Road.Services.SaveServices.SetGameplayValue("Tutorial_NeedFirstMug", true);
        }
    }

    public static void UpdateInventoryStatus()
    {
        // Books check.
        int books = 0;
        var save = Road.Services.SaveServices.GetOrCreateSave();
        foreach (var item in save.FetchItems())
        {
            var breakActivity = Road.Services.ItemServices.GetRelatedBreakActivity(item.AssetGuid);
            // An item counts as a book when its related break activity resolves to an asset in the
            // Study category. Items with no break activity (Guid.Empty) are skipped.
            if (breakActivity != Guid.Empty && Murder.Game.Data.TryGetAsset<Road.Assets.BreakActivityAsset>(breakActivity) is Road.Assets.BreakActivityAsset activity)
            {
                if (activity.Category == Road.Assets.BreakActivityCategory.Study)
                {
                    ++books;
                }
            }
        }

        // Let's not turn this tutorial on *before* we have done the tutorial about my home/wardobe being empty.
        if (save.QuestBlackboard.DaysSinceArrivedToIsland == 1)
        {
            // On day 1 this early return also skips the sword, chest and fishing checks below.
            return;
        }

        // Two or more study items turn the flag on and fewer turn it off. Each write happens only
        // when the value actually changes.
        if (books >= 2)
        {
            if (!save.GameplayBlackboard.Tutorial_PackedWithBooks)
            {
                Road.Services.SaveServices.SetGameplayValue("Tutorial_PackedWithBooks", true);
            }
        }
        else
        {
            if (save.GameplayBlackboard.Tutorial_PackedWithBooks)
            {
                Road.Services.SaveServices.SetGameplayValue("Tutorial_PackedWithBooks", false);
            }
        }

        // Has sword.
        if (save.GameplayBlackboard.StoryProgression < 2 && !save.IsSlotEquipped(Road.Core.Inventory.EquipmentSlot.Sword))
        {
            // The stick prompt stays on while story progression is below 2 and no sword is
            // equipped. It turns off once either of these changes.
            if (!save.GameplayBlackboard.Tutorial_Stick)
            {
                Road.Services.SaveServices.SetGameplayValue("Tutorial_Stick", true);
            }
        }
        else if (save.GameplayBlackboard.Tutorial_Stick)
        {
            Road.Services.SaveServices.SetGameplayValue("Tutorial_Stick", false);
        }

        // My chest tutorial.
        var asset = LibraryServices.GetRoadLibrary();

        // The chest prompt stays on while the save is encumbered and the chest recipe has not been
        // made.
        if (save.IsEncumbered() && !save.MadeRecipe(asset.Tutorial.Chest))
        {
            if (!save.GameplayBlackboard.Tutorial_Chest)
            {
                Road.Services.SaveServices.SetGameplayValue("Tutorial_Chest", true);
            }
        }
        else if (save.GameplayBlackboard.Tutorial_Chest)
        {
            Road.Services.SaveServices.SetGameplayValue("Tutorial_Chest", false);
        }

        // Fishing.
        if (!save.GameplayBlackboard.Tutorial_HasFishingRod && save.HasItem(asset.Tutorial.FishingRodItem))
        {
            // This flag and the rope-book flag below are only ever switched on here, never off.
            Road.Services.SaveServices.SetGameplayValue("Tutorial_HasFishingRod", true);
        }

        if (!save.GameplayBlackboard.Tutorial_FoundRopeBook && save.HasItem(asset.Tutorial.RopeRecipeBook))
        {
            Road.Services.SaveServices.SetGameplayValue("Tutorial_FoundRopeBook", true);
        }
    }
}
