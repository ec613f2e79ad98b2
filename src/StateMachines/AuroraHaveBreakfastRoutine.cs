/*
 * Go only waits frame after frame. Skip puts Aurora at the Eat-outside0 anchor facing down and
 * clears her animation overload and disable-drop-shadow flag. It moves her dialogue balloon back
 * to a stored position when one exists, and removes alpha from the chair and Table targets.
 */
using System.Collections.Generic;
using System.Numerics;
using Bang.Components;
using Bang.StateMachines;
using Murder.Attributes;
using Murder.Helpers;
using Murder.Services;
using Road.Assets;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using Bang.Entities;
using Murder;
using Road.Components;
using Bang;

namespace Road.StateMachines;

[ImplementationStatus(ImplementationStatusFlags.Implemented)]
public class AuroraHaveBreakfastRoutine : RoutineStateMachine
{
    /// <summary>
    /// Serialized with the routine's state and hidden in the editor; it is nullable, and null means
    /// there is no stored balloon position to restore.
    /// </summary>
    [Serialize, HideInEditor]
    private Vector2? _previousBalloonPosition;

    protected override IEnumerator<Wait> Go()
    {
        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    protected override void Skip()
    {
        var actor = FetchRequiredActor(NpcId.Aurora, ClothesKind.None, NpcInitializeFlags.DoNotActivate);

        actor.SetFacing(Direction.Down);
        actor.SetPosition(FetchRequiredAnchor("Eat-outside0"));
        actor.RemoveAnimationOverload();
        actor.RemoveDisableDropShadow();
        // The balloon moves only when a position was stored. FetchBalloonTarget can return null,
        // hence the null-conditional call.
        if (_previousBalloonPosition is not null)
        {
            var balloon = RoadDialogueServices.FetchBalloonTarget(actor);
            balloon?.SetPosition(_previousBalloonPosition.Value);
        }
        
        var chair = FetchRequiredTarget("chair");
        var table = FetchRequiredTarget("Table");
        chair.RemoveAlpha();
        table.RemoveAlpha();
    }
}
