/*
 * Bundles optional per-routine NPC settings: a situation, clothes, another speaker's asset id,
 * situation properties and a list of situation origins to skip. Every member is nullable, so null
 * can mean "not set", and all members are init-only on a readonly struct.
 */
using Bang.StateMachines;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Road.Core;
using Road.Services;
using Murder;
using Murder.Services;
using Murder.Diagnostics;
using Bang.Entities;
using Bang;
using System.Numerics;
using Road.Assets;
using System.Collections.Immutable;

namespace Road.StateMachines;

public readonly struct NpcRoutineProperties
{
    [DefaultAttribute("Set situation")]
    public readonly SituationComponent? Situation { get; init; }

    [DefaultAttribute("Set clothes")]
    public readonly ClothesKind? Clothes { get; init; }
    [GameAssetId<SpeakerAsset>]
    public readonly Guid? OtherSpeaker { get; init; }

    public readonly SituationProperties? Properties { get; init; }
    public readonly ImmutableArray<SituationOrigin>? Skip { get; init; }

    public NpcRoutineProperties() { }
}
