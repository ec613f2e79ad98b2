using System.Numerics;
using Bang.Components;

namespace Road.Messages;

/// <summary>
/// Message that requests movement to a specific direction.
/// </summary>
public readonly struct MoveMessage : IMessage
{
    /// <summary>
    /// Indicates when the route should quit the current level.
    /// </summary>
    public readonly bool Exit;

    /// <summary>
    /// Zero with the default constructor; no other constructor sets these fields.
    /// </summary>
    public readonly Vector2 Amount;

    public MoveMessage()
    {
        Exit = false;
        Amount = Vector2.Zero;
    }
}
