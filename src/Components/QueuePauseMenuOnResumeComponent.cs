/*
 * Unique, runtime-only, unsaved component that queues the pause menu on resume with the item at
 * SelectItemAt chosen, which is index 0 by default.
 */
using Bang.Components;
using Murder.Attributes;
using Murder.Utilities.Attributes;

namespace Road.Components
{
    [Unique, DoNotPersistOnSave, RuntimeOnly]
    public readonly struct QueuePauseMenuOnResumeComponent : IComponent
    {
        public readonly int SelectItemAt = 0;

        public QueuePauseMenuOnResumeComponent()
        {
        }

        public QueuePauseMenuOnResumeComponent(int selectItemAt)
        {
            SelectItemAt = selectItemAt;
        }
    }
}
