/*
 * Polls the quest blackboard every frame for FixedSwimmingPool. Once the flag is set,
 * FixSwimmingPool switches the pool area to its opened look and the routine stops. That means
 * hiding the pump's solid cable and the closed pool and bath, activating the bath water, and
 * setting the sign's building status to Opened.
 */
using System.Collections.Generic;
using Bang.Components;
using Bang.StateMachines;
using Bang.Entities;
using Murder.Attributes;
using Road.Messages;
using Bang.Components;
using Murder.Components;
using Murder.Serialization;
using Murder.Assets;
using Murder.Utilities;
using Bang;
using static Murder.Services.EntityServices;
using Murder.Utilities.Attributes;
using Road.Assets;
using Road.Services;
using Murder.Core.Graphics;
using Road.Components;

namespace Road.StateMachines;

public class SwimmingPoolWatcher : CutsceneStateMachine
{
    public SwimmingPoolWatcher()
    {
        State(WatchForChanges);
    }

    IEnumerator<Wait> WatchForChanges() {

        var save = SaveServices.GetOrCreateSave();

        while(true) {
            if (save.QuestBlackboard.FixedSwimmingPool) {
                FixSwimmingPool();
                // Wait.Stop ends the routine, so FixSwimmingPool runs once.
                yield return Wait.Stop;
            }
            
            yield return Wait.NextFrame;
        }
    }

    void FixSwimmingPool() {
        // The "cable-solid" child is optional, while the "water-pump" target itself is required.
        FetchRequiredTarget("water-pump", "FixSwimmingPool")
            .TryFetchChild("cable-solid")?.Deactivate();

        var closedPool = FetchRequiredTarget("closed-pool", "FixSwimmingPool");
        var closedBath = FetchRequiredTarget("closed-bath", "FixSwimmingPool");
        var bath = FetchRequiredTarget("bath", "FixSwimmingPool");

        closedPool.Deactivate();
        closedBath.Deactivate();

        var bathWater = bath.TryFetchChild("Bath");
        bathWater?.Activate();
        // Activates the bath water and then removes its ActivateOnStart component. Both steps are
        // skipped if the "Bath" child is absent.
        bathWater?.RemoveActivateOnStart();

        var sign = FetchRequiredTarget("sign", "FixSwimmingPool");
        sign.SetBuildingStatus(BuildingStatus.Opened);
    }
}
