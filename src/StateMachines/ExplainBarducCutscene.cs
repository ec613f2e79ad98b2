/*
 * Walks the player through the Barduc game in dialogue steps: it waits for card selection and then
 * for the move-piece turn. It pauses the manager's state machine around each talk and sends a
 * revert afterwards. It then watches the running game until the manager entity is no longer
 * active. On each StartMessage it plays a win or loss player event and possibly the third
 * dialogue, and at the end it makes a fast cinematic transition back. OnMessage and Explain share
 * only the _onNotified flag.
 */
using Murder.Attributes;
using System.Collections.Immutable;
using System.Collections.Generic;
using Murder.Components;
using Murder.Services;
using Bang.StateMachines;
using Bang.Components;
using Bang.Entities;
using Bang;
using Murder;

namespace Road.StateMachines;
[DoNotPersistEntityOnSave]
public class ExplainBarducCutscene : CutsceneStateMachine
{
    /// <summary>
    /// Dialogues by index: 0 for card selection, 1 for moving a piece, and 2 for discards and
    /// post-game talk.
    /// </summary>
    public readonly ImmutableArray<SituationComponent> Tutorial = [];

    public ExplainBarducCutscene() : base() 
    {
        State(Explain);
    }
    public ExplainBarducCutscene(ImmutableArray<SituationComponent> dialogues) : this()
    {
        Tutorial = dialogues;
    }
    protected IEnumerator<Wait> Explain()
    {
        Entity.SetStateWatcher();

        var manager = World.TryGetUniqueEntityBarducManager();

        // Indexes 0, 1 and 2 are read later, so three entries are needed beyond this check.
        if (Tutorial.Length <= 0 || manager is null)
        {
            yield return Wait.Stop;
            yield break;
        }

        manager.SetDoNotPause();
        {
            // Wait until the game starts
            var waitUntil = Game.Now + 4f;

            while (Game.Now < waitUntil)
            {

                if (manager.GetBarducManager().State is Barduc.BarducState.PlayerTurn_SelectCard)
                {
                    break;
                }
                yield return Wait.NextFrame;
            }
            manager.SetPauseStateMachineUpdate();
        }
        {
            // Select the card tutorial
            yield return Wait.ForRoutine(Talk(Tutorial[0]));
        }
        manager.RemovePauseStateMachineUpdate();
        manager.SendRevertMessage();
        var save = Services.SaveServices.GetOrCreateSave();
        {
            // If we are discarding it means that the player has completed the tutorial successfully
            // Discard cards
            while (true)
            {
                // Checked every frame, so the discard dialogue plays again on each pass while the
                // flag stays set.
                if (save.StateBlackboard.Barduc_ChooseDiscard)
                {
                    manager.SetPauseStateMachineUpdate();
                    yield return Wait.ForRoutine(Talk(Tutorial[2]));
                    manager.RemovePauseStateMachineUpdate();
                }

                if (manager.GetBarducManager().State is Barduc.BarducState.PlayerTurn_MovePiece)
                {
                    break;
                }

                yield return Wait.NextFrame;
            }
            manager.SetPauseStateMachineUpdate();
        }
        {
            // Move the piece tutorial
            yield return Wait.ForRoutine(Talk(Tutorial[1]));
        }
        // Revert the manager to the start
        manager.RemovePauseStateMachineUpdate();
        manager.SendRevertMessage();
        // First set the blackboard variables
        Barduc.BarducGameManager.ResetBlackboardVariables();

        // Wait until the game ends
        while (true)
        {
            if (!manager.IsActive)
            {
                break;
            }

            // Set by OnMessage; several StartMessages within one frame collapse into a single
            // pass.
            if (_onNotified)
            {
                if (save.StateBlackboard.Barduc_JustWon)
                {
                    Services.PlayerServices.PlayPlayerEvent(World, "video-game-winning");
                }
                if (save.StateBlackboard.Barduc_JustLost)
                {
                    Services.PlayerServices.PlayPlayerEvent(World, "video-game-loosing");
                }

                // Unlike the discard step, this talk runs only if World.HasDialogue reports
                // Tutorial[2] for the entity.
                if (World.HasDialogue(Entity, Tutorial[2]))
                {
                    manager.SetPauseStateMachineUpdate();
                    yield return Wait.ForRoutine(Talk(Tutorial[2]));
                    manager.RemovePauseStateMachineUpdate();
                }

                // Reset the state game state machines
                Barduc.BarducGameManager.ResetBlackboardVariables();
                // Cleared after handling so the next StartMessage runs this block again.
                _onNotified = false;
            }

            yield return Wait.NextFrame;
        }

        // Reached only once the manager entity is no longer active.
        Services.CinematicServices.FastTransitionBack(World, out _);
    }

    private bool _onNotified = false;
    protected override void OnMessage(IMessage message)
    {
        // Base handling runs first; only StartMessage is acted on here.
        base.OnMessage(message);
        switch (message)
        {
            case Road.Messages.StartMessage:
            {
                _onNotified = true;
                return;
            }
        }
    }
}
