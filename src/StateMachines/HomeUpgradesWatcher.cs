/*
 * Polls the gameplay blackboard every frame for FixedWalls. The first time it is set, the "clean"
 * animation plays on up to three wall children of the "house" target. _fixedWalls carries the
 * Serialize attribute, so whether the walls were cleaned can be stored along with the machine.
 */
using Murder.Services;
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

namespace Road.StateMachines;


public class HomeUpgradesWatcher : CutsceneStateMachine
{
    [Serialize, HideInEditor]
    bool _fixedWalls = false;

    public HomeUpgradesWatcher()
    {
        State(WatchForChanges);
    }

    IEnumerator<Wait> WatchForChanges() {

        var save = SaveServices.GetOrCreateSave();

        while(true) {
            if (!_fixedWalls && save.GameplayBlackboard.FixedWalls) {
                FixWalls();
            }
            
            yield return Wait.NextFrame;
        }
    }

    void FixWalls() {

        // Each wall child lookup may return null, and a missing wall is simply not animated.
        var house = FetchRequiredTarget("house", nameof(FixWalls));

        var north = house.TryFetchChild("Walls_n");
        var south = house.TryFetchChild("Walls_down");
        var fg = house.TryFetchChild("Walls-FG");

        if (north != null) {
            EntityServices.PlaySpriteAnimation(north, "clean");
        }
        
        if (south != null) {
            EntityServices.PlaySpriteAnimation(south, "clean");
        }
        
        if (fg != null) {
            EntityServices.PlaySpriteAnimation(fg, "clean");
        }

        // Set after the animations so that later frames skip FixWalls.
        _fixedWalls = true;
    }
}
