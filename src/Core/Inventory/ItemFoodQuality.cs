/*
 * Food quality; LowQuality is zero, so it is the default.
 */
namespace Road.Core.Inventory;

public enum ItemFoodQuality
{
    LowQuality,
    GoodQuality
}
