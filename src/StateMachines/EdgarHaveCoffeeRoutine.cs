using System.Collections.Generic;
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Helpers;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Diagnostics;
using Road.Services;

namespace Road.StateMachines;


/// <summary>
/// Edgar is sometimes seen in front of the house drinking coffee.
/// 
/// The garden that is sometimes visible in the home scenario is his
/// </summary>
[ImplementationStatus(ImplementationStatusFlags.ImplementedButNoArt)]
public class EdgarHaveCoffeeRoutine : RoutineStateMachine
{
    /// <summary>
    /// Edgar walks to the "garden" anchor, faces down and moves into the DrinkCoffee state, which
    /// idles one frame at a time.
    /// </summary>
    protected override IEnumerator<Wait> Go()
    {
        Entity actor = FetchRequiredActor(Core.NpcId.Edgar, flags: NpcInitializeFlags.DoNotActivate);
        // This call passes no pathfinding kind, unlike the other Edgar routines, which use
        // Cutscene.
        actor.SetPathfind(FetchRequiredAnchor("garden"));
        while (RoadEntityServices.IsMoving(actor))
        {
            yield return Wait.NextFrame;
        }
        actor.SetFacing(Direction.Down);
        yield return GoTo(DrinkCoffee);
    }
    protected IEnumerator<Wait> DrinkCoffee()
    {
        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    /// <summary>
    /// Skip leaves Edgar's position and facing unchanged.
    /// </summary>
    protected override void Skip()
    {
    }
}
