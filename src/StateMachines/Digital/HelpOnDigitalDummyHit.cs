/*
 * After a StartMessage, watches a training dummy and offers help when the player keeps landing
 * failed attacks on it. Every frame it reads the last-hit value from the dummy's "heart" child and
 * counts each change to a value below 1 as a failure. Every third failure sets a blackboard flag,
 * then either plays an emote on the sword NPC or runs the first dialog of this cutscene.
 */
using Bang;
using Bang.Components;
using Murder;
using Road.Components;
using Road.Core;
using Road.Messages;
using Road.Services;
using Bang.StateMachines;
using Bang.Entities;
using Murder.Diagnostics;

namespace Road.StateMachines.Digital;

public class HelpOnDigitalDummyHit: CutsceneStateMachine
{

    public HelpOnDigitalDummyHit()
    {
        State(WaitUntilNeeded);
    }

    public IEnumerator<Wait> WaitUntilNeeded()
    {
        yield return Wait.ForMessage<StartMessage>();
        yield return GoTo(CheckForHelp);
    }

    // Make him ask for something else to do! 
    public IEnumerator<Wait> CheckForHelp()
    {
        Entity dummy = FetchRequiredTarget("dummy");
        Entity? dummyFace = dummy.TryFetchChild("heart");
        if (dummyFace is null)
        {
            GameLogger.Error("Unable to set dummy tutorial");
            yield break;
        }

        Entity? sword = NpcServices.FindEntityWithNpcId(World, NpcId.Sword);

        int failedAttempts = 0;
        int lastLastHit = 0;
        int hitsBeforeHelp = 0;
        while (true)
        {
            int lastHit = dummyFace.TryGetComboDisplayReceiver()?.LastHit ?? 0;
            // Only changes count, so repeated frames with the same value add nothing; because the
            // tracker starts at 0, an initial reading of 0 is ignored.
            if (lastHit != lastLastHit)
            {
                lastLastHit = lastHit;
                if (lastHit < 1)
                {
                    failedAttempts++;
                }
                if (failedAttempts > 2)
                {
                    if (!SaveServices.GetOrCreateSave().GameplayBlackboard.HavingTroublesAttackingDummy)
                    {
                        SaveServices.SetGameplayValue("HavingTroublesAttackingDummy", true);
                    }

                    failedAttempts = 0;
                    hitsBeforeHelp++;
                    // Rounds go talk, emote, talk, talk and so on: only the second round emotes,
                    // because the counter keeps climbing past 2.
                    if (hitsBeforeHelp == 2)
                    {
                        sword?.SendAnimationEventMessage($"emote/{"ahem"}");
                        // The continue skips the frame wait, but the next pass sees an unchanged
                        // value and yields there.
                        continue;
                    }

                    Entity.SetAutomaticNextDialogue();
                    yield return Wait.ForRoutine(Talk(_dialogs[0]));
                }
            }
            yield return Wait.NextFrame;
        }
    }
}
