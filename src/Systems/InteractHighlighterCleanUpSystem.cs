/*
 * Removes the range highlight from each interactable entity as soon as it gains
 * DisableInteractOnButtonPress, so a disabled interaction stops showing as highlighted; modifying
 * or removing that component does nothing here.
 */
using Bang;
using Bang.Entities;
using Bang.Systems;
using Road.Components;
using Road.Services;
using System.Collections.Immutable;

namespace Road.Systems
{
    [Filter(typeof(InteractOnButtonPressComponent))]
    [Watch(typeof(DisableInteractOnButtonPressComponent))]
    public class InteractHighlighterCleanUpSystem : IReactiveSystem
    {
        public void OnAdded(World world, ImmutableArray<Entity> entities)
        {
            foreach (var e in entities)
            {
                RoadEffectServices.RemoveHighlightOnRange(e);
            }
        }

        public void OnModified(World world, ImmutableArray<Entity> entities) { }

        public void OnRemoved(World world, ImmutableArray<Entity> entities) { }
    }
}
