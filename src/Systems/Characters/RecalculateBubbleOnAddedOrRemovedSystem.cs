/*
 * Reactive system that recomputes all tracked speech bubbles through SpeechBubbleSystem whenever a
 * LineComponent or ChoiceComponent is added to or removed from any entity; changes to those
 * components are ignored.
 */
using Murder.Components;
using Bang;
using Bang.Entities;
using System.Collections.Immutable;
using Bang.Systems;

namespace Road.Systems.Characters;

[Watch(typeof(LineComponent), typeof(ChoiceComponent))]
class RecalculateBubbleOnAddedOrRemovedSystem : IReactiveSystem
{
    public void OnAdded(World world, ImmutableArray<Entity> entities)
    {
        SpeechBubbleSystem.RecalculateEligibleTalks(world);
    }

    public void OnModified(World world, ImmutableArray<Entity> entities)
    {
    }

    public void OnRemoved(World world, ImmutableArray<Entity> entities)
    {
        SpeechBubbleSystem.RecalculateEligibleTalks(world);
    }
}
