using Bang.Entities;
using Bang.Interactions;
using Murder.Assets;
using Murder.Utilities;
using System.Collections.Immutable;

namespace Road.Interactions;

/// <summary>
/// Holds only data, the prefab reference and a replace flag; this struct defines no Interact body
/// of its own.
/// </summary>
public readonly struct CreatePrefabInteraction : IInteraction
{
    /// <summary>
    /// Path to the prefab that should override the current one.
    /// </summary>
    public readonly AssetRef<PrefabAsset> Prefab = new();

    /// <summary>
    /// Whether we should replace the current prefab instance entities with this one.
    /// </summary>
    public readonly bool Replace = false;

    public CreatePrefabInteraction()
    {
    }
}
