using Bang.Components;


namespace Road.Messages;
/// <summary>
/// Acts as a replacement for InputState, sends input without filters
/// </summary>
public readonly struct AgentReleaseInputMessage : IMessage
{
    public readonly int Button;

    /// <summary>
    /// Carries only the released button, with no input style.
    /// </summary>
    public AgentReleaseInputMessage(int button)
    {
        Button = button;
    }
}
