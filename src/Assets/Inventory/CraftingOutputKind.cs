/*
 * Lists three crafting output modes, and Immediate is zero, the default.
 */
namespace Road.Assets.Inventory;

public enum CraftingOutputKind
{
    Immediate,
    Automatic,
    Manual,
}
