/*
 * Calendar unlock values without the Flags attribute; ShowPrompt is one and None is zero.
 */
namespace Road.Interactions;

public enum UnlockCalendarEventFlags
{
    None = 0,
    ShowPrompt = 1
}
