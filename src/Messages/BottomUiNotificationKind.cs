/*
 * Kinds of bottom-UI notification, numbered from 1 (Item 1, Npc 2, Inventory 3), so no member
 * equals 0.
 */
namespace Road.Messages;

public enum BottomUiNotificationKind
{
    Item = 1,
    Npc,
    Inventory,
}
