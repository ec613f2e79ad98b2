namespace Road.Interactions;

/// <summary>
/// DisappearAfterEquipped is bit 0 and ForceEquip is bit 4.
/// </summary>
[Flags]
public enum EquipFlags
{
    None = 0,
    /// <summary>
    /// Will destroy self after being picked up by player.
    /// </summary>
    DisappearAfterEquipped = 1,
    /// <summary>
    /// Equip even if this item is currently selected.
    /// </summary>
    ForceEquip = 1 << 4,
}
