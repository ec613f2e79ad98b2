/*
 * Opens the "door" target a quarter second after the "trigger" target receives an interaction,
 * then moves to the Trigger state. ReactToSoulbond waits until the save records a ghost dash,
 * pauses 0.75 seconds, and then plays the first dialogue. A world freeze at any point ends the
 * wait or destroys the running talk.
 */
using Bang;
using Bang.Entities;
using Bang.StateMachines;
using Murder;
using Murder.Attributes;
using Murder.Services;
using Road.Assets;
using Road.Components;
using Road.Services;
using Murder.Core.Dialogs;

namespace Road.StateMachines;

public partial class DigitalTrainingPickFakeSoulbondStateMachine : CutsceneStateMachine
{
    [GameAssetId<BuffAsset>]
    public readonly Guid Soulbond = Guid.Empty;

    public DigitalTrainingPickFakeSoulbondStateMachine() : base()
    {
        State(WaitUntilTrigger);
    }

    public IEnumerator<Wait> WaitUntilTrigger()
    {
        Entity trigger = FetchRequiredTarget("trigger");
        yield return Wait.ForMessage<Murder.Messages.InteractMessage>(trigger);

        yield return Wait.ForSeconds(0.25f);

        FetchRequiredTarget("door").SendOpenMessage();

        yield return GoTo(Trigger);
    }

    public IEnumerator<Wait> ReactToSoulbond()
    {
        var save = SaveServices.GetOrCreateSave();

        while (true)
        {
            // A freeze makes the routine give up on the reaction entirely rather than resume it
            // later.
            if (World.TryGetUniqueFreezeWorld() != null)
                yield break;

            if (save.GameplayBlackboard.UsedGhostDash)
                break;

            // We haven't done the first dash, let's wait a bit
            yield return Wait.NextFrame;
        }

        // The deadline is measured against Game.Now and polled each frame, so a freeze during the
        // pause can still cancel it.
        float waitFor = Game.Now + 0.75f; // Give it time to breath

        while (true)
        {
            if (World.TryGetUniqueFreezeWorld() != null)
                yield break;

            if (Game.Now > waitFor)
                break;

            yield return Wait.NextFrame;
        }

        var talk = StartTalkOnNoFreeze(_dialogs[0]);
        while (talk.HasStateMachine())
        {
            if (World.TryGetUniqueFreezeWorld() != null)
            {
                // The talk is destroyed on a freeze, and the loop keeps polling until the talk no
                // longer has a state machine.
                talk.Destroy();
            }

            yield return Wait.NextFrame;
        }
    }
}
