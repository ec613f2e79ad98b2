/*
 * Decides which speech bubble each tracked NPC shows and drives the animations of the bubble
 * child. Any change to a RuleWatcherComponent triggers RecalculateEligibleTalks, which walks every
 * entity with a SpeechBubbleTrackerComponent and calls RecalculateEntity; the other bubble systems
 * reuse these static helpers. SwitchBubble applies the chosen kind and records it in a
 * SpeechBubbleKind component on the bubble, so repeated calls with the same kind do nothing.
 */
using Murder.Services;
using Murder.Components;
using Murder.Core.Dialogs;
using Murder.Diagnostics;
using System.Runtime.CompilerServices;
using Bang;
using Bang.Entities;
using Road.Components;
using System.Collections.Immutable;
using Bang.Systems;
using Road.Components.Characters;
using Road.Core.Npcs;
using Road.Services;

namespace Road.Systems.Characters;

[Watch(typeof(RuleWatcherComponent))]
class SpeechBubbleSystem : IReactiveSystem
{
    public void OnAdded(World world, ImmutableArray<Entity> entities)
    {
        RecalculateEligibleTalks(world);
    }

    public void OnModified(World world, ImmutableArray<Entity> entities)
    {
        RecalculateEligibleTalks(world);
    }

    public void OnRemoved(World world, ImmutableArray<Entity> entities)
    {
        RecalculateEligibleTalks(world);
    }

    internal static void RecalculateEligibleTalks(World world)
    {
        // While any freeze-world entity exists, the bubbles are left as they are; hiding them is
        // done by DeactivateSpeechBubbleOnWorldAddedSystem.
        if (world.TryGetUniqueFreezeWorld() is not null)
        {
            return;
        }

        var all = world.GetEntitiesWith(typeof(SpeechBubbleTrackerComponent));
        foreach (var e in all)
        {
            RecalculateEntity(world, e);
        }
    }

    /// <summary>
    /// Precedence: a missing situation, character or bubble child leaves things unchanged, and so
    /// does a waiting NPC. A frozen world hides the bubble. A waiting-for-quest entity shows Quest
    /// or Off, and a finished job shows JobDone. No interaction entity hides the bubble. Otherwise
    /// the bubble is Talk or Off, depending on whether the character has content on its next line.
    /// </summary>
    internal static void RecalculateEntity(World world, Entity e)
    {
        var situationEntity = NpcServices.InteractionTarget(e);

        if (situationEntity.TryGetSituation() is not SituationComponent situation)
        {
            return;
        }

        var character = DialogueServices.CreateCharacterFrom(situation.Character, situation.Situation);
        if (character is null)
        {
            return;
        }

        var bubble = e.TryFetchChild("SpeechBubble");
        if (bubble == null)
        {
            GameLogger.Warning($"Entity {e.EntityId} has speech bubble without a child.");
            return;
        }

        if (e.HasIsNpcWaiting())
        {
            // don't switch bubbles if we're waiting (temporarily turn into a different thing):
            return;
        }

        // No speech bubbles for freeze worlds (they're usually being overlaid for stuff like cutscenes)
        if (world.TryGetUniqueFreezeWorld() is not null)
        {
            // Turn off talk bubbles in this scenario
            SwitchBubble(bubble, BubbleKind.Off);
            // The frozen check matters when RecalculateEntity is called directly, as from
            // DeactivateSpeechBubbleOnAddedSystem, rather than through RecalculateEligibleTalks.
            return;
        }

        // We can interact with the current entity directly, irrespective of it being a child
        var interaction = e.HasInteractOnButtonPress() ? e : e.TryFetchChild("Interaction");

        if (e.TryGetWaitingForQuest() is WaitingForQuestComponent sidequest)
        {
            if (bubble != null)
                SwitchBubble(bubble, sidequest.ShowBubble ? BubbleKind.Quest : BubbleKind.Off);
            
            if (interaction != null)
                SwitchHighlight(interaction, true);
            return;
        }

        if (e.TryGetNpcId() is NpcIdComponent npcId)
        {
            var save = SaveServices.GetOrCreateSave();
            // This comes before the interaction check, so a finished job shows JobDone even with
            // no interaction entity; the quest check above still takes priority.
            if (save.TryFetchJobStatus(npcId.Id) is Job job && job.RemainingTime == 0)
            {
                SwitchBubble(bubble, BubbleKind.JobDone);
                return;
            }
        }

        if (interaction is null)
        {
            SwitchBubble(bubble, BubbleKind.Off);
            return;
        }

        if (character.HasContentOnNextDialogueLine(world, e))
        {
            if (bubble != null)
            {
                SwitchBubble(bubble, BubbleKind.Talk);
            }

            SwitchHighlight(interaction, true);
            return;
        }
        else
        {
            if (bubble != null)
            {
                SwitchBubble(bubble, BubbleKind.Off);
            }

            SwitchHighlight(interaction, true);
        }
    }

    /// <summary>
    /// Returns true only when the bubble's state was changed.
    /// </summary>
    internal static bool SwitchBubble(Entity bubble, BubbleKind kind)
    {
        const string IdleAnimationName = "idle";
        const string DoneAnimationName = "done";
        const string QuestAnimationName = "quest";
        
        if (kind == BubbleKind.Off)
        {
            // A bubble that is already deactivated, or already hiding because a
            // destroy-on-complete flag is set, is left alone so the hide animation does not
            // restart.
            if (!bubble.IsDeactivated && !bubble.HasDestroyOnAnimationComplete())
            {
                bubble.PlaySpriteAnimation("hide");
                bubble.SetDestroyOnAnimationComplete(DestroyOnAnimationCompleteFlags.DeactivateEntity);
                bubble.RemoveSpeechBubbleKind();
                return true;
            }
        }
        else
        {
            if (bubble.IsDeactivated || bubble.TryGetSpeechBubbleKind()?.Kind != kind)
            {
                bubble.Activate();
                // Removing the pending DeactivateEntity flag keeps a bubble that was mid-hide from
                // being deactivated when its animation completes.
                bubble.RemoveDestroyOnAnimationComplete();

                var nextAnimation = kind switch
                {
                    BubbleKind.Quest => QuestAnimationName,
                    BubbleKind.JobDone => DoneAnimationName,
                    _ => IdleAnimationName
                };
                
                // The appear animation plays first, then quest, done for JobDone, or idle for
                // every other kind.
                bubble.PlaySpriteAnimation("appear", nextAnimation);
                bubble.SetSpeechBubbleKind(kind);
                return true;
            }
        }

        return false;
    }

    internal static void SwitchHighlight(Entity e, bool shouldHighlight)
    {
        bool highlight = false; // disabled for now

        if (e.TryGetInteractOnButtonPress() is InteractOnButtonPressComponent button)
        {
            e.SetInteractOnButtonPress(button.WithHighlight(highlight));
            if (!highlight)
            {
                e.RemoveHighlightSprite();
            }
        }
    }
}
