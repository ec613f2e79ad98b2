/*
 * Tracks passive modifiers applied to the player. ModifierInfo snapshots a modifier with its id,
 * slot, name, icon and the time slot it was added in; RuntimeModifierInfo adds when it was applied
 * and when it ends; RuntimePassiveModifierComparer orders runtime entries.
 */
using Murder.Assets;
using Murder.Core;
using Road.Assets;
using System.Collections.Generic;

namespace Road.Core.Runtime;

public readonly struct ModifierInfo
{
    public readonly Guid Id;
    public readonly PassiveModifier Modifier;
    public readonly ModifierSlot Slot;
    public readonly LocalizedString LocalizedName;
    public readonly Portrait Icon;

    public readonly int AddedAtTimeSlot;

    public ModifierInfo(Guid id, PassiveModifier modifier, ModifierSlot slot, LocalizedString name, Portrait icon, int addedAtTimeSlot)
    {
        Id = id;
        Modifier = modifier;
        Slot = slot;
        LocalizedName = name;
        Icon = icon;
        AddedAtTimeSlot = addedAtTimeSlot;
    }

    /// <summary>
    /// Copies the buff's guid, modifier, localized name and icon, taking the slot from the modifier
    /// itself.
    /// </summary>
    public ModifierInfo(BuffAsset asset, int currentTimeSlot) : 
        this(asset.Guid, asset.Modifier, asset.Modifier.Slot, asset.LocalizedBuffName, asset.BuffIcon, currentTimeSlot)
    {
    }
}

public readonly struct RuntimeModifierInfo
{
    public readonly ModifierInfo Info;
    public readonly float AddedOn;
    public float? EndTime { get; init; }


    public BuffAsset? TryGetAsset()
    {
        if (Info.Id != Guid.Empty)
        {
            return Murder.Game.Data.TryGetAsset<BuffAsset>(Info.Id);
        }

        return null;
    }

    public RuntimeModifierInfo(ModifierInfo info, float addedOn)
    {
        Info = info;
        EndTime = null;
        AddedOn = addedOn;

        // EndTime is set only for entries with a non-empty id and a positive duration: added at 10
        // with duration 5 it ends at 15; otherwise it stays null.
        if (Info.Id != Guid.Empty)
        {
            EndTime = info.Modifier.Duration > 0 ? addedOn + info.Modifier.Duration : null;
        }
    }
}


public class RuntimePassiveModifierComparer : IComparer<RuntimeModifierInfo>
{
    private RuntimePassiveModifierComparer() { }

    /// <summary>
    /// Entries with no asset, or whose asset has ShowOnCard false, sort first; ties go by
    /// AddedAtTimeSlot, then by AddedOn, all ascending. Each call looks up both assets.
    /// </summary>
    public int Compare(RuntimeModifierInfo x, RuntimeModifierInfo y)
    {
        bool xHasBuff = x.TryGetAsset()?.ShowOnCard ?? false;
        bool yHasBuff = y.TryGetAsset()?.ShowOnCard ?? false;

        if (xHasBuff != yHasBuff)
        {
            return xHasBuff == false ? -1 : 1;
        }

        if (x.Info.AddedAtTimeSlot == y.Info.AddedAtTimeSlot)
        {
            return x.AddedOn.CompareTo(y.AddedOn);
        }
        
        return x.Info.AddedAtTimeSlot.CompareTo(y.Info.AddedAtTimeSlot);
    }

    public static readonly RuntimePassiveModifierComparer Instance = new();
}
