/*
 * Runs the talk sequence when the player interacts with an NPC: Interact creates a dialogue child
 * and, unless the NPC is busy or skips all talk, runs DoNpcInteraction as a coroutine on it. The
 * coroutine marks the NPC busy, halts the interactor's skills, stops the Action child and may fire
 * a weighted random reaction. It then plays the situation's dialogue with an optional speak
 * animation and turning, opens a status UI state machine with the camera on the NPC, and finally
 * restores animation, facing, camera, skills, the agent and the busy flag. With propagation on,
 * children, animations, facing and the UI all work on the root entity instead of the interacted
 * one.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.Interactions;
using Bang.StateMachines;
using Murder;
using Murder.Components;
using Murder.Diagnostics;
using Murder.Helpers;
using Murder.Interactions;
using Murder.Services;
using Murder.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Numerics;
using System.Runtime.CompilerServices;
using Road.Assets;
using Road.Components;
using Road.Core;
using Road.Messages;
using Road.Services;
using Road.StateMachines;

namespace Road.Interactions.Npc;

/// <summary>
/// Chance is a relative weight compared against the sum of all reactions' Chance values, not a
/// probability.
/// </summary>
public readonly struct ReactionInfo()
{
    public readonly string Event = string.Empty;
    public readonly int Chance = 1;
}

[Requires(typeof(SituationComponent))]
public readonly struct NpcTalkToInteraction() : IInteraction
{
    /// <summary>
    /// When true, the sequence uses the root entity for the Action and Dialogue children,
    /// animations, facing and status UI instead of the interacted entity.
    /// </summary>
    [Serialize] private readonly bool _propagateToParent = true;
    /// <summary>
    /// Null or empty skips the random reaction step.
    /// </summary>
    [Serialize] private readonly ImmutableArray<ReactionInfo>? _reactions = null;
    public readonly NpcTalkToInteractionFlags Flags = NpcTalkToInteractionFlags.None;

    public void Interact(World world, Entity interactor, Entity? interacted)
    {
        // Created before the guards below, so the child exists even when they return early.
        Entity? talkChild = TalkToInteraction.CreateDialogueChild(world, interacted);

        if (interacted == null || talkChild == null)
            return;

        // DoNpcInteraction keeps Busy set until it finishes, so this stops a second sequence from
        // starting while one runs.
        if (interacted.HasBusy())
            return;
        
        if (interacted.HasSkipAllTalk())
            return;

        talkChild.RunCoroutine(DoNpcInteraction(world, interactor, interacted, _propagateToParent, _reactions, Flags));
    }

    /// <summary>
    /// Expects a non-null interacted entity, because it is dereferenced at once. Both the early
    /// exit and the normal end undo the setup: skills resume, Busy is removed and the Action child
    /// gets ContinueMessage.
    /// </summary>
    public static IEnumerator<Wait> DoNpcInteraction(World world, Entity interactor, Entity? interacted, bool propagateToParent, ImmutableArray<ReactionInfo>? reactions = null, NpcTalkToInteractionFlags flags = NpcTalkToInteractionFlags.None)
    {
        Entity root = interacted!.FindRootEntity()!;
        Entity src = interacted!;
        if (propagateToParent)
            src = root;

        // The Action child is stopped here and continued at both exits, so whatever it runs pauses
        // for the talk.
        Entity? action = src.TryFetchChild("Action");
        action?.SendMessage<StopMessage>();

        interacted!.SetBusy();
        interactor!.StopSelectedSkills(StopSelectedSkillOrigin.Busy,
            StopSelectedFlags.Sword | StopSelectedFlags.Pocket | StopSelectedFlags.Dash | StopSelectedFlags.Sit | StopSelectedFlags.Interact | StopSelectedFlags.Pause);

        yield return Wait.ForSeconds(0.25f);

        if (reactions is { Length: > 0 })
            DoReaction(interacted!, reactions.Value);

        // A unique line or choice already on screen means another dialogue is active, so the setup
        // is undone and the coroutine ends before the agent is paused.
        if (world.TryGetUniqueLine() is not null || world.TryGetUniqueChoice() is not null)
        {
            interactor!.ResumeSelectedSkills(StopSelectedSkillOrigin.Busy);
            interacted!.RemoveBusy();
            action?.SendMessage<ContinueMessage>();
            yield break;
        }

        // The NPC id comes from the root first, then from src's propagated id. With neither, the
        // save updates and the named-NPC status UI are skipped.
        NpcId? npcId = root.TryGetNpcId()?.Id ?? null;
        if (npcId is null)
            npcId = src.TryGetPropagateNpcId()?.Id ?? null;

        SituationComponent? situation = world.GetSituationForNpc(npcId, interacted, out bool isScriptedEvent);

        // Unpaused only at the normal end; the earlier exit happens before this.
        EntityServices.PauseAgent(root);

        RoadSaveData save = SaveServices.GetOrCreateSave();
        if (npcId is not null && situation is not null)
        {
            NpcInformation npcInfo = save.FetchNpcInfo(world, npcId.Value);

            // Written before the dialogue runs, so the script can read whether the NPC's quest can
            // be completed.
            SaveServices.SetSelfValue(situation.Value.Character, "HasQuestRequirements", npcInfo.CanCompleteQuest);
            save.MeetNpc(world, npcId.Value);

            save.UnlockClothesForNpc(world, root, npcId.Value);
        }

        // This Dialogue child sits under src, which is the root when propagating, and is created
        // and attached if missing.
        Entity? talkChild = src.TryFetchChild("Dialogue");
        if (talkChild == null)
        {
            talkChild = world.AddEntity();
            src.AddChild(talkChild.EntityId, "Dialogue");
        }

        // Dialogue plays only when there is a situation and it has dialogue for src.
        bool isDialogValid = situation.HasValue && DialogueServices.HasDialogue(world, src, situation.Value);

        bool doAgentInteraction = !root.HasIgnoreNpcUi() && !interacted!.HasIgnoreNpcUi();
        // The interactor is stepped back and turned only when it has an agent sprite and is not
        // busy as a player.
        bool useAi = interactor.HasAgentSprite() && !interactor.IsPlayerBusy();
        bool useAnimationOverload =  (isDialogValid || doAgentInteraction);
        OverrideOnSpeakAnimationComponent? animation = null;
        AnimationOverloadComponent? originalOverload = null;
        FacingComponent? movingFacing = null;

        if (useAnimationOverload)
        {
            animation = root.TryGetOverrideOnSpeakAnimation();

            if (animation.HasValue )
            {
                // Saved so that the NPC's earlier overload can be restored at the end.
                originalOverload = src.TryGetAnimationOverload();
                // Start and Loop play in order and loop; any properties from the component are
                // OR'd in.
                AnimationOverloadProperties properties = AnimationOverloadProperties.Loop | AnimationOverloadProperties.Play;
                if (animation.Value.Properties is AnimationOverloadProperties overloadProps)
                    properties |= overloadProps;
		
                src.PlayAnimationOverload(ImmutableArray.Create(animation.Value.Start, animation.Value.Loop), properties, animation.Value.Offset);
            }
            else if (src.HasAgentSprite() && !flags.HasFlag(NpcTalkToInteractionFlags.DoNotFacePlayer))
            {
                // The previous facing is kept and restored one second after the sequence ends.
                movingFacing = src.GetFacing();
                Direction direction = DirectionHelper.FromVector(interactor!.GetGlobalPosition() - interacted!.GetGlobalPosition());
                src.SetFacing(direction);
            }

            if (useAi)
            {
                Vector2 position = interactor.GetGlobalPosition();
                Vector2 diff = interacted!.GetGlobalPosition() - position;

                Direction npcDirection = DirectionHelper.FromVector(diff);

                // Closer than 15 units (225 squared) makes the interactor step back 5 units along
                // the NPC direction for half a second, then stop. Example: NPC 10 units to the
                // right gives 100 < 225, so the interactor moves 5 units left.
                if (diff.LengthSquared() < 15*15)
                {
                    interactor.SetMoveTo(position - DirectionHelper.ToVector(npcDirection) * 5);
                    yield return Wait.ForSeconds(0.5f);

                    RoadEntityServices.StopMoving(interactor);
                }

                EntityServices.TurnFaceTowards(interactor, npcDirection, 0.1f);
            }
        }

        FreezeForCutscene? freeze = null;
        if (isDialogValid && situation.HasValue)
        {
            // One freeze covers both the dialogue and the status UI below, and it is disposed once
            // after both.
            freeze = new FreezeForCutscene(world, FreezeForCutsceneFlags.StopPlayer);

            // The face-speaker flag is on the talk child only while the talk runs and is removed
            // afterwards.
            if (interacted!.HasFaceSpeakerWhileTalking())
                talkChild.SetFaceSpeakerWhileTalking();
            else if (useAi)
                EntityServices.TurnFaceTowards(interactor, interacted, 0.1f);

            RoadDialogueServices.CheckPlayEventOnDialogueStart(interacted);

            // Scripted events use the default speaker; otherwise an OverrideSpeaker on the NPC can
            // replace it.
            Guid? speaker = isScriptedEvent ? null : interacted.TryGetOverrideSpeaker()?.Speaker;

            // Talk?
            yield return Wait.ForRoutine(RoadTalkToInteraction.DoAndWaitTalk(talkChild, situation.Value, speaker));
            yield return Wait.NextFrame;

            if (interacted.HasFaceSpeakerWhileTalking())
                talkChild.RemoveFaceSpeakerWhileTalking();
        }

        // With no valid dialogue, the NPC's empty-dialogue event is played instead.
        if (!isDialogValid)
            RoadDialogueServices.CheckPlayEventOnDialogueEmpty(interacted!);

        // Recomputed because the dialogue may have added or removed IgnoreNpcUi.
        doAgentInteraction = !root.HasIgnoreNpcUi() && !interacted!.HasIgnoreNpcUi();

        StatusUiStateMachine? statusUi = null;
        IStateMachineComponent? statusUiComponent = null;
        // A named NPC id gets the NPC status UI; otherwise a generic id picks the sheep UI or the
        // generic UI; with neither, no UI opens.
        if (npcId.HasValue && doAgentInteraction)
        {
            NpcStatusUiStateMachine npcStatusUi = new(npcId.Value, src);
            statusUi = npcStatusUi;
            statusUiComponent = new StateMachineComponent<NpcStatusUiStateMachine>(npcStatusUi);
        }
        else if (doAgentInteraction && src.TryGetGenericNpcId() is GenericNpcIdComponent genericNpcId)
        {
            if (genericNpcId.Id == GenericNpcId.Sheep)
            {
                SheepStatusUiStateMachine sheepStatusUi = new(src);
                statusUi = sheepStatusUi;
                statusUiComponent = new StateMachineComponent<SheepStatusUiStateMachine>(sheepStatusUi);
            }
            else
            {
                GenericNpcStatusUiStateMachine genericStatusUi = new(genericNpcId.Id, src);
                statusUi = genericStatusUi;
                statusUiComponent = new StateMachineComponent<GenericNpcStatusUiStateMachine>(genericStatusUi);
            }
        }

        if (statusUi is not null && statusUiComponent is not null)
        {
            freeze ??= new FreezeForCutscene(world, FreezeForCutsceneFlags.StopPlayer);

            // The camera's target and follow are saved, pointed at src in dead-zone mode, and put
            // back after the UI closes.
            Entity camera = world.GetUniqueEntityCameraFollow();
            IdTargetComponent? previousTarget = camera.TryGetIdTarget();
            CameraFollowComponent previousFollow = camera.GetCameraFollow();

            camera.SetIdTarget(src.EntityId);
            camera.SetCameraFollow(true, CameraStyle.DeadZone);

            // The border lasts until the state machine component is removed from talkChild, which
            // the loop polls every frame.
            using (CinematicBorder border = new CinematicBorder(world))
            {
                yield return Wait.ForSeconds(0.3f);

                if (useAi)
                    EntityServices.TurnFaceTowards(interactor, interacted!, 0.1f);

                talkChild.SetStateMachine(statusUiComponent);

                while (talkChild.HasStateMachine())
                    yield return Wait.NextFrame;
            }

            // After a Jobs choice, waits for a CloseMessage on src before the camera is restored
            // and the freeze released.
            if (statusUi is NpcStatusUiStateMachine chosenNpcUi && chosenNpcUi.ChosenAction == NpcStatusUiStateMachine.OptionAction.Jobs)
                yield return Wait.ForMessage<CloseMessage>(src);

            if (statusUi is GenericNpcStatusUiStateMachine chosenGenericUi && chosenGenericUi.ChosenAction == GenericNpcStatusUiStateMachine.OptionAction.Jobs)
                yield return Wait.ForMessage<CloseMessage>(src);

            if (previousTarget.HasValue)
                camera.SetIdTarget(previousTarget.Value);
            else
                camera.RemoveIdTarget();

            camera.SetCameraFollow(previousFollow);
        }

        // Released here whether it was made for the dialogue, for the UI, or never made.
        freeze?.Dispose();

        // Charm that reached the NPC's next closeness milestone starts a soul bond.
        if (npcId is NpcId bondId && save.ReachedNextClosenessBeat(bondId))
            PlayerServices.TriggerSoulbond(world, bondId, interactor!.GetGlobalPosition());

        // The end animation plays once (Play without Loop). The extra frame comes before waiting
        // for src's completion message.
        string? endAnimation = animation?.End;
        if (endAnimation is not null)
        {
            AnimationOverloadProperties properties = AnimationOverloadProperties.Play;
            if (animation!.Value.Properties is AnimationOverloadProperties overloadProps)
                properties |= overloadProps;

            src.PlayAnimationOverload(endAnimation, properties, animation.Value.Offset);

            yield return Wait.NextFrame;
            yield return Wait.ForMessage<Murder.Messages.AnimationCompleteMessage>(src);
        }

        // A saved overload is restored first. Otherwise the speak overload is removed only when no
        // end animation played, so an end animation's overload stays in place.
        if (originalOverload.HasValue)
        {
            src.SetAnimationOverload(originalOverload.Value); // Revert
        }
        else if (animation.HasValue && endAnimation is null)
        {
            src.RemoveAnimationOverload();
        }

        if (movingFacing.HasValue)
        {
            yield return Wait.ForSeconds(1f);
            src.SetFacing(movingFacing.Value);
        }

        // Normal-end cleanup mirrors the setup: skills, busy flag, agent pause and the Action
        // child.
        interactor!.ResumeSelectedSkills(StopSelectedSkillOrigin.Busy);

        interacted!.RemoveBusy();
        
        EntityServices.UnpauseAgent(root);

        action?.SendMessage<ContinueMessage>();

        // When the NPC has no balloon to show, the interactor leaves interaction range and the
        // NPC's range highlight is removed.
        if (!RoadDialogueServices.ShouldShowBalloon(world, interacted!, out _, out _))
        {
            interactor!.RemoveIsInInteractionRange();
            RoadEffectServices.RemoveHighlightOnRange(interacted!);
        }

        // Sets the balloon target's wait-before value to 30 seconds.
        var baloonTarget = RoadDialogueServices.FetchBalloonTarget(interacted!);
        baloonTarget?.SetWaitForSecondsBefore(30);
    }

    #region Helpers

    /// <summary>
    /// Weighted pick: draws v in [0, total) and walks the cumulative ranges [last, last + Chance).
    /// Example: chances 1 and 3 give a total of 4, so v = 0 picks the first and v = 1 to 3 pick the
    /// second. An entry with Chance 0 is never picked. The event is sent to the interacted entity's
    /// parent, and nothing is sent without one.
    /// </summary>
    private static void DoReaction(Entity e, ImmutableArray<ReactionInfo> reactions)
    {
        var totalChance = reactions.Sum(r => r.Chance);
        var v = Game.Random.Next(totalChance);

        int last = 0;
        for (int i = 0; i < reactions.Length; i++)
        {
            var reaction = reactions[i];
            if (last <= v && v < last + reaction.Chance)
            {
                var rootEntity = e.TryFetchParent();
                if (rootEntity is null)
                    return;

                rootEntity.SendAnimationEventMessage(reaction.Event);
                return;
            }
            last += reaction.Chance;
        }
    }

    #endregion
}
