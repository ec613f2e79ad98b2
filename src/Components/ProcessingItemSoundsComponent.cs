/*
 * Holds two optional sound events, one named for ready and one for processing, which the
 * constructor sets together.
 */
using Bang.Components;
using Murder.Core.Sounds;

namespace Road.Components;

public readonly struct ProcessingItemSoundsComponent : IComponent
{
    public readonly SoundEventId? Ready { get; init; }
    public readonly SoundEventId? Processing { get; init; }

    public ProcessingItemSoundsComponent(SoundEventId? ready, SoundEventId? processing)
    {
        Ready = ready;
        Processing = processing;
    }
}
