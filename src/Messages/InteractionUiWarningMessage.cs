using Bang.Components;
using System.Numerics;

namespace Road.Messages;

public readonly struct InteractionUiWarningMessage : IMessage
{
    /// <summary>
    /// Init-only properties can be set by object initializers on top of any constructor.
    /// </summary>
    public Guid Icon { get; init; } = Guid.Empty;

    public string? BlinkingText { get; init; } = null;
    /// <summary>
    /// Set only by the four-argument constructor.
    /// </summary>
    public readonly string? Text = null;

    /// <summary>
    /// Raw 2d position
    /// </summary>
    public readonly Vector2? Position = null;

    /// <summary>
    /// Offset from the Position to draw the icon if the icon is not being drawn with anchor (false)
    /// </summary>
    public Vector2? IconOrigin { get; init; } = null;

    /// <summary>
    /// None unless set by an initializer.
    /// </summary>
    public InteractionUiWarningFlags Flags { get; init; } = InteractionUiWarningFlags.None;

    /// <summary>
    /// Position stays null, so no raw 2d position is given.
    /// </summary>
    public InteractionUiWarningMessage(Guid icon)
    {
        Icon = icon;
    }

    public InteractionUiWarningMessage(Guid icon, Vector2 position, string blinkingText)
    {
        Icon = icon;
        Position = position;
        BlinkingText = blinkingText;
    }

    public InteractionUiWarningMessage(Guid icon, Vector2 position, string blinkingText, string text)
    {
        Icon = icon;
        Position = position;
        BlinkingText = blinkingText;
        Text = text;
    }
}
