/*
 * Waters tiles tile0 to tile5 in order. The Monica actor plays a flipped "watering_can" animation
 * while a separate "watering_can_pour" entity plays "pour" beside the tile. The tile is then
 * marked wet and its plant, if one exists, is squished. The routine ends on "idle". Skip clears
 * the overload and sets the farm state through FarmServices.PlantCropsForNpc.
 */
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Diagnostics;
using Road.Services;
using System.Collections.Generic;
using System.Numerics;

namespace Road.StateMachines;

public class MonicaTendCropsRoutine : RoutineStateMachine
{
    protected override IEnumerator<Wait> Go()
    {
        Bang.Entities.Entity monica = FetchRequiredActor(Core.NpcId.Monica, flags: NpcInitializeFlags.DoNotActivate);

        for (int i = 0; i < 6; i++)
        {
            // The tile is used without a null check, so each of tile0 to tile5 has to resolve.
            Bang.Entities.Entity crop = EntityServices.FetchTarget(Entity, World, $"tile{i}");
            Bang.Entities.MurderEntityExtensions.SetFacing(monica, Murder.Helpers.Direction.Down);
            var animation = AnimationServices.CreateAnimation(World, "watering_can", ClothesKind.Gameplay);
            animation.Flip = Murder.Helpers.FlippedKind.FlipH;
            monica.SetAnimationOverload(animation);
            // The pour starts 0.07 seconds into the watering animation, and the tile turns wet 0.5
            // seconds after that.
            yield return Wait.ForSeconds(0.07f);
            Bang.Entities.MurderEntityExtensions.PlaySprite(Entity.FetchEntity("watering_can_pour"), "pour");
            // The pour entity goes 12 units left of and 4 below the anchor; an anchor at (100, 50)
            // puts it at (88, 54).
            Murder.Utilities.PositionExtensions.SetGlobalPosition(Entity.FetchEntity("watering_can_pour"), crop.Get<AnchorComponent>().Point + new Vector2(-12f, 4f));
            yield return Wait.ForSeconds(0.5f);
            crop.AddWet();
            // A tile without a plant skips the squish, but a plant that is present must carry a
            // SquishyComponent.
            crop.TryFetchChild("Plant")?.Get<SquishyComponent>().DoSquish(new Vector2(1.1f, 0.9f), new Vector2(1.5f, 0.9f), 20);
        }
        monica.SetAnimationOverload(AnimationServices.CreateAnimation(World, "idle"));
        yield break;
    }

    protected override void Skip()
    {
        FetchRequiredActor(Core.NpcId.Monica, flags: NpcInitializeFlags.DoNotActivate).RemoveAnimationOverload();
        FarmServices.PlantCropsForNpc(World, Entity, Core.NpcId.Monica);
    }
}
