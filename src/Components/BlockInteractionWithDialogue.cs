/*
 * Runtime pairing of a dialogue situation with the id of its speaker entity; with no constructor
 * arguments, the situation is a new SituationComponent and the speaker id is zero.
 */
using Bang.Components;
using Murder.Attributes;
using Murder.Components;
using Murder.Utilities.Attributes;

namespace Road.Components;

[RuntimeOnly]
[DoNotPersistOnSave]
public readonly struct BlockInteractionWithDialogue : IComponent 
{
    public readonly SituationComponent Situation = new();
    public readonly int SpeakerEntityId = 0;

    public BlockInteractionWithDialogue(SituationComponent situation, int speakerEntityId)
    {
        Situation = situation;
        SpeakerEntityId = speakerEntityId;
    }
}
