/*
 * Runs a boss-fight loop in which an NPC comments on how the player is fighting. Each frame it
 * reads the save's blackboard, the time since the fight began and the player's health. It then
 * plays at most one of three dialogs from _dialogs through Talk. The three serialized flags make
 * each remark play only once and are stored with the state machine. A StartMessage switches the
 * machine to Respawn, which ends the loop.
 */
using Bang.Components;
using Bang.StateMachines;
using Murder.Attributes;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Interactions;
using Road.Messages;
using Road.Services;
using System.Collections.Generic;
using Bang;
using Bang.Entities;
using Road.Core.Dialogs;

namespace Road.StateMachines;
public partial class DigitalTrainingFangReactingWhileTrainingBossCutscene : CutsceneStateMachine
{
    [Serialize, HideInEditor] private bool _talkedAboutDash = false;
    [Serialize, HideInEditor] private bool _talkedAboutLackOfDash = false;
    [Serialize, HideInEditor] private bool _talkedAboutLowHealth = false;

    public readonly NpcEventReactionInteraction? OnDeath = null;

    public DigitalTrainingFangReactingWhileTrainingBossCutscene() // Change this function name when you change the class name.
    {
        State(Fight);
    }

    private IEnumerator<Wait> Fight()
    {
        RoadSaveData save = SaveServices.GetOrCreateSave();
        float startingHealth = save.Health;
        // The 4, 10 and 15 thresholds below are measured from this value; for a fight that starts
        // at 100, the dash remark is allowed only after 104.
        float startFighting = Murder.Game.Now;

        EntityServices.FetchTarget(Entity, World, "shadow");

        while (true)
        {
            // The lack-of-dash and low-health remarks wait until no line entity exists, while the
            // dash remark removes the line first and waits a frame before talking.
            bool shadowIsActive = World.TryGetUniqueEntityLine() != null;

            if (!_talkedAboutDash && startFighting + 4 < Murder.Game.Now && save.GameplayBlackboard.AttackedWithGhostDash)
            {
                if (shadowIsActive)
                {
                    Entity.RemoveLine();
                    yield return Wait.NextFrame;
                }

                _talkedAboutDash = true;

                Entity.SetAutomaticNextDialogue();
                yield return Wait.ForRoutine(Talk(_dialogs[0]));
            }

            if (!save.GameplayBlackboard.AttackedWithGhostDash && !_talkedAboutLackOfDash && startFighting + 15 < Murder.Game.Now && !shadowIsActive)
            {
                _talkedAboutLackOfDash = true;
                Entity.SetAutomaticNextDialogue();

                yield return Wait.ForRoutine(Talk(_dialogs[1]));
            }

            // Health must also differ from its value at the start of the fight, so a fight begun
            // at 5 or below stays silent until health changes.
            if (!_talkedAboutLowHealth && save.Health <= 5 && save.Health != startingHealth && startFighting + 10 < Murder.Game.Now && !shadowIsActive)
            {
                _talkedAboutLowHealth = true;
                Entity.SetAutomaticNextDialogue();

                yield return Wait.ForRoutine(Talk(_dialogs[2]));
            }

            // This is reached while a line is active and the dash remark did not fire, for example
            // within the first 4 seconds. Clearing the flag means the player must dash again later
            // for the remark to count it.
            if (!_talkedAboutDash && shadowIsActive && save.GameplayBlackboard.AttackedWithGhostDash)
            {
                // As long as we don't say we'll do it ourselves, reset the harpoon dash
                SaveServices.SetGameplayValue(nameof(GameplayBlackboard.AttackedWithGhostDash), false);
            }

            yield return Wait.NextFrame;
        }
    }

    protected override void OnMessage(IMessage message)
    {
        base.OnMessage(message);
        if (message is StartMessage)
        {
            SwitchState(Respawn); // Kills Fight and starts Respawn
        }
    }
}
