using Bang.Components;

namespace Road.Components;

/// <summary>
/// Which speech bubble the npc shows.
/// </summary>
public readonly struct SpeechBubbleKindComponent : IComponent
{
    public readonly BubbleKind Kind;

    public SpeechBubbleKindComponent(BubbleKind kind)
    {
        Kind = kind;
    }
}
