/*
 * Runs a cutscene that waits for an interaction and then takes one of three paths. If the save
 * already records the shadows as found, it removes itself. If the training-area boss is not yet
 * beaten, it keeps retrying. Otherwise it shows the fang NPC in pain until the player interacts
 * with it, then hides it. Setting FoundFirstShadows at the start of the fight makes every later
 * run of this cutscene destroy itself.
 */
using Bang.Entities;
using Bang.StateMachines;
using Murder.Core.Sounds;
using Murder.Messages;
using Murder.Services;
using Road.Assets;
using Road.Services;
using System.Collections.Generic;

namespace Road.StateMachines;
public class DigitalTrainingFangAppearWithShadowsCutscene : CutsceneStateMachine
{
    public DigitalTrainingFangAppearWithShadowsCutscene()
    {
        State(WaitUntilShowFang);
    }

    private IEnumerator<Wait> WaitUntilShowFang()
    {
        yield return Wait.ForMessage<InteractMessage>();

        RoadSaveData save = SaveServices.GetOrCreateSave();

        if (save.GameplayBlackboard.FoundFirstShadows)
        {
            Entity.Destroy();
            yield return Wait.Stop;
        }

        // Once we've got the hookshot we can go to the final fight
        if (!save.GameplayBlackboard.DefeatedBossAtTrainingArea)
        {
            // Going back to this state restarts it from the top, so another InteractMessage is
            // needed before the blackboard is checked again.
            yield return Wait.NextFrame;
            yield return GoTo(WaitUntilShowFang);
        }

        yield return GoTo(FightFirstShadows);
    }

    private IEnumerator<Wait> FightFirstShadows()
    {
        // The flag is saved before anything plays, so a later WaitUntilShowFang takes the destroy
        // path instead of replaying.
        SaveServices.SetGameplayValue("FoundFirstShadows", true);
        RoadSoundServices.Music(LibraryServices.GetSoundDatabase().Music.TrainingHookshotShadows);

        Entity fang = FetchRequiredTarget("fang");
        fang.Activate();

        EntityServices.PlaySpriteAnimation(fang, "pain_appear", "pain_loop");

        var sword = PlayerServices.FindSwordEvent("words/nono-denial-quiet");
        // The voice line plays only when the sound event exists and fang is on screen.
        if (sword.HasValue && EntityServices.IsInCamera(fang, World))
        {
            SoundServices.Play(sword.Value, fang);
        }

        yield return Wait.ForMessage<InteractMessage>(fang);

        EntityServices.PlaySpriteAnimationOnce(fang, "pain_disappear");

        // The 2-second timeout lets the scene end even if no AnimationCompleteMessage arrives.
        yield return Wait.ForMessage<AnimationCompleteMessage>(fang, timeout: 2f);

        fang.Deactivate();

        Entity.Destroy();
        yield return Wait.Stop;
    }
}
