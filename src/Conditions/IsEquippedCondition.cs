/*
 * Condition that checks whether an equipment slot in the save is filled, or, with IsEquipped set
 * to false, whether it is empty.
 */
using Bang;
using Road.Core.Inventory;
using Murder.Core;
using Murder.Attributes;
using Road.Services;
using Road.Assets;

namespace Road.Conditions;

public readonly struct IsEquippedCondition : ICondition
{
    /// <summary>
    /// What slot to check
    /// </summary>
    public readonly EquipmentSlot Slot { get; init; } = EquipmentSlot.None;

    /// <summary>
    /// Whether to check if it's equipped or not
    /// </summary>
    public readonly bool IsEquipped { get; init; } = true;

    public IsEquippedCondition() { }

    public IsEquippedCondition(EquipmentSlot slot, bool isEquipped)
    {
        Slot = slot;
        IsEquipped = isEquipped;
    }

    public bool IsSatisfiedBy(World world)
    {
        var save = SaveServices.TryGetSave();
        // With no save this returns false for both settings of IsEquipped, so the negated form
        // does not hold either.
        if (save is null)
        {
            return false;
        }

        bool isEquipped = save.IsSlotEquipped(Slot);

        return IsEquipped ? isEquipped : !isEquipped;
    }
}
