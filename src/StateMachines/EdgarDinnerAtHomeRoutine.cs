/*
 * Stages Edgar's dinner. The "Interaction" child of "stool1" is turned off, and Edgar walks to
 * "p-sit1" with A*, faces left and waits a second. Then the table switches to its "dinner"
 * animation, the fruit is deactivated, and Edgar is placed on the "sit1" anchor eating, with his
 * drop shadow disabled; Eat then idles without end. Skip reverses each change: fruit and stool
 * interaction come back on, the table returns to "idle", the overload and shadow are restored, and
 * Edgar stands at "p-sit1" facing right.
 */
using System.Collections.Generic;
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Core.Graphics;
using Murder.Helpers;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Diagnostics;
using Road.Services;

namespace Road.StateMachines;

[ImplementationStatus(ImplementationStatusFlags.ImplementedButNoArt)]
public class EdgarDinnerAtHomeRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        Entity stool1 = FetchRequiredTarget("stool1");
        // The null-conditional call skips the deactivation when stool1 has no child by that name;
        // Skip uses the same form to reactivate it.
        stool1.TryFetchChild("Interaction")?.Deactivate();
        
        
        Entity edgar = FetchRequiredActor(NpcId.Edgar, flags: NpcInitializeFlags.DoNotActivate);

        edgar.SetPathfind(FetchRequiredAnchor("p-sit1"), Murder.Core.Ai.PathfindAlgorithmKind.Astar);
        while (RoadEntityServices.IsMoving(edgar))
        {
            yield return Wait.NextFrame;
        }
        edgar.SetFacing(Direction.Left);
        yield return Wait.ForSeconds(1f);

        Entity table = FetchRequiredTarget("table");
        Entity fruit = FetchRequiredTarget("fruit");

        table.PlaySpriteAnimation("dinner");
        fruit.Deactivate();

        edgar.SetGlobalPosition(FetchRequiredAnchor("sit1"));
        edgar.SetDisableDropShadow();
        edgar.PlayAnimationOverload("eating_s");

        yield return GoTo(Eat);
    }

    protected IEnumerator<Wait> Eat()
    {
        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    protected override void Skip()
    {
        Entity fruit = FetchRequiredTarget("fruit");
        fruit.Activate();

        Entity stool1 = FetchRequiredTarget("stool1");
        stool1.TryFetchChild("Interaction")?.Activate();

        Entity table = FetchRequiredTarget("table");
        table.PlaySpriteAnimation("idle");

        Entity edgar = FetchRequiredActor(NpcId.Edgar, flags: NpcInitializeFlags.DoNotActivate);
        edgar.RemoveAnimationOverload();
        edgar.SetPosition(FetchRequiredAnchor("p-sit1"));
        edgar.SetFacing(Direction.Right);
        edgar.RemoveDisableDropShadow();
    }
}
