/*
 * Grants experience in a trace asset to the player. Apply looks up the unique player and does
 * nothing if there is none. Otherwise it resolves Amount to an int at the moment of applying and
 * passes that value, with the trace guid, to the save services.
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
using Murder.Core.Smart;
using Murder.Diagnostics;
using Murder.Save;
using Murder.Services;
using Murder.Utilities;
using Road.Assets;
using Road.Messages;
using Road.Services;
using Road.Systems;
using System;
using System.Collections.Immutable;
using System.Text.Json.Serialization;

namespace Road.Core;

public readonly struct GainExperience : InstantEffect
{
    [GameAssetId<TraceAsset>]
    public readonly Guid Experience;

    public readonly SmartInt Amount = new();

    [JsonConstructor]
    public GainExperience(Guid experience, SmartInt amount)
    {
        Experience = experience;
        Amount = amount;
    }

    public void Apply(World world, Entity interacted, RoadSaveData save)
    {
        if (world.TryGetUniqueEntityPlayer() is not Entity player)
        {
            return;
        }

        Road.Services.SaveServices.GainExperience(world, player, Experience, Amount.Int);
    }
}
