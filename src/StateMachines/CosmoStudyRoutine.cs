/*
 * Walks Cosmo to the "Study" anchor, then takes over the look of the "Study" target. The target is
 * made invisible, Cosmo plays the "cosmo" animation of the target's sprite at its global position,
 * and his dialogue balloon target is raised. _previousBalloonY carries the balloon's original Y
 * from Study to Skip. Skip restores that Y, his normal animation, and the target's "empty"
 * animation and alpha, then deactivates the target's interaction entity and clears its override
 * situation.
 */
using System.Collections.Generic;
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Helpers;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using Murder.Attributes;

namespace Road.StateMachines;

[ImplementationStatus(ImplementationStatusFlags.Implemented)]
public class CosmoStudyRoutine : RoutineStateMachine
{
    /// <summary>
    /// Serialized so the saved Y is kept between Study and Skip; -33 is the value Skip writes back
    /// if Study never stored one.
    /// </summary>
    [Serialize, HideInEditor]
    private float _previousBalloonY = -33f;

    protected override IEnumerator<Wait> Go()
    {
        Entity actor = FetchRequiredActor(NpcId.Cosmo, flags: NpcInitializeFlags.DoNotActivate);
        actor.SetPathfind(FetchRequiredAnchor("Study"));
        while (RoadEntityServices.IsMoving(actor))
        {
            yield return Wait.NextFrame;
        }
        actor.SetFacing(Direction.Down);
        // Half-second pause after he turns down and before the look switches to the target's
        // sprite.
        yield return Wait.ForSeconds(0.5f);
        yield return GoTo(Study);
    }

    protected IEnumerator<Wait> Study()
    {
        Entity actor = FetchRequiredActor(NpcId.Cosmo, flags: NpcInitializeFlags.DoNotActivate);
        Entity target = FetchRequiredTarget("Study"); // Turns off bed for Cosmo's face to come up

        target.SetAlpha(0f);
        var sprite = target.GetSprite();
        actor.PlayAnimationOverload("cosmo", customSprite: sprite.AnimationGuid);

        actor.SetPosition(target.GetGlobalPosition());

        Entity? balloonTarget = RoadDialogueServices.FetchBalloonTarget(actor);
        if (balloonTarget is not null)
        {
            var pos = balloonTarget.GetPosition().ToVector2();
            _previousBalloonY = pos.Y;

            // Example: a balloon at Y -33 is moved to -44, and Skip later puts it back at -33.
            balloonTarget.SetPosition(pos.X, pos.Y - 11);
        }

        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    protected override void Skip()
    {
        Entity cosmo = FetchRequiredActor(NpcId.Cosmo, flags: NpcInitializeFlags.DoNotActivate);

        cosmo.Activate();
        cosmo.SetPosition(FetchRequiredAnchor("Study"));
        cosmo.SetFacing(Direction.Down);

        cosmo.RemoveAnimationOverload();

        Entity? balloonTarget = RoadDialogueServices.FetchBalloonTarget(cosmo);
        if (balloonTarget is not null)
        {
            var pos = balloonTarget.GetPosition().ToVector2();
            balloonTarget.SetPosition(pos.X, _previousBalloonY);
        }

        Entity target = FetchRequiredTarget("Study");
        target.PlaySpriteAnimation("empty");
        target.RemoveAlpha();

        var interactetTarget = NpcServices.InteractionTarget(target);
        
        interactetTarget.Deactivate();
        DialogueServices.RemoveOverrideSituation(interactetTarget);
    }
}
