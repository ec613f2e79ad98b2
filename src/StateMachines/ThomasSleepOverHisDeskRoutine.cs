/*
 * Walks Thomas by A* to before-desk, faces him left and waits a second. He is then placed at the
 * desk anchor in a looping sleep_table animation facing up, with his emote target activated and
 * playing zzz. Sleep idles every frame until stopped. Skip returns him to before-desk facing
 * right, clears the animation and deactivates the emote.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Utilities;
using Road.Services;
using System.Numerics;

namespace Road.StateMachines;

[Diagnostics.ImplementationStatus(Diagnostics.ImplementationStatusFlags.Implemented)]
public class ThomasSleepOverHisDeskRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        var thomas = FetchRequiredActor(Core.NpcId.Thomas);
        thomas.SetPathfind(FetchRequiredAnchor("before-desk"), Murder.Core.Ai.PathfindAlgorithmKind.Astar);

        while (thomas.IsMoving())
        {
            yield return Wait.NextFrame;
        }

        thomas.SetFacing(Murder.Helpers.Direction.Left);

        yield return Wait.ForSeconds(1);

        // The move to the desk anchor is instant and happens in the same frame as the animation
        // and facing change.
        thomas.SetGlobalPosition(FetchRequiredAnchor("desk"));
        Murder.Services.EntityServices.PlayAnimationOverload(thomas, "sleep_table", Murder.Services.AnimationOverloadProperties.FrameInFPS | Murder.Services.AnimationOverloadProperties.Loop);
        thomas.SetFacing(Murder.Helpers.Direction.Up);

        var emote = Road.Services.RoadDialogueServices.FetchEmoteTarget(thomas);
        // When no emote target is found, Thomas sleeps without the zzz animation.
        if (emote != null)
        {
            emote.Activate();
            Murder.Services.EntityServices.PlaySpriteAnimation(emote, "zzz");
        }

        yield return GoTo(Sleep);
    }

    protected IEnumerator<Wait> Sleep()
    {
        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    protected override void Skip()
    {
        var thomas = FetchRequiredActor(Core.NpcId.Thomas);
        thomas.SetGlobalPosition(FetchRequiredAnchor("before-desk"));
        thomas.SetFacing(Murder.Helpers.Direction.Right);
        thomas.RemoveAnimationOverload();

        var emote = Road.Services.RoadDialogueServices.FetchEmoteTarget(thomas);
        if (emote != null)
        {
            emote.Deactivate();
        }
    }
}
