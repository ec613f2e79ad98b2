/*
 * Defines buffs authored in the editor and turns their modifiers into player-facing text. A
 * BuffAsset bundles a PassiveModifier, display data, treatment info for removal, optional
 * interactions and sounds for add and remove, and lists of other buff ids that decide whether it
 * applies. GenerateDescription walks the modifier set, prices each entry against the current save
 * through StatModifier.GetBonusAmount, and formats one localized line per known stat.
 * TreatmentBuffInfo defaults to a neutral property with no cost and no reactions.
 */
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Assets.Graphics;
using Murder.Core.Sounds;
using Murder.Utilities;
using Murder.Utilities.Attributes;
using Road.Core.Blackboards.Sounds;
using Road.Services;
using System.Collections.Immutable;
using System.Text.Json.Serialization;
using Bang.Interactions;

namespace Road.Assets;

public readonly struct TreatmentBuffInfo
{
    public readonly BuffInfoProperty Property = BuffInfoProperty.Neutral;
    public readonly Murder.Core.Smart.SmartInt? Cost = null;
    public readonly Murder.Components.SituationComponent? ReactionOnTreated = null;
    public readonly Murder.Components.SituationComponent? ReactionOnTried = null;

    public TreatmentBuffInfo() { }
}

public class BuffAsset : GameAsset
{
    public override char Icon => '\uF7EC';
    public override System.Numerics.Vector4 EditorColor => new System.Numerics.Vector4(1f, 0.5f, 0.7f, 1f);
    public override string EditorFolder => "#\uF7ECBuffs";
    public readonly PassiveModifier Modifier = new();
    public readonly BuffKind Kind = BuffKind.Neutral;
    public readonly Murder.Core.Portrait BuffIcon;
    [Tooltip(tooltip: "Whether this should show up as a card")]
    public readonly bool ShowOnCard = true;
    public readonly LocalizedString LocalizedBuffName = new();

    [Multiline]
    public readonly LocalizedString? LocalizedBuffDescription;

    [Folder, Tooltip(tooltip: "Whether it can be removed and the cost associated")]
    public readonly TreatmentBuffInfo TreatmentInfo = new();

    /// <summary>
    /// Not serialized or shown in the editor; each read calls GenerateDescription(false), so a
    /// custom description is honored and save-dependent bonuses reflect the save at that moment.
    /// </summary>
    [JsonIgnore, HideInEditor]
    public string CachedDescription => GenerateDescription(false);

    /// <summary>
    /// Optional custom actions when this buff is added.
    /// </summary>
    [Tooltip(tooltip: "These may not receive an interactor entity!"), Default("Custom interaction on added...")]
    public readonly ImmutableArray<IInteractiveComponent>? OnAdded;

    /// <summary>
    /// Optional custom actions when this buff is removed. 
    /// </summary>
    [Tooltip(tooltip: "These may not receive an interactor entity!"), Default("Custom interaction on removed...")]
    public readonly ImmutableArray<IInteractiveComponent>? OnRemoved;

    /// <summary>
    /// Only applies this buff if there's any other buffs that is deemed able to overwrite.
    /// </summary>
    [GameAssetId<BuffAsset>, Tooltip(tooltip: "Only apply this buff if it can override the following buffs"), Default("Get buff instead of...")]
    public readonly ImmutableArray<Guid>? OnlyIfOverride;

    /// <summary>
    /// Skips adding this buff if any of these buffs are present.
    /// </summary>
    [GameAssetId<BuffAsset>, Tooltip(tooltip: "Skip adding this buff if the following buffs are present..."), Default("Skip adding when...")]
    public readonly ImmutableArray<Guid>? SkipIfPresent;

    /// <summary>
    /// Settings for buffs.
    /// </summary>
    public readonly BuffSettings Settings;

    /// <summary>
    /// Optional custom sound to play when buff is added.
    /// </summary>
    [Tooltip(tooltip: "Override on add sound")]
    public readonly SoundEventId? OnAddSound;

    /// <summary>
    /// Optional custom sound to play when buff is removed.
    /// </summary>
    [Tooltip(tooltip: "Override on remove sound")]
    public readonly SoundEventId? OnRemoveSound;

    /// <summary>
    /// Reset to empty by OnModified when the asset is edited.
    /// </summary>
    private string _cachedDescription = string.Empty;

