/*
 * Applies a recorded game state to the current save. It first replays the states the recorded
 * state is built from, then writes the state's own entries over them. Each section calls one save
 * or service method per listed entry. The static _previouslyAppliedStates set lives across calls,
 * so a base state shared by several states is applied once until that set is cleared. The player
 * entity is optional, and only the buff step needs it.
 */
using Bang;
using Bang.Entities;
using Murder;
using Murder.Diagnostics;
using Murder.Utilities;
using Road.Assets;
using Road.Assets.Inventory;
using Road.Core;
using Road.Services;

namespace Road.Systems.Diagnostics;

public partial class ApplyPendingStateSystem
{
    /// <summary>
    /// Writes a game state into the save: first the states it is built from (each once per load),
    /// then its blackboards, items, NPCs, recipes, buffs, levels, tasks, calendar, tutorials,
    /// software, routines, buildings and soul slots. Entries whose asset is missing are logged and
    /// skipped. Pets, the mortgage amount, the inventory limit and entity changes have nothing in
    /// the save to write them to, and are left as they are.
    /// </summary>
    private static void ApplyGameStateInfo(GameStateInfo info, World world, RoadSaveData save, Entity? player)
    {
        if (info.From is { } from)
        {
            foreach (Guid guid in from)
            {
                // Add runs before the lookup and the recursion, so a diamond or cycle of From
                // references ends, and a guid with no asset is still marked as seen; base states
                // go in first so this state's own entries override them.
                if (_previouslyAppliedStates.Add(guid) && Game.Data.TryGetAsset<GameStateAsset>(guid)?.Info is GameStateInfo previous)
                {
                    ApplyGameStateInfo(previous, world, save, player);
                }
            }
        }

        BlackboardHelpers.DoActions(info.BlackboardState);

        foreach (var item in info.Items)
        {
            save.AddItemToInventoryAndNotify(world, new ItemServices.AcquiredItemInformation(item.Guid)
            {
                Quantity = item.Quantity,
                Target = player,
                ForceSkipNotification = true
            });
        }

        foreach (var item in info.RemoveItems)
        {
            save.RemoveItem(world, item.Guid, item.Quantity);
        }

        foreach (NpcGameStateInfo npc in info.NpcState)
        {
            if (npc.Id == NpcId.None)
            {
                continue;
            }

            // A quest with progress is started before it is advanced; for example, ProgressQuest 2
            // starts the quest and then completes and advances it twice.
            if (npc.IsCurrentQuestStarted || npc.ProgressQuest > 0)
            {
                save.StartNpcQuest(npc.Id);
            }

            for (int i = 0; i < npc.ProgressQuest; i++)
            {
                save.CompleteAndAdvanceNpcQuest(world, npc.Id);
            }

            if (npc.UnlockJob)
            {
                save.UnlockJob(npc.Id);
            }

            if (npc.Charm != 0)
            {
                save.AddCharmForNpc(npc.Id, npc.Charm);
            }

            // The job is started only when its asset loads; an unknown recipe or activity guid is
            // passed over without a log.
            if (npc.OnGoingRecipeJob is Guid recipeJob && Game.Data.TryGetAsset<CraftingRecipeAsset>(recipeJob) is CraftingRecipeAsset recipe)
            {
                save.StartJob(npc.Id, recipe);
            }

            if (npc.OnGoingBreakActivityJob is Guid activityJob && Game.Data.TryGetAsset<BreakActivityAsset>(activityJob) is BreakActivityAsset activity)
            {
                save.StartJob(world, npc.Id, activity);
            }

            if (npc.CompleteCurrentJob)
            {
                save.CompleteJob(world, npc.Id, true);
            }
        }

        foreach (string routine in info.PlayedRoutines)
        {
            save.RecordRoutinePlayed(routine);
        }

        foreach (Guid recipe in info.Recipes)
        {
            save.LearnRecipe(recipe);
        }

        foreach (Guid recipe in info.RecipesMade)
        {
            save.MakeRecipe(recipe);
        }

        // Buffs are added and removed on the player entity, so with no player both lists are
        // skipped entirely.
        if (player is not null)
        {
            foreach (Guid buff in info.Buffs)
            {
                save.AddBuff(world, player, buff, notifyOnAdded: false);
            }

            foreach (Guid buff in info.RemoveBuffs)
            {
                save.RemoveBuff(world, player, buff);
            }
        }

        foreach (LevelRequirement level in info.Levels)
        {
            // Experience is granted one level at a time until the level is reached.
            while (!level.Empty && save.GetLevelForTrace(level.Trace) < level.Level)
            {
                // The grant is the experience still needed for the next level, and at least 1 so
                // each pass moves forward; needing 100 with 40 gives 60, and having 120 of 100
                // still gives 1. The while condition then re-reads the level.
                int missing = Math.Max(1, save.ExperienceForLevelUp(level.Trace) - save.GetExperience(level.Trace));
                // A refused grant stops the loop for this trace, so a level that can't be reached
                // does not spin forever.
                if (!save.GainExperienceWithoutNotification(world, player, level.Trace, missing))
                {
                    GameLogger.Warning($"Unable to reach level {level.Level} of {level.Trace}.");
                    break;
                }
            }
        }

        foreach (Guid todo in info.PendingTodo)
        {
            save.AddTodo(world, todo, true);
        }

        foreach (Guid todo in info.CompletedTodo)
        {
            save.CompleteTodo(todo, true, out _);
        }

        foreach (CalendarGameStateInfo calendar in info.CalendarEvents)
        {
            // A negative AddedOnDay means no day was recorded, so the overload without a day is
            // used.
            if (calendar.AddedOnDay >= 0)
            {
                save.AddCalendarEvent(world, calendar.Guid, calendar.AddedOnDay, null);
            }
            else
            {
                save.AddCalendarEvent(world, calendar.Guid);
            }
        }

        foreach (var tutorial in info.CompletedTutorials)
        {
            SaveServices.CompleteTutorial(tutorial);
        }

        foreach (Guid software in info.InstalledSoftware)
        {
            save.DownloadSoftware(software);
        }

        foreach (var building in info.UnlockMapBuildings)
        {
            save.UnlockMapBuilding(building);
        }

        if (info.Settings.UnlockedSoulSlots is int slots)
        {
            // Unlocks slots 0 through slots - 1; zero or a negative count unlocks none.
            for (int i = 0; i < slots; i++)
            {
                save.UnlockSoulSlot(i);
            }
        }
    }
}
