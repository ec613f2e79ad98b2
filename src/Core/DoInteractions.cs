/*
 * Runs a list of interactive components against the interacted entity on behalf of the world's
 * unique player. Apply looks up the player first and returns without running anything when there
 * is none. Otherwise it calls each interaction in array order, passing the same world, player and
 * interacted entity.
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
using Road.Messages;
using Road.Services;
using Road.Systems;
using System.Collections.Immutable;
using System.Text.Json.Serialization;

namespace Road.Core;

public readonly struct DoInteractions : InstantEffect
{
    /// <summary>
    /// Defaults to an empty array rather than a default one, so Apply can enumerate it even when no
    /// list was given.
    /// </summary>
    public readonly ImmutableArray<IInteractiveComponent> Interactions = ImmutableArray<IInteractiveComponent>.Empty;

    public DoInteractions()
    {
    }

    public DoInteractions(ImmutableArray<IInteractiveComponent> interactions)
    {
        Interactions = interactions;
    }

    public void Apply(World world, Entity interacted, RoadSaveData save)
    {
        if (world.TryGetUniqueEntityPlayer() is not Entity player)
        {
            return;
        }

        foreach (var it in Interactions)
        {
            it.Interact(world, player, interacted);
        }
    }
}
