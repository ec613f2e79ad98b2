/*
 * Puts Monica at the swamp's "tree" anchor in a kneeling mushroom-picking pose and holds it
 * without end. The pose is built by the public static MonicaCollectMushrooms, which works on any
 * entity passed in. Skip calls RevertCollectMushrooms to remove the animation overload and the
 * drop shadow override.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder.Core.Geometry;
using Murder.Helpers;
using Murder.Services;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using System.Collections.Generic;

namespace Road.StateMachines;

[ImplementationStatus(ImplementationStatusFlags.Implemented)]
public class MonicaAtSwampRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        var monica = FetchRequiredActor(NpcId.Monica, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(Go));
        monica.SetPosition(FetchRequiredAnchor("tree", nameof(Go)));
        MonicaCollectMushrooms(monica);

        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    protected override void Skip()
    {
        var monica = FetchRequiredActor(NpcId.Monica, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(Skip));
        RevertCollectMushrooms(monica);
    }

    public static void MonicaCollectMushrooms(Entity monica)
    {
        EntityServices.PlayAnimationOverload(monica, "knee_se", AnimationOverloadProperties.Loop | AnimationOverloadProperties.Persistent);
        monica.SetFacing(Direction.DownLeft);
        // The drop shadow is moved by the point (-3, 0) for the duration of this pose.
        monica.SetOverrideDropShadow(new Point(-3, 0));

        // These three animation names are used when she speaks. StickyMovement is set as their
        // properties.
        var animationOnSpeak = new OverrideOnSpeakAnimationComponent("knee_up_se", "idle_s", "knee_down_se")
        {
            Properties = AnimationOverloadProperties.StickyMovement
        };
        monica.SetOverrideOnSpeakAnimation(animationOnSpeak);
    }

    public static void RevertCollectMushrooms(Entity monica)
    {
        monica.RemoveAnimationOverload();
        monica.RemoveOverrideDropShadow();
        monica.RemoveOverrideAgentSpeed();
    }
}
