/*
 * Drop chance values without the Flags attribute; OnlyIfNeverSeen equals one.
 */
namespace Road.Components.Characters;

public enum DropChanceFlags
{
    None = 0,
    OnlyIfNeverSeen = 1,
}
