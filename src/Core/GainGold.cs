/*
 * Adds a fixed amount of gold to the save data. It never looks up the player, so the gold is
 * granted even when no player entity exists.
 */
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Bang.Interactions;
using Murder;
using Murder.Attributes;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Sounds;
using Murder.Diagnostics;
using Murder.Save;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Messages;
using Road.Services;
using Road.Systems;
using System.Collections.Immutable;
using System.Text.Json.Serialization;

namespace Road.Core;

public readonly struct GainGold : InstantEffect
{
    public readonly int Amount;

    [JsonConstructor]
    public GainGold(int amount)
    {
        Amount = amount;
    }

    public void Apply(World world, Entity interacted, RoadSaveData save)
    {
        save.AcquireGold(Amount);
    }
}
