/*
 * Brings Thomas to the Home anchor. He walks there by A* when he is in camera, and the routine
 * waits each frame until he stops; off camera he is placed there instantly. He then faces down and
 * the routine idles forever, and Skip leaves everything as it is.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Utilities;
using Road.Services;

namespace Road.StateMachines;

// Unlikely to be implemented.
[Diagnostics.ImplementationStatus(Diagnostics.ImplementationStatusFlags.NotImplemented)]
public class ThomasGoToMugsDrinkRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        var thomas = FetchRequiredActor(Core.NpcId.Thomas);

        if (thomas.HasInCamera())
        {
            thomas.SetPathfind(FetchRequiredAnchor("Home"), algorithm: Murder.Core.Ai.PathfindAlgorithmKind.Astar);
            while (thomas.IsMoving())
            {
                yield return Wait.NextFrame;
            }
        }
        else
        {
            thomas.SetGlobalPosition(FetchRequiredAnchor("Home"));
        }

        thomas.SetFacing(Murder.Helpers.Direction.Down);

        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    protected override void Skip()
    {
    }
}
