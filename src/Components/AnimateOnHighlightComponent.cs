/*
 * Holds four animation names for entering and leaving a highlight, defaulting to open, opened,
 * close and closed.
 */
using Bang.Components;

namespace Road.Components
{
    public readonly struct AnimateOnHighlightComponent : IComponent
    {
        public readonly string OnEnter = "open";

        public readonly string Entered = "opened";

        public readonly string OnExit = "close";

        public readonly string Exited = "closed";

        public AnimateOnHighlightComponent()
        {
        }
    }
}
