/*
 * Changes Helena into her work clothes, walks her to "p-sit1" and faces her right. Work then waits
 * half a second, puts her on "sit1" with a looping "coffee" animation, and disables her drop
 * shadow. Skip puts her back on "p-sit1" facing left and undoes the overload and the shadow
 * change.
 */
using System.Collections.Generic;
using Bang.StateMachines;
using Murder.Diagnostics;
using Murder.Services;
using Road.Assets;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using Road.StateMachines;
using Bang.Entities;

namespace Road.StateMachines;

[ImplementationStatus(ImplementationStatusFlags.ImplementedButNoArt)]
public class HelenaWorkAtHomeRoutine : RoutineStateMachine
{
    public HelenaWorkAtHomeRoutine()
    {
    }

    protected override IEnumerator<Wait> Go()
    {
        var actor = FetchRequiredActor(NpcId.Helena, flags: NpcInitializeFlags.DoNotActivate);

        // Clothes are switched before the walk, so she arrives already in work clothes.
        RoadEntityServices.SwitchNpcClothes(actor, World, NpcId.Helena, ClothesKind.Work);

        actor.SetPathfind(FetchRequiredAnchor("p-sit1"));

        while (actor.IsMoving())
        {
            yield return Wait.NextFrame;
        }

        actor.SetFacing(Murder.Helpers.Direction.Right);

        yield return GoTo(Work);
    }

    protected IEnumerator<Wait> Work()
    {
        var helena = FetchRequiredActor(NpcId.Helena, flags: NpcInitializeFlags.DoNotActivate);

        yield return Wait.ForSeconds(0.5f);

        // After the half-second pause she is placed directly on the seat anchor rather than walked
        // there.
        helena.SetPosition(FetchRequiredAnchor("sit1"));

        EntityServices.PlayAnimationOverload(helena, "coffee", AnimationOverloadProperties.Loop, 30);

        helena.SetDisableDropShadow();

        helena.RemoveOverrideYOffset();

        while (true)
        {
            yield return Wait.NextFrame;
        }
    }
    /// <summary>
    /// Skip leaves the work clothes in place and resets only the seat, facing, overload and drop
    /// shadow.
    /// </summary>
    protected override void Skip()
    {
        var helena = FetchRequiredActor(NpcId.Helena, flags: NpcInitializeFlags.DoNotActivate);

        helena.RemoveAnimationOverload();

        helena.SetPosition(FetchRequiredAnchor("p-sit1"));

        helena.SetFacing(Murder.Helpers.Direction.Left);

        helena.RemoveDisableDropShadow();
    }
}
