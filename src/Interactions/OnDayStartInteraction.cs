/*
 * At day start, adds or completes the pay-mortgage to-do depending on how near the mortgage
 * deadline is, then passes the interactor to EnableChildrenInteraction.Enable.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Murder.Interactions;

using Road.Assets;
using Road.Services;

namespace Road.Interactions;

public readonly struct OnDayStartInteraction : IInteraction
{
    public void Interact(World world, Entity interactor, Entity? interacted)
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        var library = LibraryServices.GetRoadLibrary();

        // The to-do is added when three or fewer days remain, including zero or negative values
        // once the deadline has passed. For example, deadline day 12 on day 9 gives 3 and adds it,
        // while day 8 gives 4 and completes it.
        var daysUntilDeadline = save.NextMortgageDeadlineDay - save.Time.Day;
        if (daysUntilDeadline <= 3)
        {
            ToDoServices.AddTodo(world, save, library.Todo.PayMortgage);
        }
        else
        {
            ToDoServices.CompleteTodo(world, library.Todo.PayMortgage);
        }

        EnableChildrenInteraction.Enable(world, interactor);
    }
}
