/*
 * How an item was obtained: Found 0, Bought 1, Made 2.
 */
namespace Road.Messages;

public enum ItemFoundType
{
    Found = 0,
    Bought,
    Made,
}
