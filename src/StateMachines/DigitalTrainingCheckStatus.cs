/*
 * Polls about once per second. It clears three temporary training flags in the save after each has
 * stayed set for a fixed time, and it marks the watering can flag once the quest item is owned.
 * Each timer field holds -1 while idle; otherwise it holds the Game.Now value at which its flag
 * was first seen set.
 */
using Bang.StateMachines;
using Murder;
using Road.Assets;
using Road.Core;
using Road.Core.Dialogs;
using Road.Services;

namespace Road.StateMachines;

public class DigitalTrainingCheckStatus : StateMachine
{
    /// <summary>
    /// Example: if the hit count is first seen above zero at Game.Now 10, the stamp becomes 10, and
    /// the count is reset to 0 on the first check after 17.
    /// </summary>
    float _triedHittingFangCooldown = -1;
    float _diedCooldown = -1;
    float _triedExitCooldown = -1;
    const float CooldownForReset = 7;

    public DigitalTrainingCheckStatus()
    {
        State(CheckEvery);
    }

    IEnumerator<Wait> CheckEvery()
    {
        var save = SaveServices.GetOrCreateSave();
        var roadLibrary = LibraryServices.GetRoadLibrary();

        while (true)
        {
            yield return Wait.ForSeconds(1f);
            
            // If the count drops to zero before the timeout, the timer returns to -1, so the next
            // hit starts a fresh period.
            if (save.GameplayBlackboard.TriedHittingWithSwordOnFang > 0)
            {
                if (_triedHittingFangCooldown == -1)
                {
                    _triedHittingFangCooldown = Game.Now;
                }
                if (Game.Now > _triedHittingFangCooldown + CooldownForReset)
                {
                    SaveServices.SetGameplayValue(nameof(GameplayBlackboard.TriedHittingWithSwordOnFang), 0);
                    _triedHittingFangCooldown = -1;
                }
            }
            else
            {
                _triedHittingFangCooldown = -1;
            }

            // Only ever sets this flag to true; nothing here clears it.
            if (save.HasItem(roadLibrary.Quests.WateringCan) && !save.GameplayBlackboard.HasWateringCanForMonica)
            {
                SaveServices.SetGameplayValue(nameof(GameplayBlackboard.HasWateringCanForMonica), true);
            }

            if (save.GameplayBlackboard.DiedRecentlyAtTrainingArea)
            {
                if (_diedCooldown == -1)
                {
                    _diedCooldown = Game.Now;
                }
                // Same stamp-and-clear pattern, with a fixed 45 second timeout.
                if (Game.Now > _diedCooldown + 45)
                {
                    SaveServices.SetGameplayValue(nameof(GameplayBlackboard.DiedRecentlyAtTrainingArea), false);
                    _diedCooldown = -1;
                }
            }

            if (save.GameplayBlackboard.TriedExitingEarlyAtTrainingArea)
            {
                if (_triedExitCooldown == -1)
                {
                    _triedExitCooldown = Game.Now;
                }
                // The early-exit flag uses a 5 second timeout.
                if (Game.Now > _triedExitCooldown + 5)
                {
                    SaveServices.SetGameplayValue(nameof(GameplayBlackboard.TriedExitingEarlyAtTrainingArea), false);
                    _triedExitCooldown = -1;
                }
            }
            
            yield return Wait.NextFrame;
        }
    }
}
