/*
 * Item kinds; None, zero, is the default, and UniqueFood comes last at 5.
 */
namespace Road.Core.Inventory;

public enum ItemKind
{
    None,
    Food,
    Key,
    Resource,
    Consumable,
    UniqueFood,
}
