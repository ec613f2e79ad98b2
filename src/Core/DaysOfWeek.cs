/*
 * Seven days as single bits 0 to 6; All combines them into 127, and no member equals zero.
 */
namespace Road.Core;

[Flags]
public enum DaysOfWeek
{
    Dreamend = 1 << 0,
    Moonsday = 1 << 1,
    Treeday = 1 << 2,
    Wavesday = 1 << 3,
    Thorneday = 1 << 4,
    Flamedawn = 1 << 5,
    Starend = 1 << 6,
    All = Dreamend | Moonsday | Treeday | Wavesday | Thorneday | Flamedawn | Starend,
}
