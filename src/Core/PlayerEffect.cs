/*
 * Describes what an effect on the player does: buffs to add and remove, recipes, break activities
 * and calendar events to unlock, a custom unlock message and instant effects. Each list is
 * nullable, so a field left unset in data stays null rather than empty. The two unlock info
 * structs carry an icon and text for an unlock.
 */
using Bang;
using Bang.Contexts;
using Murder.Assets;
using Murder.Attributes;
using Murder.Core;
using Road.Assets;
using Road.Assets.Inventory;
using System.Collections.Immutable;

namespace Road.Core;

public readonly struct PlayerEffect
{
    #region INFO
    [GameAssetId<BuffAsset>]
    public readonly ImmutableArray<Guid>? AddBuffs;

    [GameAssetId<BuffAsset>]
    public readonly ImmutableArray<Guid>? RemoveBuffs;

    [GameAssetId<CraftingRecipeAsset>]
    public readonly ImmutableArray<Guid>? UnlockRecipes;

    [GameAssetId<BreakActivityAsset>]
    public readonly ImmutableArray<Guid>? UnlockBreakActivities;

    public readonly CalendarEventUnlockedInfo? UnlockCalendarEvents;

    public readonly CustomInfoUnlocked? UnlockedCustom;
    #endregion

    public readonly ImmutableArray<InstantEffect>? Effect;

    public PlayerEffect() { }
}

public readonly struct CustomInfoUnlocked
{
    public readonly Portrait Icon = new();

    [Serialize]
    public readonly LocalizedString Description = new();

    public readonly MessageStyle Style = MessageStyle.Book;

    public CustomInfoUnlocked() { }

    public CustomInfoUnlocked(Portrait icon, LocalizedString description, MessageStyle style)
    {
        Icon = icon;
        Description = description;
        Style = style;
    }
}

public readonly struct CalendarEventUnlockedInfo
{
    public readonly Portrait Icon = new();

    [Serialize]
    private readonly LocalizedString _description = new();

    private readonly string? _runtimeDescription = null;

    /// <summary>
    /// Prefers the text given to the runtime constructor and falls back to the serialized localized
    /// string, converted to string, when none was given.
    /// </summary>
    public string Description => _runtimeDescription ?? _description;

    public CalendarEventUnlockedInfo() { }

    public CalendarEventUnlockedInfo(Portrait icon, string runtimeDescription)
    {
        Icon = icon;
        _runtimeDescription = runtimeDescription;
    }
}
