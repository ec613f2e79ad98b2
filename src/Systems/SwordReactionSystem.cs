using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Bang.Components;
using Murder;
using Murder.Assets;
using Murder.Components;
using Murder.Services;
using Road.Assets;
using Road.Components.Dialogues;
using Road.Messages;
using Road.Interactions;
using Murder.Messages;
using System.Collections.Immutable;

namespace Road.Systems;

[Watch(typeof(StateWatcherComponent))]
public class SwordReactionSystem : IStartupSystem, IReactiveSystem
{
    /// <summary>
    /// Kept for sword reaction timing.
    /// </summary>
    private readonly Dictionary<Guid, float> _cooldownBetweenReactions = new();
    private float _lastTimeReactedWithEvent = 0;
    
    public void Start(Context context)
    {
        // Makes sure a state watcher entity exists; TextBalloonReactionSystem does the same, so
        // either one can create it first.
        if (context.World.TryGetUniqueEntityStateWatcher() == null)
        {
            context.World.AddEntity(new StateWatcherComponent());
        }
    }
    
    public void OnAdded(World world, ImmutableArray<Entity> entities) { }
    public void OnRemoved(World world, ImmutableArray<Entity> entities) { }
}
