/*
 * Watches the backpack tutorial. Every 10 seconds it checks whether the quest backpack is
 * equipped, and if it is only held, it resets the Equip tutorial. Once the backpack is equipped it
 * requests the EquipBackpack tutorial, then waits until that tutorial completes or the backpack is
 * unequipped. An already completed tutorial destroys the entity at once.
 */
using Bang.StateMachines;
using Murder;
using Road.Core.Blackboards;
using Road.Services;
using System.Collections.Generic;

namespace Road.StateMachines;

public class ReinforceBackpackTutorialStateMachine : StateMachine
{
    public ReinforceBackpackTutorialStateMachine() : base()
    {
        State(PickItem);
    }

    private IEnumerator<Wait> PickItem()
    {
        var startedAt = Game.Now;
        var library = LibraryServices.GetRoadLibrary();
        var save = SaveServices.GetOrCreateSave();
        if (save.TutorialBlackboard.EquipBackpackCompleted)
        {
            Entity.Destroy();
            yield break;
        }
        

        // Stage 1: Wait until player equips the backpack.
        while (true)
        {
            yield return Wait.NextFrame;
            // Skips checks until 10 s have passed since startedAt; for example, with a start at 5
            // s, the first check runs at 15 s.
            if (startedAt + 10 > Game.Now)
                continue;
            
            if (save.IsItemEquipped(library.Quests.Backpack))
                break; // Got the backpack!

            if (save.HasItem(library.Quests.Backpack))
            {
                // Reset the tutorial
                SaveServices.ResetTutorial(Road.Core.Blackboards.Tutorial.Equip);
            }
            // Restarts the 10 s wait after each failed check.
            startedAt = Game.Now;
        }

        // Player is already done, all good!
        if (save.TutorialBlackboard.EquipBackpackCompleted)
        {
            Entity.Destroy();
            yield break;
        }

        // Let's show it!
        SaveServices.RequestTutorial(Tutorial.EquipBackpack, true);

        // Wait until it's done.
        do 
        {
            yield return Wait.NextFrame;
        } while (!save.TutorialBlackboard.EquipBackpackCompleted && save.IsItemEquipped(library.Quests.Backpack));

        Entity.Destroy();
    }
}
