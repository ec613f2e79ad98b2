/*
 * Moves Laika into a hot tub and keeps her soaking there. Go pathfinds her to "before-tub", faces
 * her right, waits one second and hands off to ApplyMakeup. ApplyMakeup snaps her onto the "tub"
 * anchor, loops "relax_hottub", swaps her to beach clothes, overrides her reflection and, one
 * frame later, clips her sprite. Skip undoes each of these changes and returns her to
 * "before-tub".
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder.Core.Ai;
using Murder.Helpers;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using System.Collections.Generic;
using System.Numerics;

namespace Road.StateMachines;

[ImplementationStatus(ImplementationStatusFlags.Implemented)]
public class LaikaRelaxAtHotSpringsRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        var laika = FetchRequiredActor(NpcId.Laika, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(Go));

        laika.SetPathfind(FetchRequiredAnchor("before-tub", nameof(Go)), PathfindAlgorithmKind.Astar);
        while (laika.IsMoving())
        {
            yield return Wait.NextFrame;
        }
        laika.SetFacing(Direction.Right);

        yield return Wait.ForSeconds(1.0f);

        yield return GoTo(ApplyMakeup);
    }

    protected IEnumerator<Wait> ApplyMakeup()
    {
        var laika = FetchRequiredActor(NpcId.Laika, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(ApplyMakeup));

        laika.SetPosition(FetchRequiredAnchor("tub", nameof(ApplyMakeup)));

        EntityServices.PlayAnimationOverload(laika, "relax_hottub", AnimationOverloadProperties.Loop | AnimationOverloadProperties.Persistent);

        laika.SetNpcClothing(ClothesKind.Beach);
        laika.SetOverrideReflection(new Vector2(0, 8));

        // One full frame passes between the clothing and animation changes above and the clipping
        // rect below.
        yield return Wait.NextFrame;

        laika.SetSpriteClippingRect(-1, -1, -1, 20, default);

        // This endless frame loop means the state never finishes by itself.
        while (true)
        {
            yield return Wait.NextFrame;
        }
    }

    /// <summary>
    /// Undoes every change made in the tub: position, facing, animation, reflection, clipping and
    /// clothing.
    /// </summary>
    protected override void Skip()
    {
        var laika = FetchRequiredActor(NpcId.Laika, ClothesKind.None, NpcInitializeFlags.DoNotActivate, nameof(Skip));

        laika.SetGlobalPosition(FetchRequiredAnchor("before-tub", nameof(Skip)));
        laika.SetFacing(Direction.Right);
        laika.RemoveAnimationOverload();
        laika.RemoveOverrideReflection();
        laika.RemoveSpriteClippingRect();
        laika.RemoveNpcClothing();
    }
}
