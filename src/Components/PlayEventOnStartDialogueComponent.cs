/*
 * Sound events to play when a dialogue starts, plus flags; the events start empty and the flags
 * start as None.
 */
using Bang.Components;
using System.Collections.Immutable;
using Murder.Core.Sounds;

namespace Road.Components
{
    public readonly struct PlayEventOnStartDialogueComponent : IComponent
    {
        public readonly ImmutableArray<SoundEventId> Events = ImmutableArray<SoundEventId>.Empty;

        public readonly PlayEventOnStartFlags Flags = PlayEventOnStartFlags.None;

        public PlayEventOnStartDialogueComponent()
        {
        }
    }
}
