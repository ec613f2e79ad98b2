using Bang.Components;

namespace Road.Components;

/// <summary>
/// The speaker used for this npc in dialogues, on the left unless <see cref="RightSpeaker"/>.
/// </summary>
public readonly struct OverrideSpeakerComponent : IComponent
{
    public readonly Guid Speaker;
    public readonly bool RightSpeaker;

    public OverrideSpeakerComponent(Guid speaker, bool isRightSpeaker = false)
    {
        Speaker = speaker;
        RightSpeaker = isRightSpeaker;
    }
}
