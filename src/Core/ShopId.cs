/*
 * Shop ids; None, zero, is the default, followed by SellMart and Handyman.
 */
namespace Road.Core;

public enum ShopId
{
    None,
    SellMart,
    Handyman,
}
