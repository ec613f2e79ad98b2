using Bang;
using Bang.Entities;
using Road.Assets;
using Road.Core.Ui;
using Road.Messages;
using Road.Services;
using System;

namespace Road.Services;

/// <summary>
/// Keeps the to-do list in the save, the player's notifications and the "IsTodoEmpty" gameplay
/// value in sync.
/// </summary>
public static class ToDoServices
{
    /// <summary>
    /// Marks a todo as complete based on the provided 'ToDoAsset'.Used when someone clicks or performs the equivalent action of clicking a notification from the UI.
    /// </summary>
    /// <param name="world"></param>
    /// <param name="todo">The guid of the 'todoAsset' to be marked as complete.</param>
    /// <param name="hideNotification"></param>
    public static void CompleteTodo(World? world, Guid todo, bool force = false, bool hideNotification = false)
    {
        var save = SaveServices.GetOrCreateSave();
        CompleteTodo(world, save, todo, force, hideNotification);
    }

    /// <summary>
    /// Marks a todo as complete based on the provided 'ToDoAsset'. Used when someone clicks or performs the equivalent action of clicking a notification from the UI.
    /// </summary>
    /// <param name="world"></param>
    /// <param name="todo">The guid of the 'todoAsset' to be marked as complete.</param>
    /// <param name="hideNotification"></param>
    public static void CompleteTodo(World? world, RoadSaveData save, Guid todo, bool force = false, bool hideNotification = false)
    {
        // Checked before completing so that a to-do the player never had gives no completion
        // notification.
        bool hadTodo = save.HasTodo(todo);
        if (!save.CompleteTodo(todo, force, out var onNextCompleteUnlocks))
        {
            return;
        }

        if (hadTodo && !hideNotification && world is not null && world.TryGetUniqueEntityPlayer() is Entity player)
        {
            player.SendTodoChangedMessage(todo, TodoChangedMessage.TodoChangedStyle.Complete);
        }

        if (onNextCompleteUnlocks is not null)
        {
            foreach (var t in onNextCompleteUnlocks)
            {
                // To-dos unlocked by completing this one are added the same way, and their
                // notifications follow the completion notification.
                AddTodo(world, save, t, false, false);
            }
        }

        // Update game values.
        if (save.GetAllPendingTodo().Length == 0)
        {
            SaveServices.SetGameplayValue("IsTodoEmpty", true);
        }
        else
        {
            SaveServices.SetGameplayValue("IsTodoEmpty", false);
        }
    }

    public static void AddTodo(World? world, RoadSaveData save, Guid todo, bool force = false, bool hideNotification = false)
    {
        // When the save refuses the to-do, nothing is sent and the flag is left as it was.
        if (!save.AddTodo(world, todo, force))
        {
            return;
        }

        if (!hideNotification && world is not null && world.TryGetUniqueEntityPlayer() is Entity player)
        {
            player.SendTodoChangedMessage(todo, TodoChangedMessage.TodoChangedStyle.Added);
        }

        // Update game values.
        if (save.GetAllPendingTodo().Length == 0)
        {
            SaveServices.SetGameplayValue("IsTodoEmpty", true);
        }
        else
        {
            SaveServices.SetGameplayValue("IsTodoEmpty", false);
        }
    }

    public static bool HasCompletedTodo(RoadSaveData save, Guid todoGuid)
    {
        return save.IsTodoDone(todoGuid);
    }
}
