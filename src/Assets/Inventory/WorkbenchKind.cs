/*
 * Bit flags, so one workbench can combine several kinds; Undefined, zero, means no kind is set.
 */
namespace Road.Assets.Inventory;

[Flags]
public enum WorkbenchKind
{
    Undefined = 0,
    Craft = 1 << 0,
    Building = 1 << 1,
    Study = 1 << 2,
    Fix = 1 << 3,
    Quest = 1 << 4,
    Plant = 1 << 5,
    Gems = 1 << 6,
    Cosmo = 1 << 7,
    Deconstruct = 1 << 8,
}
