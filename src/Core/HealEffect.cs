/*
 * Heals the player either by Amount, scaled by any food recovery bonus, or by the full maximum
 * health. It does nothing when no unique player exists. The HealKind passed on is always None.
 */
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.Interactions;
using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Save;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Components;
using Road.Messages;
using Road.Services;
using Road.Systems;
using System.Collections.Immutable;
using System.Text.Json.Serialization;

namespace Road.Core;

/// <summary>
/// Recovers the entity's health.
/// </summary>
public readonly struct HealEffect : InstantEffect
{
    public readonly int Amount;

    public readonly bool MaximizeHealth;

    [JsonConstructor]
    public HealEffect(int amount, bool maximizeHealth)
    {
        Amount = amount;
        MaximizeHealth = maximizeHealth;
    }

    public void Apply(World world, Entity interacted, RoadSaveData save)
    {
        if (world.TryGetUniqueEntityPlayer() is not Entity player)
        {
            return;
        }
        int added = Amount;
        // A food bonus scales the amount and rounds it: Amount 10 with a bonus of 0.3 gives 10 ×
        // 1.3 = 13.
        if (save.IsRecoveringHealthAndStaminaFromFood)
        {
            added = Calculator.RoundToInt(added * (1.0f + save.ExtraRecoveryForHealthAndStaminaOnFood));
        }
        // This is checked after the food scaling, so it replaces that result. The heal then equals
        // the maximum health with modifiers, and any food bonus is discarded.
        if (MaximizeHealth)
        {
            added = save.MaxHealthWithModifier;
        }
        SaveServices.HealPlayer(world, save, player, added, HealKind.None);
    }
}
