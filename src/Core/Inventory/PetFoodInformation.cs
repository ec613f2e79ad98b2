
/*
 * Holds the food quality of a pet food item, defaulting to low quality.
 */
namespace Road.Core.Inventory;

public readonly struct PetFoodInformation()
{
    public readonly ItemFoodQuality Quality = ItemFoodQuality.LowQuality;
}
