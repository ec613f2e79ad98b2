using Bang.Components;
using Murder.Assets;
using Murder.Attributes;
using Murder.Core;
using Murder.Serialization;
using Road.Core;
using System.Collections.Immutable;

namespace Road.Components;

/// <summary>
/// Represents a fish that may be found in this location.
/// </summary>
public readonly struct FishingCandidate
{
    /// <summary>
    /// Fish details; replace them with WithInfo so the other settings stay.
    /// </summary>
    public readonly FishInfo Fish;

    /// <summary>
    /// Whether this fish may only be caught once
    /// </summary>
    [Tooltip("Whether this fish may only be caught once")]
    public readonly bool Once = false;

    /// <summary>
    /// Null means the fish has no extra conditions.
    /// </summary>
    [Default("Only allow when...")]
    public readonly RequirementsCollection? Requirements = null;

    /// <summary>
    /// Whether acquiring this fish is blocked by the inventory size
    /// </summary>
    [Tooltip("Whether acquiring this fish is blocked by the inventory size")]
    public readonly bool ForceAcquired = false;

    public FishingCandidate()
    { }

    public FishingCandidate(FishInfo fish, bool once, RequirementsCollection? requirements)
    {
        Fish = fish;
        Once = once;
        Requirements = requirements;
    }

    private FishingCandidate(FishInfo fish, bool once, RequirementsCollection? requirements, bool forceAcquired)
        : this(fish, once, requirements)
    {
        ForceAcquired = forceAcquired;
    }

    /// <summary>
    /// Copies Once, Requirements and ForceAcquired.
    /// </summary>
    public FishingCandidate WithInfo(FishInfo info) => new FishingCandidate(info, Once, Requirements, ForceAcquired);
}

/// <summary>
/// The pool of fish that may be caught here.
/// </summary>
public readonly struct FishingPoolComponent : IComponent
{
    /// <summary>
    /// Starts empty so a pool without candidates has nothing to catch.
    /// </summary>
    public readonly ImmutableArray<FishingCandidate> Pool = ImmutableArray<FishingCandidate>.Empty;
    public FishingPoolComponent()
    { }
    public FishingPoolComponent(ImmutableArray<FishingCandidate> pool) => Pool = pool;

    /// <summary>
    /// Throws ArgumentOutOfRangeException outside 0 to Count - 1; the caller must check the index.
    /// </summary>
    public FishingPoolComponent RemoveAt(int index) => new(Pool.RemoveAt(index));
    /// <summary>
    /// Replaces a single candidate, for example a one-time fish after it is caught; same index
    /// rules as RemoveAt.
    /// </summary>
    public FishingPoolComponent Replace(int index, FishingCandidate candidate) => new(Pool.SetItem(index, candidate));
}
