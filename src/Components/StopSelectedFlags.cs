/*
 * Bit flags; All combines bits 0 to 4 into 31 and leaves out Pause, which is 32.
 */
namespace Road.Components;

[Flags]
public enum StopSelectedFlags
{
    None = 0,
    Sword = 1 << 0,
    Pocket = 1 << 1,
    Dash = 1 << 2,
    Sit = 1 << 3,
    Interact = 1 << 4,
    Pause = 1 << 5,
    All = Sword | Pocket | Dash | Sit | Interact,
}
