using Microsoft.Xna.Framework;
using Murder.Assets;
using Murder.Attributes;
using Murder.Core.Sounds;

namespace Road.Assets;

public readonly struct TodoSounds(SoundEventId todoOpen, SoundEventId todoClose, SoundEventId blink, SoundEventId lined)
{
    public readonly SoundEventId TodoOpen = todoOpen;
    public readonly SoundEventId TodoClose = todoClose;
    public readonly SoundEventId Blink = blink;
    public readonly SoundEventId Lined = lined;
}

/// <summary>
/// Bit flags on bits 0 to 2; all three set together equal 7.
/// </summary>
[Flags]
public enum TodoProperties 
{
    None = 0,
    HideAfterCompleted = 1 << 0,
    AlwaysNotifyOnComplete = 1 << 1,
    StartPinned = 1 << 2,
}

/// <summary>
/// Software screens; None is zero, the default, and Barduc is ordinal 8.
/// </summary>
public enum Software
{
    None,
    Warning,
    Email,
    Shutdown,
    Mortgage,
    InstallCD,
    LevelUp,
    Simulation,
    Barduc
}

public readonly struct TakeABreakSounds(SoundEventId open, SoundEventId close, SoundEventId chooseActivity)
{
    public readonly SoundEventId Open = open;
    public readonly SoundEventId Close = close;
    public readonly SoundEventId ChooseActivity = chooseActivity;
}

public readonly struct SwordResources(SoundEventId pickup)
{
    public readonly SoundEventId Pickup = pickup;
}

/// <summary>
/// Six sound events for one screen, stored in the same order as the constructor parameters.
/// </summary>
public readonly struct SoulbondComputerSounds(SoundEventId open, SoundEventId usedAbility, SoundEventId freeAbility, SoundEventId lockedAbility, SoundEventId openSlot, SoundEventId unlockAndEquip)
{
    public readonly SoundEventId Open = open;
    public readonly SoundEventId UsedAbility = usedAbility;
    public readonly SoundEventId FreeAbility = freeAbility;
    public readonly SoundEventId LockedAbility = lockedAbility;
    public readonly SoundEventId OpenSlot = openSlot;
    public readonly SoundEventId UnlockAndEquip = unlockAndEquip;
}

public readonly struct SoftwareInfo(Guid softwareGuid, LocalizedString localizedName)
{
    /// <summary>
    /// GameAssetId ties this Guid to SoftwareAsset assets.
    /// </summary>
    [GameAssetId(typeof(SoftwareAsset))] public readonly Guid SoftwareGuid = softwareGuid;

    /// <summary>
    /// Name described when installing it.
    /// </summary>
    [Tooltip("Name described when installing it.")]
    public readonly LocalizedString LocalizedName = localizedName;
}
