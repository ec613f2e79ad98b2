/*
 * Groups the sound event ids of user interface areas into read-only fields, one type per area. The
 * computer group nests three menu sound groups and a soulbond group. No type declares a
 * constructor, so a group made with new holds only default values.
 */
using Murder.Core.Sounds;

namespace Road.Assets;

/// <summary>
/// Sounds of the in-game computer and its programs.
/// </summary>
public readonly struct ComputerSounds
{
    public readonly SoundEventId Hover;
    public readonly SoundEventId Select;
    public readonly SoundEventId Installing;
    public readonly SoundEventId ProgramOpen;
    public readonly SoundEventId ProgramClose;
    public readonly SoundEventId Ambience;
    public readonly SoundEventId Snapshot;
    /// <summary>
    /// Menu, BarducMenu and SoulbondMenu share the MenuSounds layout, one for each menu.
    /// </summary>
    public readonly MenuSounds Menu;
    public readonly MenuSounds BarducMenu;
    public readonly MenuSounds SoulbondMenu;
    public readonly SoulbondComputerSounds Soulbond;
}

/// <summary>
/// Unlike the other groups this is a class, so copies share one instance and an unset reference is
/// null rather than a default group.
/// </summary>
public class EndOfDaySounds
{
    public readonly SoundEventId Open;
    public readonly SoundEventId Close;
    public readonly SoundEventId Calendar;
    public readonly SoundEventId Experience;
    public readonly SoundEventId DateLine;
    public readonly SoundEventId DateCircle;
    public readonly SoundEventId PrintLine;
}

public readonly struct HudSounds
{
    public readonly SoundEventId NoEquipments;
    public readonly SoundEventId StaminaFull;
    public readonly SoundEventId StaminaRaised;
    public readonly SoundEventId BuffAdded;
    public readonly SoundEventId BuffRemoved;
}

/// <summary>
/// Covers a dialogue's start and end, clicks, skips, choices, its menu, and learning a character's
/// name.
/// </summary>
public readonly struct DialogueSounds
{
    public readonly SoundEventId Initiate;
    public readonly SoundEventId End;
    public readonly SoundEventId Click;
    public readonly SoundEventId ClickFailed;
    public readonly SoundEventId Skipped;
    public readonly SoundEventId PortraitSwap;
    public readonly SoundEventId ChooseOption;
    public readonly SoundEventId SelectChoiceHold;
    public readonly SoundEventId SelectChoiceDone;
    public readonly SoundEventId MenuInitiate;
    public readonly SoundEventId MenuEnd;
    public readonly SoundEventId LearnedCharacterName;
}

public readonly struct ChooseEquipmentWheel
{
    public readonly SoundEventId Open;
    public readonly SoundEventId Hover;
    public readonly SoundEventId Select;
    public readonly SoundEventId Close;
}

public readonly struct ConversationReactionsSounds
{
    public readonly SoundEventId Heart;
    public readonly SoundEventId Charm;
    public readonly SoundEventId Trickster;
}

/// <summary>
/// These four groups declare no fields, so they hold no sounds.
/// </summary>
public readonly struct ChestSounds { }

public readonly struct LaikaJobMenuSounds { }

public readonly struct InventorySounds { }

public readonly struct FarmingResources { }
