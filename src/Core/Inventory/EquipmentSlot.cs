/*
 * Equipment slots; None, zero, is the default, armour uses 1 to 3, then come Sword and
 * Pocket_Hands.
 */
namespace Road.Core.Inventory;

public enum EquipmentSlot
{
    None,

    Armour_Hat,
    Armour_Chest,
    Armour_Boots,
   
    Sword,
    Pocket_Hands,
}
