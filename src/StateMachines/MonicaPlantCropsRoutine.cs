/*
 * Plants tiles tile0 to tile4 in order. For each tile the Monica actor says a line, and a seed
 * target s{i} is shown 8 units below the tile's anchor during a flipped "plant_seed" animation.
 * The seed is then hidden, the tile's "Plant" child is activated and the tile is marked wet before
 * she returns to "idle". Skip clears the overload and leaves the planted state to
 * FarmServices.PlantCropsForNpc.
 */
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using System.Collections.Generic;
using System.Numerics;

namespace Road.StateMachines;

public class MonicaPlantCropsRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        Entity monica = FetchRequiredActor(NpcId.Monica, flags: NpcInitializeFlags.DoNotActivate);

        // This routine covers five tiles, while the clean and tend routines loop over six.
        for (int i = 0; i < 5; i++)
        {
            Entity crop = EntityServices.FetchTarget(Entity, World, $"tile{i}");
            Say("Ooh, soft soil!");
            yield return Wait.ForSeconds(0.2f);
            Entity seed = EntityServices.FetchTarget(Entity, World, $"s{i}");
            seed.Activate();
            // An anchor at (40, 20) puts the seed at (40, 28).
            Murder.Utilities.PositionExtensions.SetGlobalPosition(seed, crop.Get<AnchorComponent>().Point + new Vector2(0, 8));
            var animation = AnimationServices.CreateAnimation(World, "plant_seed", ClothesKind.None);
            animation.Flip = Murder.Helpers.FlippedKind.FlipH;
            monica.SetAnimationOverload(animation);
            yield return Wait.ForSeconds(0.085f);
            // After the 0.085-second pause the seed sprite gives way to the tile's plant.
            seed.Deactivate();
            // A tile without a "Plant" child is still marked wet.
            crop.TryFetchChild("Plant")?.Activate();
            crop.AddWet();
            monica.SetAnimationOverload(AnimationServices.CreateAnimation(World, "idle"));
        }
    }

    protected override void Skip()
    {
        FetchRequiredActor(NpcId.Monica, flags: NpcInitializeFlags.DoNotActivate).RemoveAnimationOverload();
        FarmServices.PlantCropsForNpc(World, Entity, NpcId.Monica);
    }
}
