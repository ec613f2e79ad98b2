/*
 * Gathers the optional conditions for an interaction: an item, level, clothes, buffs, rule match,
 * flags, and a warning display that always disables the interaction. Every field is null until a
 * constructor sets it.
 */
using Murder.Attributes;
using Murder.Core;
using Road.Assets;
using Road.Core;

namespace Road.Components;
public readonly struct Requirements
{
    [GameAssetId<ItemAsset>, Default("Requires item...")]
    public readonly Guid? Item = null;
    [Default("Requires level...")]
    public readonly LevelRequirement? Level = null;
    [Default("Requires clothes...")]
    public readonly ClothesRequirement? Clothes = null;
    [Default("Requires buff...")]
    public readonly BuffsRequirements? Buffs = null;
    [Default("Requires rule...")]
    public readonly RuleMatchRequirement? RuleMatch = null;

    [Default("Always disable this with...")]
    public readonly UiWarningDisplay? DisableWithDisplay = null;

    public readonly RequirementFlags? Flags;

    public Requirements() { }
    /// <summary>
    /// Only the Item field can be set by this overload.
    /// </summary>
    public Requirements(Guid item)
    {
        // If Guid.Empty is passed, Item stays null, so no item requirement is recorded.
        if (item != Guid.Empty)
        {
            Item = item;
        }
    }


    public Requirements(UiWarningDisplay disableWithDisplay)
    {
        DisableWithDisplay = disableWithDisplay;
    }
}
