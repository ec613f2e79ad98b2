using Bang.Components;


namespace Road.Messages;
/// <summary>
/// Acts as a replacement for InputState, sends input without filters
/// </summary>
public readonly struct AgentInputMessage : IMessage
{
    /// <summary>
    /// Raw button code, passed on unfiltered.
    /// </summary>
    public readonly int Button;

    public readonly InputStyle InputStyle;

    public AgentInputMessage(int button, InputStyle inputStyle)
    {
        Button = button;
        InputStyle = inputStyle;
    }
}
