/*
 * Describes how a buff changes stats: PassiveModifier maps each stat key to a StatModifier and
 * carries its duration, stacking and slot settings. StatModifier turns its base value into a
 * bonus, optionally adding a trace level read from the save. The max-stamina and max-health
 * helpers fetch the save themselves and return the bonus for one key, or 0 when that key is
 * absent.
 */
using Bang;
using Murder;
using Murder.Assets;
using Murder.Assets.Graphics;
using Murder.Attributes;
using Murder.Core;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Sounds;
using Murder.Services;
using Murder.Utilities;
using Road.Core;
using Road.Services;
using System.Collections.Immutable;
using System.Text.Json.Serialization;

namespace Road.Assets;

public readonly struct StatModifier
{
    /// <summary>
    /// Base modifier value.
    /// </summary>
    [Serialize, Tooltip(tooltip: "Modifier value")]
    private readonly float _value;

    /// <summary>
    /// Adds this trace level to the bonus
    /// </summary>
    [GameAssetId<TraceAsset>]
    [Tooltip("Adds this trace levle to the bonus")]
    public readonly Guid? UseTrace = null;

    /// <summary>
    /// Multiplier for the trace level
    /// </summary>
    [Tooltip("Multiplier for the trace level")]
    public readonly float? TraceMultiplier = null;

    public StatModifier()
    {
        TraceMultiplier = null;
        _value = 0;
        UseTrace = null;
    }

    /// <summary>
    /// Base value plus trace level times multiplier, the multiplier defaulting to 1: base 2, trace
    /// level 3, multiplier 0.5 gives 3.5. Without UseTrace the multiplier is ignored and the base
    /// value is returned as is.
    /// </summary>
    public float GetBonusAmount(RoadSaveData save)
    {
        var computedValue = _value;
        if (UseTrace != null)
        {
            var trace = save.GetLevelForTrace(UseTrace.Value);
            computedValue += trace * (TraceMultiplier ?? 1f);
        }

        return computedValue;
    }
}

public readonly struct PassiveModifier
{
    public enum StackStyle
    {
        DoNotStack = 0,
        Counter,
        StackAll
    }

    public readonly ImmutableDictionary<PassiveModifiers, StatModifier> Modifiers = ImmutableDictionary<PassiveModifiers, StatModifier>.Empty;
    [Tooltip("Currently displayed when there are no modifiers"), Default("Add custom description...")]
    public readonly LocalizedString? Description;
    [Tooltip("If zero, lasts forever, in seconds"), Default("Add a duration")]
    public readonly float Duration;
    [Tooltip("How many days it lasts when duration resets after days"), Default("Add a duration")]
    public readonly int? DurationInDays;
    [Tooltip("How many times it supports to be stacked"), Default("Allow stack")]
    public readonly int? MaximumStackAllowed;
    public readonly DurationStyle DurationStyle = DurationStyle.Simple;
    public readonly ModifierSlot Slot = ModifierSlot.None;
    public readonly StackStyle Stack = StackStyle.DoNotStack;

    public PassiveModifier()
    {
        Modifiers = ImmutableDictionary<PassiveModifiers, StatModifier>.Empty;
        Description = null;
        Duration = 0;
        DurationInDays = null;
        MaximumStackAllowed = null;
        DurationStyle = DurationStyle.Simple;
        Slot = ModifierSlot.None;
        Stack = StackStyle.DoNotStack;
    }

    /// <summary>
    /// Sets only the modifiers and duration style; the remaining fields take their declared
    /// defaults, so Duration is 0, the slot is None and stacking is DoNotStack.
    /// </summary>
    public PassiveModifier(ImmutableDictionary<PassiveModifiers, StatModifier> modifiers, DurationStyle duration)
    {
        Modifiers = modifiers;
        DurationStyle = duration;
    }

    /// <summary>
    /// Dictionary keys are unique, so returning on the first match yields the single Stamina bonus;
    /// the local only supplies the 0 result when no Stamina entry exists.
    /// </summary>
    internal float GetMaxStaminaModifier()
    {
        float modified = 0;
        var save = SaveServices.GetOrCreateSave();
        foreach (var effect in Modifiers)
        {
            if (effect.Key == PassiveModifiers.Stamina)
            {
                return (modified += effect.Value.GetBonusAmount(save));
            }
        }
        return (modified);
    }

    /// <summary>
    /// Same lookup as GetMaxStaminaModifier, for the MaxHealth key.
    /// </summary>
    internal float GetMaxHealthModifier()
    {
        float modified = 0;
        var save = SaveServices.GetOrCreateSave();
        foreach (var effect in Modifiers)
        {
            if (effect.Key == PassiveModifiers.MaxHealth)
            {
                return (modified += effect.Value.GetBonusAmount(save));
            }
        }
        return (modified);
    }
}
