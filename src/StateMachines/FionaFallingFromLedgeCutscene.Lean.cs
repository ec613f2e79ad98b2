using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Road.Components;

namespace Road.StateMachines;

public partial class FionaFallingFromLedgeCutscene
{
    /// <summary>
    /// Before the first fall: waits until the player leans over the ledge, gives the first hint
    /// once the lean ends, then keeps watching the ledge.
    /// </summary>
    private IEnumerator<Wait> WaitUntilLeanForTheFirstTime()
    {
        Entity? player = World.TryGetUniqueEntityPlayer();
        while (player is null || !player.HasIsLeaning())
        {
            if (player is null || !player.IsActive)
            {
                yield return GoTo(Death);
                yield break;
            }

            yield return Wait.NextFrame;
        }

        while (player.HasIsLeaning())
        {
            yield return Wait.NextFrame;
        }

        _totalTimesCloseToEdge++;
        if (_dialogs.Length > 0)
        {
            yield return Wait.ForRoutine(Talk(_dialogs[0]));
        }

        yield return GoTo(WatchForTutorial);
    }
}
