/*
 * Reactive system that hides every tracked speech bubble whenever a FreezeWorld or FloatingBalloon
 * component is added, and has SpeechBubbleSystem recompute them all when either is removed. Its
 * Deactivate helper is also used by DeactivateSpeechBubbleOnRemovedSystem.
 */
using Bang;
using Bang.Entities;
using Road.Components;
using System.Collections.Immutable;
using Bang.Systems;
using Murder.Components;
using Road.Components.Characters;
namespace Road.Systems.Characters;

[Watch(typeof(FreezeWorldComponent), typeof(FloatingBalloonComponent))]
class DeactivateSpeechBubbleOnWorldAddedSystem : IReactiveSystem
{
    public void OnAdded(World world, ImmutableArray<Entity> entities)
    {
        DeactivateAll(world);
    }

    public void OnModified(World world, ImmutableArray<Entity> entities)
    {
    }

    public void OnRemoved(World world, ImmutableArray<Entity> entities)
    {
        // RecalculateEligibleTalks returns without changes while any freeze-world entity remains,
        // so the bubbles stay hidden until it is gone.
        SpeechBubbleSystem.RecalculateEligibleTalks(world);
    }

    internal static void DeactivateAll(World world)
    {
        var all = world.GetEntitiesWith(typeof(SpeechBubbleTrackerComponent));
        foreach (var e in all)
        {
            Deactivate(e);
        }
    }

    /// <summary>
    /// Hides the bubble child, then clears highlighting on the entity itself when it has the button
    /// interaction, or otherwise on its Interaction child.
    /// </summary>
    internal static void Deactivate(Entity e)
    {
        var bubble = e.TryFetchChild("SpeechBubble");
        if (bubble!= null)
        {
            SpeechBubbleSystem.SwitchBubble(bubble, BubbleKind.Off);
        }

        // We can interact with the current entity directly, irrespective of it being a child
        var interaction = e.HasInteractOnButtonPress() ? e : e.TryFetchChild("Interaction");

        if (interaction != null)
        {
            SpeechBubbleSystem.SwitchHighlight(interaction, false);
        }
    }
}
