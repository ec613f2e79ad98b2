/*
 * Three internal closeness kinds, numbered zero to two in declaration order.
 */
namespace Road.Assets;

public enum ClosenessLevelInternalKind
{
    Acquaintances,
    Friends,
    BestFriends,
}
