/*
 * Places Aurora at the Computer anchor facing up with a looping computer_n animation. It also
 * deactivates the chair target and gives the diary target a Routine-origin situation from
 * _dialogs[0], then idles. Skip undoes this: it removes Aurora's overload and deactivates her,
 * reactivates the chair and clears the diary's override. Go clears Aurora's alpha first, so any
 * alpha left on her does not hide her.
 */
using System.Collections.Generic;
using Bang.StateMachines;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using Bang.Entities;
using Murder;

namespace Road.StateMachines;

[ImplementationStatus(ImplementationStatusFlags.Implemented)]
public class AuroraStudyAtBedroomRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        var actor = FetchRequiredActor(NpcId.Aurora, ClothesKind.None, NpcInitializeFlags.DoNotActivate);
        actor.RemoveAlpha();
        var positionToStudy = FetchRequiredAnchor("Computer");
        // The diary's override is tagged with SituationOrigin.Routine, and Skip clears it with
        // RemoveOverrideSituation.
        DialogueServices.SetOverrideSituation(FetchRequiredTarget("diary"), SituationOrigin.Routine, _dialogs[0]);
        // The chair stays deactivated while Aurora sits there, and Skip reactivates it.
        FetchRequiredTarget("chair").Deactivate();
        
        // SetGlobalPosition places her directly, so there is no walk before the animation starts.
        actor.SetGlobalPosition(positionToStudy);
        actor.SetFacing(Direction.Up);
        actor.PlayAnimationOverload("computer_n", AnimationOverloadProperties.Loop | AnimationOverloadProperties.PauseUntilComplete);
        
        // Wait some time before player leave, to not end in same position as Aurora.
        yield return Wait.ForSeconds(1f);
        
        while (true)
            yield return Wait.NextFrame;
    }

    protected override void Skip()
    {
        var actor = FetchRequiredActor(NpcId.Aurora, ClothesKind.None, NpcInitializeFlags.DoNotActivate);
        actor.RemoveAnimationOverload();
        actor.Deactivate();
        FetchRequiredTarget("chair").Activate();
        FetchRequiredTarget("diary").RemoveOverrideSituation();
    }
}
