/*
 * Message carrying a chest's guid and its list of runtime items; the list is stored by reference,
 * not copied.
 */
using Bang.Components;
using Road.Core.Inventory;

namespace Road.Messages;

public readonly struct ItemsUpdatedMessage : IMessage
{

    public readonly List<RuntimeItem> ChestItems;
    public readonly Guid ChestGuid;

    public ItemsUpdatedMessage(List<RuntimeItem> chestItems, Guid chestGuid)
    {
        ChestItems = chestItems;
        ChestGuid = chestGuid;
    }
}
