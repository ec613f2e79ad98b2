using Murder.Core.Input;

namespace Road.Core.Input;

/// <summary>
/// I'm leaving this by the book (with constants).
/// </summary>
public class InputAxis : MurderInputAxis
{
    /// <summary>
    /// Custom axis codes sit beside the base axis constants and must not collide with them.
    /// </summary>
    public const int Fishing = 10;
    public const int Pointer = 11;

    /// <summary>
    /// The pause menu's tabs: its own axis, so the tab keys never move a menu's selection.
    /// </summary>
    public const int ChangeTabs = 12;
}
