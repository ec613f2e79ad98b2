/*
 * When a world with this system starts, sets the save flags for being inside the simulation. It
 * sets virtual clothes and the sound values, clears IsFangHere and deactivates
 * SwordReactionSystem, then initializes the player and sets its health to the maximum. On exit, it
 * reverts the sound and simulation flags. It sets IsFangHere again only when
 * StopDataMiningStoryState is 2 or more.
 */
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Road.Components;
using Road.Core;
using Road.Services;

namespace Road.Systems;

[Filter(typeof(PlayerComponent))]
public class CrossSimulationSystem : IStartupSystem, IExitSystem
{
    #region Lifecycle
    public void Start(Context context)
    {
        SaveServices.SetGameplayValue("FionaClothes", 3); // 3 is for Virtual
        SaveServices.SetSoundValue("Unrealism", true);
        SaveServices.SetSoundValue("VirtualClothes", 1);
        SaveServices.SetGameplayValue("IsInsideSimulation", true);
        SaveServices.SetGameplayValue("IsFangHere", false);
        context.World.DeactivateSystem<SwordReactionSystem>();

        var save = SaveServices.GetOrCreateSave();
        // The context filters on PlayerComponent, so Entity is read only when a player exists.
        Entity? player = context.HasAnyEntity ? context.Entity : null;
        if (player is not null)
        {
            PlayerServices.InitializePlayer(context.World, player);
            save.SetPlayerHealth(context.World, save.MaxHealthWithModifier);
        }
    }

    public void Exit(Context context)
    {
        SaveServices.SetSoundValue("Unrealism", false);
        SaveServices.SetSoundValue("VirtualClothes", 0);
        SaveServices.SetGameplayValue("IsInsideSimulation", false);
        if (SaveServices.GetOrCreateSave().QuestBlackboard.StopDataMiningStoryState >= 2)
        {
            SaveServices.SetGameplayValue("IsFangHere", true);
        }
    }
    #endregion
}
