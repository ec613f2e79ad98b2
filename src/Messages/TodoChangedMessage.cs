using Bang.Components;

namespace Road.Messages;

public readonly struct TodoChangedMessage : IMessage
{
    /// <summary>
    /// None marks a message built without arguments.
    /// </summary>
    public enum TodoChangedStyle : int
    {
        None,
        Added,
        Complete,
        Removed,
    }

    public readonly Guid Todo = Guid.Empty;
    public readonly TodoChangedStyle Style = TodoChangedStyle.None;

    public TodoChangedMessage()
    {
    }
    public TodoChangedMessage(Guid todo, TodoChangedStyle style)
    {
        Todo = todo;
        Style = style;
    }
}
