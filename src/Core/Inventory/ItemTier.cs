/*
 * Item tiers; Common is zero, so it is the default tier.
 */
namespace Road.Core.Inventory;

public enum ItemTier
{
    Common,
    Uncommon,
    Unique,
    Key,
    Modifier,
}
