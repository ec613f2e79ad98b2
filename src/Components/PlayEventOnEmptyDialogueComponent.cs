/*
 * Sound events for empty dialogue, with flags and a wait in seconds before playing again; these
 * start empty, None and zero.
 */
using Bang.Components;
using System.Collections.Immutable;
using Murder.Core.Sounds;

namespace Road.Components
{
    public readonly struct PlayEventOnEmptyDialogueComponent : IComponent
    {
        public readonly ImmutableArray<SoundEventId> Events = ImmutableArray<SoundEventId>.Empty;

        public readonly PlayEventOnEmptyFlags Flags = PlayEventOnEmptyFlags.None;

        public readonly float WaitInSecondsUntilPlayAgain = 0;

        public PlayEventOnEmptyDialogueComponent()
        {
        }
    }
}
