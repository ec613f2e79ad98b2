/*
 * Warning styles for interaction UI; None is 0 and Outline is 1.
 */
namespace Road.Messages;

public enum InteractionUiWarningFlags
{
    None = 0,

    Outline = 1
}
