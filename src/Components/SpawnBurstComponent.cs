/*
 * Settings for a burst of Count instances of a prefab asset, one by default, with two speed values
 * and optional values for spawn time, a destroy range, end scale, facing rotation and repeat
 * delay.
 */
using Bang.Components;
using Murder.Assets;
using Murder.Attributes;
using Murder.Core;

namespace Road.Components;

public readonly struct SpawnBurstComponent : IComponent
{
    public readonly int Count = 1;

    [GameAssetId(typeof(PrefabAsset), isGameAsset: false)]
    public readonly Guid Prefab = Guid.Empty;
    
    public readonly float MaxSpeed = 50;
    public readonly float MinSpeed = 100;

    [HideInEditor]
    public readonly float? SpawnAtTime { get; init; } = null;

    public readonly FloatRange? DestroyAfter = null;

    public readonly float? ScaleOnEnd = null;

    public readonly bool ApplyFacingRotation = false;

    public readonly FloatRange? RepeatDelay = null;

    public SpawnBurstComponent() { }
}
