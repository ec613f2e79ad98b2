/*
 * Bit flags that hide either speaker name; setting both gives 3.
 */
namespace Road.Components;

[Flags]
public enum SpeakerSettings
{
    None,
    HideRightSpeakerName = 1 << 0,
    HideLeftSpeakerName = 1 << 1,
}
