/*
 * Walks the Monica actor to the "plant" anchor and then runs the "farm_with_hoe" animation through
 * 30 passes. A pass counts each time the animation reaches frame 8, and the "hoe" target is
 * activated on pass 27. The routine ends by waiting for frame 27 and clearing the overload. Skip
 * activates "equip" and clears the overload.
 */
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using System.Collections.Generic;
using System.Numerics;
using Murder.Components;

namespace Road.StateMachines;

public class MonicaFarmInCornRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        Entity monica = FetchRequiredActor(NpcId.Monica, flags: NpcInitializeFlags.DoNotActivate);

        Vector2 vec = FetchRequiredAnchor("plant");
        monica.SetPathfind(vec);

        while (monica.IsMoving())
            yield return Wait.NextFrame;

        bool grabbedHoe = false;
        for (int i = 0; i < 30; i++)
        {
            // The overload is started only when none is present, so a running animation is not
            // restarted on every pass.
            if (!monica.HasComponent<AnimationOverloadComponent>())
            {
                monica.PlayAnimationOverload("farm_with_hoe");
            }
            yield return Wait.ForSeconds(0.02f);
            // The loop yields at least one frame before it reads CurrentFrame, then keeps yielding
            // until the animation is on frame 8.
            do
            {
                yield return Wait.NextFrame;
            } while (monica.GetAnimation().CurrentFrame != 8);

            // i == 27 is the 28th pass, so the hoe appears after the 28th arrival at frame 8.
            if (i == 27 && !grabbedHoe)
            {
                FetchRequiredTarget("hoe").Activate();
            }
        }

        // After the last pass the overload stays until frame 27, then it is removed.
        while (monica.GetAnimation().CurrentFrame != 27)
        {
            yield return Wait.NextFrame;
        }

        monica.RemoveAnimationOverload();
    }

    protected override void Skip()
    {
        FetchRequiredTarget("equip", "Skip").Activate();
        FetchRequiredActor(NpcId.Monica, flags: NpcInitializeFlags.DoNotActivate, clothes: ClothesKind.None).RemoveAnimationOverload();
    }
}
