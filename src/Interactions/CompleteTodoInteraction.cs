using Bang.Entities;
using Bang.Interactions;
using Murder.Attributes;
using Murder.Utilities;
using Road.Assets;
using Road.Services;

namespace Road.Interactions;

public readonly struct CompleteTodoInteraction : IInteraction
{
    [GameAssetId<TodoAsset>]
    public readonly Guid Todo = Guid.Empty;

    /// <summary>
    /// Whether we will force completing regardless if the todo is present
    /// </summary>
    [Tooltip("Whether we will force completing regardless if the todo is present")]
    public readonly bool Force = false;

    public readonly bool HideNotification = false;

    public CompleteTodoInteraction()
    {
    }

    public void Interact(Bang.World world, Entity interactor, Entity interacted)
    {
        ToDoServices.CompleteTodo(world, Todo, Force, HideNotification);
    }
}
