using Bang.StateMachines;
using Road.Assets;
using Road.Core;
using Murder.Messages;
using Murder.Services;
using Road.Messages;
using Bang.Entities;
using Road.Services;

namespace Road.Interactions;

public partial class AuroraJobStateMachine
{
    /// <summary>
    /// Collects a finished job: the job is cleared from Aurora, the book's recipe is learned with
    /// its prompt, and the interaction closes as it does after choosing a book.
    /// </summary>
    private IEnumerator<Wait> Complete()
    {
        SaveServices.GetOrCreateSave().CompleteJob(World, NpcId.Aurora, apply: true);
        CompleteRecipeInteraction.LearnRecipeAndShowMessage(World, _resultRecipe, triggerInteractions: true);
        _resultRecipe = Guid.Empty;

        Entity.SendCloseMessage();
        Entity.TryFetchParent()?.SendCloseMessage();

        yield return GoTo(Idle);
    }
}
