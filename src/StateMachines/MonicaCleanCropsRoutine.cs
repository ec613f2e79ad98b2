/*
 * Runs a coroutine in which the Monica actor visits each tile target tile0 to tile5 that holds an
 * active "Plant" child. At each one she walks below the plant, plays a cleaning animation, sets
 * the plant sprite back to "planted" and removes processing and wet state from the parent tile.
 * Skip leaves the end state directly: it activates the "equip" target, clears the actor's
 * animation overload and resets all six tiles through ResetCrops. FindTile and ResetPlant use the
 * same lookup of tile{index} and its "Plant" child.
 */
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Services;
using Road.Assets;
using Road.Core;
using Road.Diagnostics;
using Road.Services;
using System.Collections.Generic;
using System.Numerics;

namespace Road.StateMachines;

[ImplementationStatus(ImplementationStatusFlags.Implemented)]
public class MonicaCleanCropsRoutine : RoutineStateMachine
{
    public MonicaCleanCropsRoutine()
    {
    }

    protected override IEnumerator<Wait> Go()
    {
        Entity monica = FetchRequiredActor(NpcId.Monica, flags: NpcInitializeFlags.DoNotActivate);
        for (int i = 0; i < 6; i++)
        {
            // FindTile gives null for a missing tile or an inactive plant, so those indices are
            // passed over without a line or a walk.
            Entity? plant = FindTile(i);
            if(plant is not null)
            {
                Say("I think I'll clean up this pot.");
                // The stand point is 12 units below the anchor; an anchor at (100, 50) sends the
                // actor to (100, 62).
                var anchor = plant.Get<AnchorComponent>().Point + new Vector2(0, 12);
                monica.SetFacing(Murder.Helpers.Direction.Down);
                yield return monica.PathfindToAndWait(anchor);
                // Facing is set again after the walk so the cleaning animation plays facing down.
                monica.SetFacing(Murder.Helpers.Direction.Down);
                EntityServices.PlayAnimationOverload(monica, "clean_crop");
                // The 0.4-second pause lets the cleaning animation run before the plant sprite
                // changes.
                yield return Wait.ForSeconds(0.4f);
                plant.PlaySpriteAnimation(new List<string>()
                {
                    "planted"
                });
                // Wet and processing state belong to the parent tile, not the plant, and the
                // parent may be absent, so both removals are null-conditional.
                Entity? tile = plant.TryFetchParent();
                tile?.RemoveProcessingItem();
                tile?.RemoveWet();
            }
        }
    }
    /// <summary>
    /// Returns the tile's "Plant" child only when it exists and is active, otherwise null.
    /// </summary>
    Entity? FindTile(int index)
    {
        Entity crop = EntityServices.FetchTarget(Entity, World, $"tile{index}");
        if (crop is null)
        {
            return null;
        }
        Entity plantedCrop = crop.TryFetchChild("Plant");
        if (plantedCrop is not null)
        {
            if (plantedCrop.IsActive)
            {
                return plantedCrop;
            }
        }
        return null;
    }
    /// <summary>
    /// Clears one tile. An active plant is set to the "planted" sprite and deactivated, squish and
    /// scale are removed from any plant that is found, and the tile loses its crop, processing and
    /// wet state.
    /// </summary>
    static void ResetPlant(World world, Entity target, int index)
    {
        SaveServices.GetOrCreateSave();
        Entity crop = EntityServices.FetchTarget(target, world, $"tile{index}");
        if (crop is null)
        {
            return;
        }

        Entity plantedCrop = crop.TryFetchChild("Plant");
        if (plantedCrop is not null)
        {
            if (plantedCrop.IsActive)
            {
                EntityServices.PlaySpriteAnimation(plantedCrop, new string[] { "planted" });
                plantedCrop.Deactivate();
            }
            plantedCrop.RemoveSquish();
            plantedCrop.RemoveScale();
        }
        crop.RemoveCrop();
        crop.RemoveProcessingItem();
        crop.RemoveWet();
    }

    void ResetCrops(World world, Entity target)
    {
        for (int i = 0; i < 6; i++)
        {
            ResetPlant(world, target, i);
        }
    }

    protected override void Skip()
    {
        // The equip target is activated and the overload cleared before the six tiles are reset.
        FetchRequiredTarget("equip", "Skip").Activate();
        FetchRequiredActor(NpcId.Monica, ClothesKind.None, NpcInitializeFlags.DoNotActivate, "Skip").RemoveAnimationOverload();
        ResetCrops(World, Entity);
    }
}
