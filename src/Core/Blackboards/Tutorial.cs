/*
 * Tutorial ids; Sword is zero, and MoveBike comes last at 11.
 */
namespace Road.Core.Blackboards;

public enum Tutorial
{
    Sword,
    Interact,
    Shovel,
    UseItem,
    Dash,
    Equip,
    Plant,
    ShopInfo,
    ShopReturn,
    Fish,
    EquipBackpack,
    MoveBike,
}
