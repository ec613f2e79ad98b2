using Bang.Components;

namespace Road.Components.Characters;

/// <summary>
/// The npc waits for a quest; its quest bubble shows when <see cref="ShowBubble"/> is set.
/// </summary>
public readonly struct WaitingForQuestComponent : IComponent
{
    public readonly bool ShowBubble = true;

    public WaitingForQuestComponent() { }

    public WaitingForQuestComponent(bool showBubble)
    {
        ShowBubble = showBubble;
    }
}