    /// <summary>
    /// More detailed descriptions of the modifiers.
    /// If the modifier has a custom description, that one is used instead.
    /// </summary>
    public string GenerateDescription(bool skipCustomDescriptions = false)
    {
        // Starts empty, so modifier keys that hit the default case add nothing; if every key does,
        // the result is an empty string.
        string detailedDescription = string.Empty;
        // Unless skipped, a custom description on the modifier wins outright: it is localized, its
        // trailing newlines are trimmed, and no per-stat lines are built.
        if (!skipCustomDescriptions)
        {
            if (Modifier.Description is { } customDescription)
            {
                detailedDescription = Murder.Services.LocalizationServices.GetLocalizedString(customDescription);
                return detailedDescription.TrimEnd('\n');
            }
        }

        // With no modifiers the localized no-effect text is used and the save is never loaded.
        if (Modifier.Modifiers.Count == 0)
        {
            detailedDescription = RoadGame.Resources.Buffs.NoEffect;
        }
        else
        {
            // Bonuses can depend on trace levels stored in the save, so the save is fetched once
            // before pricing every entry.
            var save = SaveServices.GetOrCreateSave();
            foreach (var (key, modifier) in Modifier.Modifiers)
            {
                var bonus = modifier.GetBonusAmount(save);
                switch (key)
                {
                    case PassiveModifiers.Speed:
                        // Speed is a fraction shown as a percent with at most one decimal: 0.15
                        // becomes +15% and -0.1 becomes -10%.
                        detailedDescription += ($"{(bonus < 0 ? "" : "+")}{bonus * 100f:0.#}% {RoadGame.Resources.Buffs.Speed}\n\n");
                        break;
                    case PassiveModifiers.Stamina:
                        // Each line ends in two newlines so entries are separated by a blank line;
                        // the TrimEnd before returning drops the final pair.
                        detailedDescription += ($"{GetPlusMinusDecimal(bonus)} {RoadGame.Resources.Buffs.Stamina}\n\n");
                        break;
                    case PassiveModifiers.MaxHealth:
                        detailedDescription += ($"{GetPlusMinusDecimal(bonus)} {RoadGame.Resources.Buffs.MaximumHp}\n\n");
                        break;
                    case PassiveModifiers.Attack:
                        detailedDescription += ($"{GetPlusMinusDecimal(bonus)} {RoadGame.Resources.Buffs.OverallDamage}\n\n");
                        break;
                    case PassiveModifiers.AttackMin:
                        detailedDescription += ($"{GetPlusMinusDecimal(bonus)} {RoadGame.Resources.Buffs.MinimumDamage}\n\n");
                        break;
                    case PassiveModifiers.AttackMax:
                        detailedDescription += ($"{GetPlusMinusDecimal(bonus)} {RoadGame.Resources.Buffs.MaximumDamage}\n\n");
                        break;
                    case PassiveModifiers.StaminaRegen:
                        detailedDescription += ($"{GetPlusMinusDecimal(bonus)} {RoadGame.Resources.Buffs.StaminaSec}\n\n");
                        break;
                    case PassiveModifiers.StaminaRecover:
                        detailedDescription += ($"{GetPlusMinusDecimal(bonus)} {RoadGame.Resources.Buffs.BreathSec}\n\n");
                        break;
                    case PassiveModifiers.DrainStaminaPerMinute:
                        detailedDescription += ($"{GetPlusMinusDecimal(bonus)} {RoadGame.Resources.Buffs.StaminaMin}\n\n");
                        break;
                    case PassiveModifiers.HealthRegen:
                        detailedDescription += ($"{GetPlusMinusDecimal(bonus)} {RoadGame.Resources.Buffs.HealthSec}\n\n");
                        break;
                    case PassiveModifiers.XpMultiplier:
                        // Shown as a total multiplier rather than a delta: a bonus of 0.5 reads
                        // 1.5x and a bonus of zero reads 1x.
                        detailedDescription += ($"{1f + bonus:0.##}x {RoadGame.Resources.Buffs.XpMultiplier}\n\n");
                        break;
                    case PassiveModifiers.CriticalChance:
                        // Rounded to a whole percent, so 0.12 reads +12%.
                        detailedDescription += ($"+{Calculator.RoundToInt(bonus * 100f)}% {RoadGame.Resources.Buffs.CriticalChance}\n\n");
                        break;
                    case PassiveModifiers.MissChance:
                        detailedDescription += ($"+{Calculator.RoundToInt(bonus * 100f)}% {RoadGame.Resources.Buffs.MissChance}\n\n");
                        break;
                    case PassiveModifiers.RandomStatus:
                        // This line carries no number; the bonus computed above is not used here.
                        detailedDescription += ($"{RoadGame.Resources.Buffs.Random}\n\n");
                        break;
                    case PassiveModifiers.InventorySpace:
                        detailedDescription += ($"{GetPlusMinusDecimal(bonus)} {RoadGame.Resources.Buffs.InventorySpace}\n\n");
                        break;
                    case PassiveModifiers.DrainHealthPerSecond:
                        // The sign is flipped so a drain reads as a loss: a bonus of 0.5 shows
                        // -0.5 health per second.
                        detailedDescription += ($"{GetPlusMinusDecimal(-bonus)} {RoadGame.Resources.Buffs.HealthSec}\n\n");
                        break;
                    case PassiveModifiers.PoisonResistance:
                        // Unlike the other lines, this label is fixed English text rather than a
                        // localized resource.
                        detailedDescription += ($"+{Calculator.RoundToInt(bonus * 100f)}% poison resistance\n\n");
                        break;
                    default:
                        break;
                }
            }
        }

        return detailedDescription.TrimEnd('\n');
    }

    /// <summary>
    /// Up to two decimals with an explicit plus for zero and positive values: 2.5 gives +2.5, 0
    /// gives +0, -1.25 gives -1.25.
    /// </summary>
    private string GetPlusMinusDecimal(float value) => $"{(value < 0 ? "" : "+")}{value:0.##}";

    protected override void OnModified()
    {
        _cachedDescription = string.Empty;
    }
}
