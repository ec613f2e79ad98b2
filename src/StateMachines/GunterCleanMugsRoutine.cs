/*
 * Opens the door's building and brings Gunter to clean1. Clean then loops: wait for arrival, play
 * a looping clean_se overload for Random.Next(10, 15) seconds, stop it, pick one of three anchors
 * and start walking. Skip moves Gunter outside, clears the overload and closes the building.
 */
using Bang.Components;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Core.Ai;
using Murder.Helpers;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using System.Numerics;

namespace Road.StateMachines;

[ImplementationStatus(ImplementationStatusFlags.ImplementedButNoArt)]
public class GunterCleanMugsRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        Entity building = FetchRequiredTarget("door");
        // Go sends true to the door target; Skip sends false.
        building.SendToggleBuildingMessage(true);

        Entity gunter = FetchRequiredActor(NpcId.Gunter, ClothesKind.None, NpcInitializeFlags.DoNotActivate);

        // In camera he walks to clean1; otherwise he is placed there directly.
        if (gunter.HasInCamera())
        {
            gunter.SetPathfind(FetchRequiredAnchor("clean1"));

            while (gunter.IsMoving())
            {
                yield return Wait.NextFrame;
            }
        }
        else
        {
            gunter.SetGlobalPosition(FetchRequiredAnchor("clean1"));
        }

        yield return GoTo(Clean);
    }


    /// <summary>
    /// Refetches the actor because Go's locals do not carry over. Each pass first waits for the
    /// walk started by Go or by the previous pass to finish.
    /// </summary>
    protected IEnumerator<Wait> Clean()
    {
        Entity gunter = FetchRequiredActor(NpcId.Gunter, ClothesKind.None, NpcInitializeFlags.DoNotActivate);

        while (true)
        {
            while (gunter.IsMoving())
            {
                yield return Wait.NextFrame;
            }

            yield return Wait.ForSeconds(1);

            gunter.PlayAnimationOverload("clean_se", AnimationOverloadProperties.IgnoreProgress | AnimationOverloadProperties.Loop, 0);

            // Clean
            yield return Wait.ForSeconds(Murder.Game.Random.Next(10, 15));
            gunter.RemoveAnimationOverload();

            yield return Wait.ForSeconds(1);

            // Next(3) gives 0, 1 or 2, which map to clean1, clean2 and clean3; the discard arm
            // takes 2. The pick can repeat the current anchor.
            Vector2 anchor = Murder.Game.Random.Next(3) switch
            {
                0 => FetchRequiredAnchor("clean1"),
                1 => FetchRequiredAnchor("clean2"),
                _ => FetchRequiredAnchor("clean3"),
            };

            // The walk starts here and is not awaited; the IsMoving loop at the top of the next
            // pass waits for it.
            gunter.SetPathfind(anchor);

            // Next time do this again!
        }
    }


    /// <summary>
    /// Teleports Gunter to outside facing left, wherever he stands.
    /// </summary>
    protected override void Skip()
    {
        Entity gunter = FetchRequiredActor(NpcId.Gunter, ClothesKind.None, NpcInitializeFlags.DoNotActivate);
        gunter.SetPosition(FetchRequiredAnchor("outside"));

        gunter.SetFacing(Direction.Left);
        gunter.RemoveAnimationOverload();

        FetchRequiredTarget("door").SendToggleBuildingMessage(false);
    }
}
