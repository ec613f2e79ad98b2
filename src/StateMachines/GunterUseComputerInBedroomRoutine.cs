/*
 * Walks Gunter to b-computer when he is in camera, then places him at the Computer anchor facing
 * up. He gets a looping study_n overload, custom speak animations and no drop shadow while the
 * computer plays on_use. Skip undoes each change and moves him off the Computer anchor.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder.Core.Ai;
using Murder.Helpers;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Diagnostics;
using Road.Services;
using Road.Core;

namespace Road.StateMachines;


[ImplementationStatus(ImplementationStatusFlags.Implemented)]
public class GunterUseComputerInBedroomRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        Entity gunter = FetchRequiredActor(NpcId.Gunter, ClothesKind.None, NpcInitializeFlags.DoNotActivate);

        if (gunter.HasInCamera())
        {
            gunter.SetPathfind(FetchRequiredAnchor("b-computer"));
            while (gunter.IsMoving())
            {
                yield return Wait.NextFrame;
            }
        }

        // He is placed at Computer in both cases; after a walk he jumps from b-computer to
        // Computer.
        gunter.SetGlobalPosition(FetchRequiredAnchor("Computer"));
        gunter.SetFacing(Direction.Up);

        gunter.PlayAnimationOverload("study_n", AnimationOverloadProperties.IgnoreProgress | AnimationOverloadProperties.Loop, 0);
        // Start, loop and end animation names used when he speaks.
        gunter.SetOverrideOnSpeakAnimation("study-look-start", "study-look", "study-look-end");
        gunter.SetDisableDropShadow();

        Entity computer = FetchRequiredTarget("computer");
        // Go shows on_use and Skip shows off.
        computer.PlaySpriteAnimation(["on_use"]);

        yield return GoTo(Stay);
    }

    protected IEnumerator<Wait> Stay()
    {
        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    protected override void Skip()
    {
        Entity gunter = FetchRequiredActor(NpcId.Gunter, ClothesKind.None, NpcInitializeFlags.DoNotActivate);
        gunter.RemoveAnimationOverload();
        gunter.RemoveOverrideOnSpeakAnimation();
        gunter.SetFacing(Direction.Down);
        gunter.RemoveDisableDropShadow();

        // He is moved back to b-computer only when near the Computer anchor, so a Gunter elsewhere
        // keeps his position.
        if (IsNear(gunter, "Computer"))
        {
            gunter.SetPosition(FetchRequiredAnchor("b-computer"));
        }

        Entity computer = FetchRequiredTarget("computer");
        computer.PlaySpriteAnimation(["off"]);
    }
}
