/*
 * Configures highway spawning with a list of obstacle entries and one separate prefab id. Each
 * entry names a prefab, a delay value added after it, and a position offset.
 */
using System.Collections.Immutable;
using Bang;
using Bang.Components;
using Bang.Systems;
using Bang.Entities;
using Bang.Contexts;
using Murder;
using Murder.Assets.Graphics;
using Murder.Components;
using Murder.Components.Graphics;
using Murder.Core.Geometry;
using Murder.Core.Graphics;
using Murder.Core.Particles;
using Murder.Diagnostics;
using Road.Components;
using Road.Components.Graphics;
using Road.Components.Interactions;
using Road.Services;
using Murder.Assets;
using System.Diagnostics.CodeAnalysis;
using Murder.Core;
using Murder.Helpers;
using Murder.Serialization;
using Murder.Utilities.Attributes;
using Murder.Utilities;
using Murder.Attributes;

namespace Road.Components.Highway;

public readonly struct HighwayManagerComponent : IComponent
{
    public readonly struct SpawnObject
    {
        /// <summary>
        /// Guid.Empty means no prefab is set.
        /// </summary>
        [GameAssetId<PrefabAsset>]
        public readonly Guid Prefab = Guid.Empty;
        
        /// <summary>
        /// Has no initializer, so it keeps the default ParticleValueProperty unless data sets it.
        /// </summary>
        public readonly ParticleValueProperty AddDelayAfter;
        /// <summary>
        /// Defaults to (-80, 0), which is 80 units along negative X.
        /// </summary>
        public readonly Point Offset = new Point(-80, 0);
        public SpawnObject()
        {
        }
    }

    public readonly ImmutableArray<SpawnObject> Obstacles = ImmutableArray<SpawnObject>.Empty;

    /// <summary>
    /// Guid.Empty by default, like each obstacle prefab.
    /// </summary>
    [GameAssetId<PrefabAsset>]
    public readonly Guid KepoKepo = Guid.Empty;

    public HighwayManagerComponent()
    {
    }
}
