using Bang.Components;

namespace Road.Components;

/// <summary>
/// Portrait animations used by default for the left and right speakers, and how they are shown.
/// </summary>
public readonly struct OverrideSpeakerDefaultPortraitComponent : IComponent
{
    public readonly string? LeftAnimation = null;
    public readonly string? RightAnimation = null;
    public readonly SpeakerSettings Settings = SpeakerSettings.None;

    public OverrideSpeakerDefaultPortraitComponent() { }

    public OverrideSpeakerDefaultPortraitComponent(string? leftAnimation, string? rightAnimation = null)
    {
        LeftAnimation = leftAnimation;
        RightAnimation = rightAnimation;
    }

    public OverrideSpeakerDefaultPortraitComponent(SpeakerSettings settings)
    {
        Settings = settings;
    }
}
