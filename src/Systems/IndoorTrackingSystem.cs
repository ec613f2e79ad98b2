/*
 * Keeps the save's interior scenario in step with the player's tile. At startup and on each fixed
 * update the player entity is checked: the Interior scenario is pushed when the player stands on
 * an interior tile and popped when they leave it.
 */
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Services;

namespace Road.Systems;

[Filter(typeof(PlayerComponent))]
public class IndoorTrackingSystem : IStartupSystem, IFixedUpdateSystem
{
    public void Start(Context context)
    {
        if (!context.HasAnyEntity)
        {
            return;
        }

        TrackPlayer(context.World, context.Entity);
    }

    public void FixedUpdate(Context context)
    {
        if (!context.HasAnyEntity)
        {
            return;
        }

        TrackPlayer(context.World, context.Entity);
    }

    private void TrackPlayer(World world, Entity player)
    {
        RoadSaveData saveData = SaveServices.GetOrCreateSave();
        // Each branch returns early when TrackedInterior already matches the tile, so PushScenario
        // and PopScenario are only called when the state changes.
        if (MapServices.IsTileInterior(world, player))
        {
            if (saveData.TrackedInterior)
            {
                return;
            }
            saveData.PushScenario(GameScenario.Interior);
        }
        else
        {
            if (!saveData.TrackedInterior)
            {
                return;
            }
            saveData.PopScenario(GameScenario.Interior);
        }
    }
}
