/*
 * Unique runtime component whose Subscribe registers a notification to watch the tutorial
 * blackboard of the current save, and whose Unsubscribe resets that watcher. When TryGetSave
 * returns null, both calls do nothing.
 */
using Bang.Components;
using Murder.Attributes;
using Murder.Core.Dialogs;
using Murder.Services;
using Murder.Utilities.Attributes;

namespace Road.Components;

[Unique, DoNotPersistEntityOnSave, RuntimeOnly]

public readonly struct TutorialWatcherComponent : IModifiableComponent
{
    public void Subscribe(Action notification)
    {
        MurderSaveServices.TryGetSave()?.BlackboardTracker.Watch(notification, BlackboardKind.Tutorial);
    }

    public void Unsubscribe(Action notification)
    {
        MurderSaveServices.TryGetSave()?.BlackboardTracker.ResetWatcher(BlackboardKind.Tutorial, notification);
    }
}
