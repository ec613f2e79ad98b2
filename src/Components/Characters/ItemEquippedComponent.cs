using Bang.Components;

namespace Road.Components.Characters;

/// <summary>
/// Records an item change: when it happened, and the items before and after.
/// </summary>
public readonly struct ItemEquippedComponent : IComponent
{
    public readonly float EquippedAtTime;
    public readonly int PreviousItem;
    public readonly int TargetItem;

    public ItemEquippedComponent(float equippedAtTime, int previousItem, int targetItem)
    {
        EquippedAtTime = equippedAtTime;
        PreviousItem = previousItem;
        TargetItem = targetItem;
    }
}
