/*
 * Reactive system for entities with a speech bubble tracker, driven by the WaitingForQuest
 * component. When that component is added or changed, the child named SpeechBubble is switched to
 * the quest bubble or hidden according to ShowBubble, and the highlight of the interaction entity
 * is updated through SpeechBubbleSystem. When the component is removed, the entity's bubble is
 * worked out again from scratch by SpeechBubbleSystem.RecalculateEntity.
 */
using Bang;
using Bang.Entities;
using Road.Components.Characters;
using System.Collections.Immutable;
using Bang.Systems;
using Road.Components;
namespace Road.Systems.Characters;

[Filter(typeof(SpeechBubbleTrackerComponent))]
[Watch(typeof(WaitingForQuestComponent))]
class DeactivateSpeechBubbleOnAddedSystem : IReactiveSystem
{
    public void OnAdded(World world, ImmutableArray<Entity> entities)
    {
        foreach (var e in entities)
        {
            var wait = e.GetWaitingForQuest();
            BubbleKind kind = wait.ShowBubble ? BubbleKind.Quest : BubbleKind.Off;
            var bubble = e.TryFetchChild("SpeechBubble");
            if (bubble != null)
            {
                SpeechBubbleSystem.SwitchBubble(bubble, kind);
            }

            // The highlight is only touched when a quest bubble is shown; hiding the bubble leaves
            // the highlight as it was.
            if(kind != BubbleKind.Off)
            {
                // We can interact with the current entity directly, irrespective of it being a child
                var interaction = e.HasInteractOnButtonPress() ? e : e.TryFetchChild("Interaction");

                if (interaction != null)
                {
                    SpeechBubbleSystem.SwitchHighlight(interaction, true);
                }
            }
        }
    }

    public void OnModified(World world, ImmutableArray<Entity> entities)
    {
        foreach (var e in entities)
        {
            var wait = e.GetWaitingForQuest();
            bool show = wait.ShowBubble;
            var bubble = e.TryFetchChild("SpeechBubble");
            if (bubble != null)
            {
                SpeechBubbleSystem.SwitchBubble(bubble, show ? BubbleKind.Quest : BubbleKind.Off);
            }

            // We can interact with the current entity directly, irrespective of it being a child
            var interaction = e.HasInteractOnButtonPress() ? e : e.TryFetchChild("Interaction");

            if (interaction != null)
            {
                SpeechBubbleSystem.SwitchHighlight(interaction, true);
            }
        }
    }

    /// <summary>
    /// RecalculateEntity also weighs a frozen world, NPC waiting and finished jobs, so removal
    /// restores whichever bubble now applies.
    /// </summary>
    public void OnRemoved(World world, ImmutableArray<Entity> entities)
    {
        foreach (var e in entities)
        {
            SpeechBubbleSystem.RecalculateEntity(world, e);
        }
    }
}
