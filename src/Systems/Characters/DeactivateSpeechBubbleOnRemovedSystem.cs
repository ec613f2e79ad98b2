using Bang;
using Bang.Contexts;
using Bang.Entities;
using Road.Components;
using Road.Components.Characters;
using System.Collections.Immutable;
using Bang.Systems;
namespace Road.Systems.Characters;

/// <summary>
/// Entities waiting for a quest are filtered out so that their quest bubble stays visible.
/// </summary>
[Filter(typeof(SpeechBubbleTrackerComponent))]
[Watch(typeof(InteractOnButtonPressComponent), typeof(SpeechBubbleTrackerComponent))]
[Filter(ContextAccessorFilter.NoneOf, typeof(WaitingForQuestComponent))] // if it's waiting for quest, we want to keep the speech bubble on
class DeactivateSpeechBubbleOnRemovedSystem : IReactiveSystem
{
    public void OnAdded(World world, ImmutableArray<Entity> entities)
    {
        foreach (var e in entities)
        {
            // The entity is checked again because it may have gained InteractOnButtonPress before
            // it had a tracker.
            if (!e.HasSpeechBubbleTracker())
            {
                continue;
            }

            SpeechBubbleSystem.RecalculateEntity(world, e);
        }
    }

    public void OnModified(World world, ImmutableArray<Entity> entities)
    {
    }

    public void OnRemoved(World world, ImmutableArray<Entity> entities)
    {
        foreach (var e in entities)
        {
            if (e.HasWaitingForQuest())
            {
                // This skips only this entity, so the entities after a waiting one are still
                // deactivated.
                continue;
            }
            
            DeactivateSpeechBubbleOnWorldAddedSystem.Deactivate(e);
        }
    }
}
