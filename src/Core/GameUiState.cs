/*
 * UI states; None, zero, is the default, followed by four other states.
 */
namespace Road.Core;

public enum GameUiState
{
    None,
    Dialogue,
    Choice,
    Crafting,
    Job,
}
