using Bang;
using Bang.Entities;
using Bang.Interactions;
using Murder;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Services;
using System;
using Murder.Attributes;

namespace Road.Interactions
{
    public readonly struct AddTodoInteraction : IInteraction
    {
        public void Interact(World world, Entity interactor, Entity interacted)
        {
            // Check that we have a Todo asset
            if (Game.Data.TryGetAsset(Todo) is TodoAsset todoAsset)
            {
                // Force and HideNotification pass through unchanged; the save is created if
                // missing.
                ToDoServices.AddTodo(world, SaveServices.GetOrCreateSave(), Todo, Force, HideNotification);
            }
            else
            {
                GameLogger.Error("Missing Todo GUID in interaction");
            }
        }

        public AddTodoInteraction(Guid todo)
        {
            Todo = todo;
        }

        [GameAssetId<TodoAsset>]
        public readonly Guid Todo = Guid.Empty;

        public readonly bool Force = false;
        
        public readonly bool HideNotification = false;
    }
}
