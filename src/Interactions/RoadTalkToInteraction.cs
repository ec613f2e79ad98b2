/*
 * Runs dialogue with an NPC. The interaction resolves the NPC's active situation and creates a
 * dialogue child to host a coroutine. That coroutine copies speaker and target settings onto a new
 * dialogue entity, turns the parties or plays a speak animation, and waits for that entity to be
 * destroyed. It then restores animation and facing and applies the after-talk rules. Static
 * helpers offer related flows: waiting on a dialogue state machine, copying dialogue settings, and
 * showing lines as timed floating balloons.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;
using Murder;
using Murder.Assets;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Interactions;
using Murder.Messages;
using Murder.Services;
using Murder.StateMachines;
using Murder.Utilities;
using Road.Components;
using Road.Messages;
using Road.Services;
using Road.StateMachines;
using Road.Systems;
using System.Collections.Immutable;

namespace Road.Interactions;

[Bang.Components.Requires(typeof(SituationComponent))]
public readonly struct RoadTalkToInteraction : IInteraction
{
    public RoadTalkToInteraction() { }

    public void Interact(Bang.World world, Entity interactor, Entity interacted)
    {
        if (interacted is null)
        {
            return;
        }

        // The value peeked from the override situation takes precedence over the plain
        // SituationComponent. With neither present there is nothing to say, and the call returns.
        SituationComponent? situation = interacted.TryGetOverrideSituation()?.Peek ?? interacted.TryGetSituation();
        if (situation is null)
        {
            return;
        }

        Talk(world, interactor, interacted, situation.Value);
    }

    public static void Talk(Bang.World world, Entity interactor, Entity interacted, SituationComponent situation)
    {
        // If we want to pause, then, we should add a dialog child...
        Entity? dialog = TalkToInteraction.CreateDialogueChild(world, interacted);
        // Without a dialogue child there is no entity to run the intro coroutine on, so nothing
        // happens.
        if (dialog is null)
        {
            return;
        }

        CoroutineServices.RunCoroutine(dialog, DoTalkIntro(world, interactor, interacted, situation));
    }

    // this enumerator will play out the talk intro animation and then go on to play the actual dialog on a separate entity
    public static IEnumerator<Wait> DoTalkIntro(Bang.World world, Entity interactor, Entity interacted, SituationComponent situation)
    {
        GameLogger.Verify(interacted is not null);
        // When the situation has no dialogue for this entity, only the empty-dialogue event check
        // runs and no dialogue entity is created.
        if (!DialogueServices.HasDialogue(world, interacted, situation))
        {
            RoadDialogueServices.CheckPlayEventOnDialogueEmpty(interacted);
            yield break;
        }

        // A separate entity carries the dialogue state, and its destruction is what ends the wait
        // loop below.
        Entity targetDialog = world.AddEntity();

        if (interacted.TryGetOverrideSpeaker() is OverrideSpeakerComponent overrideSpeaker)
        {
            // A right-side override speaker is not copied here, so the dialogue gets no speaker
            // from it. CopySettingsToDialogue stores it as an override instead.
            if (!overrideSpeaker.RightSpeaker)
            {
                targetDialog.SetSpeaker(overrideSpeaker.Speaker);
            }
        }
        else if (interacted.TryGetSpeaker() is SpeakerComponent speaker)
        {
            targetDialog.SetSpeaker(speaker);
        }

        if (interacted.TryGetOverrideSpeakerDefaultPortrait() is OverrideSpeakerDefaultPortraitComponent overrideSpeakerPortrait)
        {
            targetDialog.SetOverrideSpeakerDefaultPortrait(overrideSpeakerPortrait);
        }

        if (interacted.TryGetIdTarget() is IdTargetComponent idTarget)
        {
            targetDialog.SetIdTarget(idTarget);
        }

        if (interacted.TryGetIdTargetCollection() is IdTargetCollectionComponent idCollection)
        {
            targetDialog.SetIdTargetCollection(idCollection);
        }

        ImmutableArray<string>? previousNextAnimation = null;
        FacingComponent? facing = null;

        // Speak animations and the saved sprite queue come from the root entity, while facing is
        // read and turned on the interacted entity itself.
        Entity entityWithAnimator = interacted.FindRootEntity();
        OverrideOnSpeakAnimationComponent? overrideOnSpeakAnimation = entityWithAnimator.TryGetOverrideOnSpeakAnimation();

        if (overrideOnSpeakAnimation is not null)
        {
            if (entityWithAnimator.TryGetSprite() is SpriteComponent sprite)
            {
                // The queued next animations are saved so they can be replayed after the closing
                // animation.
                previousNextAnimation = sprite.NextAnimations;
            }
            entityWithAnimator.PlaySpriteAnimation(new string[] { overrideOnSpeakAnimation.Value.Start, overrideOnSpeakAnimation.Value.Loop });
        }
        else if (interacted.HasAgentSprite())
        {
            // Facing is recorded only in this branch, so an NPC with a speak-animation override is
            // never turned back afterwards.
            facing = interacted.GetFacing();
            // The NPC snaps to one of four directions toward the interactor, while the interactor
            // below uses the finer FromVector direction.
            Direction targetDirection = DirectionHelper.FromVectorWith4Directions(interactor.GetGlobalPosition() - interacted.GetGlobalPosition());
            interacted.TurnFaceTowards(targetDirection, 0.1f);
        }

        if (interactor.HasAgentSprite() && !interactor.IsPlayerBusy())
        {
            Direction targetDirection = DirectionHelper.FromVector(interacted.GetGlobalPosition() - interactor.GetGlobalPosition());
            interactor.TurnFaceTowards(targetDirection, 0.15f);
        }

        // If any line or choice is already on screen, the coroutine stops before starting another
        // dialogue.
        if (world.TryGetUniqueLine() is not null || world.TryGetUniqueChoice() is not null)
        {
            yield break;
        }

        RoadDialogueServices.CheckPlayEventOnDialogueStart(interacted);

        // Button interaction on the NPC is disabled for the length of the talk and restored once
        // it ends.
        interacted.SetDisableInteractOnButtonPress();

        targetDialog.SetSituation(situation);
        targetDialog.SetStateMachine(new StateMachineComponent<RoadDialogStateMachine>(new(true)));
        // This replaces any id target copied above, pointing the dialogue at the NPC.
        targetDialog.SetIdTarget(interacted.EntityId);

        // Yield until we have finished talking with this character
        while (!targetDialog.IsDestroyed)
        {
            yield return Bang.StateMachines.Wait.NextFrame;
        }

        var onSpeakAnimation = overrideOnSpeakAnimation?.End;

        if (onSpeakAnimation is not null)
        {
            entityWithAnimator.PlaySpriteAnimationOnce(onSpeakAnimation);

            yield return Bang.StateMachines.Wait.NextFrame;
            // After one frame, it waits at most 10 seconds for the animation-complete message on
            // the root entity.
            yield return Bang.StateMachines.Wait.ForMessage<AnimationCompleteMessage>(entityWithAnimator, 10f);
        }

        if (previousNextAnimation is not null)
        {
            entityWithAnimator.PlaySpriteAnimation((ImmutableArray<string>)previousNextAnimation);
        }

        if (facing is not null)
        {
            // The NPC holds its pose for a second before turning back to its recorded direction.
            yield return Bang.StateMachines.Wait.ForSeconds(1f);
            interacted.TurnFaceTowards(facing.Value.Direction, 0.25f);
        }

        interacted.RemoveDisableInteractOnButtonPress();

        if (interacted.HasDestroyAfterTalkTo())
        {
            interacted.Destroy();
        }

        if (interacted.HasRemoveInteractionOnSituationEmpty())
        {
            // The situation is resolved again after the talk, in the same override-first order.
            // When it has no dialogue left, button interaction is removed for good.
            SituationComponent? currentSituation = interacted.TryGetOverrideSituation()?.Peek ?? interacted.TryGetSituation();
            if (currentSituation != null && !DialogueServices.HasDialogue(world, interacted, (SituationComponent)currentSituation))
            {
                interacted.RemoveInteractOnButtonPress();
            }
        }
    }

    /// <summary>
    /// Applies the same speaker, portrait and target settings as DoTalkIntro, except that a
    /// right-side override speaker is kept as an override component instead of being skipped.
    /// </summary>
    public static void CopySettingsToDialogue(Entity from, Entity dialogue)
    {
        if (from.TryGetOverrideSpeaker() is OverrideSpeakerComponent overrideSpeaker)
        {
            if (!overrideSpeaker.RightSpeaker)
            {
                dialogue.SetSpeaker(overrideSpeaker.Speaker);
            }
            else
            {
                dialogue.SetOverrideSpeaker(overrideSpeaker);
            }
        }

        if (from.TryGetOverrideSpeakerDefaultPortrait() is OverrideSpeakerDefaultPortraitComponent overrideSpeakerPortrait)
        {
            dialogue.SetOverrideSpeakerDefaultPortrait(overrideSpeakerPortrait);
        }

        if (from.TryGetIdTarget() is IdTargetComponent idTarget)
        {
            dialogue.SetIdTarget(idTarget);
        }

        if (from.TryGetIdTargetCollection() is IdTargetCollectionComponent idCollection)
        {
            dialogue.SetIdTargetCollection(idCollection);
        }
    }

    /// <summary>
    /// Runs a dialogue state machine directly on target, using the library's player speaker when no
    /// speaker id is given. It yields each frame until the state machine component is gone.
    /// </summary>
    public static IEnumerator<Wait> DoAndWaitTalk(Entity? target, SituationComponent situation, Guid? speaker = null)
    {
        if (target is null)
        {
            yield break;
        }

        target.SetSpeaker(speaker ?? LibraryServices.GetRoadLibrary().PlayerSpeaker.Speaker);

        target.SetSituation(situation);
        target.SetStateMachine(new StateMachineComponent<RoadDialogStateMachine>(new(false)));
        while (target.HasStateMachine())
        {
            yield return Wait.NextFrame;
        }
    }

    /// <summary>
    /// Starts the plain DialogStateMachine on a fresh entity that is neither saved nor paused, and
    /// waits until that state machine is removed.
    /// </summary>
    public static IEnumerator<Wait> Talk(Bang.World world, SituationComponent situation)
    {
        // Create entity that will chat with this character
        // This operation will be synchronous
        Entity dialogEntity = world.AddEntity();
        dialogEntity.SetDoNotPersistEntityOnSave();
        dialogEntity.SetDoNotPause();
        dialogEntity.SetSituation(situation);
        dialogEntity.SetStateMachine(new StateMachineComponent<DialogStateMachine>());
        while (dialogEntity.HasStateMachine())
        {
            yield return Wait.NextFrame;
        }
    }

    public static void FireBalloonOnReaction(Bang.World world, Entity npc, SituationComponent situation)
    {
        // The balloon coroutine is hosted on the reaction target fetched or created for the NPC,
        // while the balloons themselves appear on the NPC.
        CoroutineServices.RunCoroutine(RoadDialogueServices.FetchOrCreateReactionTarget(world, npc), FireBalloon(world, npc, situation));
    }

    public static IEnumerator<Wait> FireBalloon(Bang.World world, Entity target, SituationComponent situation)
    {
        if (target is null)
        {
            yield break;
        }
        if (RoadDialogueServices.FetchBalloonTarget(target) is Entity balloonNpc && balloonNpc.IsActive)
        {
            RoadDialogueServices.RemoveDialogueBalloonHighlight(target);
        }
        var lines = DialogueServices.FetchAllLines(world, target, situation);
        if (lines.Length == 0)
        {
            yield break;
        }
        // Lines are shown one at a time, and any line without a localized string is skipped with
        // no wait.
        foreach (var line in lines)
        {
            var text = LocalizationServices.TryGetLocalizedString(line.Text);
            if (text is not null)
            {
                target.SetFloatingBalloon(text);
                float waitTime = FloatingBalloonSystem.GetBalloonDuration(text.Length);
                // Each balloon waits for a length-based duration plus a quarter second, so a
                // 2-second duration waits 2.25 seconds.
                yield return Wait.ForSeconds(waitTime + 0.25f);
            }
        }
    }
}
