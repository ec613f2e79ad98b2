/*
 * Restores the player's stamina by a fixed amount, raised by any food recovery bonus, with an
 * alert when stamina is low. It does nothing when no unique player exists.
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
using Road.Core.Ui;
using Road.Messages;
using Road.Services;
using Road.Systems;
using System;
using System.Collections.Immutable;
using System.Text.Json.Serialization;
using static Road.Core.RoadLanguages;

namespace Road.Core;

public readonly struct RecoverStamina : InstantEffect
{
    public readonly int Amount;

    /// <summary>
    /// The constructor never sets this, so it keeps its None initializer unless it is assigned in
    /// some other way.
    /// </summary>
    public readonly RecoverEffectFlags Flags = RecoverEffectFlags.None;

    /// <summary>
    /// Recovers the entity's stamina.
    /// </summary>
    [JsonConstructor]
    public RecoverStamina(int amount)
    {
        Amount = amount;
    }

    public void Apply(World world, Entity interacted, RoadSaveData save)
    {
        if (world.TryGetUniqueEntityPlayer() is not Entity player)
        {
            return;
        }

        float added = Amount;
        if (save.IsRecoveringHealthAndStaminaFromFood)
        {
            // Adding the amount times the bonus matches scaling by 1 plus the bonus: Amount 20
            // with a bonus of 0.25 gives 20 + 5 = 25. The rounded value is still passed on as a
            // float.
            added = Calculator.RoundToInt(added + added * save.ExtraRecoveryForHealthAndStaminaOnFood);
        }
        SaveServices.RecoverStamina(world, save, player, added, Road.Core.Ui.StaminaAlertStyle.AlertIfLow, Flags);
    }
}
