/*
 * Message describing an item by guid, with a found type that defaults to Found and property flags
 * that default to None.
 */
using Bang.Components;

namespace Road.Messages;

public readonly struct ItemFoundMessage : IMessage
{
    public readonly Guid Item = default;

    public readonly ItemFoundType FoundType = ItemFoundType.Found;
    public readonly ItemFoundProperties Properties = ItemFoundProperties.None;

    public ItemFoundMessage(Guid item, ItemFoundType type = ItemFoundType.Found)
    {
        Item = item;
        FoundType = type;
    }

    /// <summary>
    /// Chains to the two-argument constructor to set the item and type, then sets Properties.
    /// </summary>
    public ItemFoundMessage(Guid item, ItemFoundType type, ItemFoundProperties properties) : this(item, type)
    {
        Properties = properties;
    }
}
