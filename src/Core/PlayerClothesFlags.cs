/*
 * One bit per PlayerClothes outfit, equal to 1 shifted by that outfit's ordinal, so City, ordinal
 * 2, is 4.
 */
namespace Road.Core;

[Flags]
public enum PlayerClothesFlags
{
    None = 0,
    PlayerPajamas = 1,
    PlayerHoodieWithBackpack = 2,
    PlayerCity = 4,
    PlayerVirtual = 8,
    PlayerBloodied = 16,
}
