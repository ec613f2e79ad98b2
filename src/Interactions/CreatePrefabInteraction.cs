using Bang.Entities;
using Bang.Interactions;
using Murder.Assets;
using Murder.Utilities;
using System.Collections.Immutable;

namespace Road.Interactions;

/// <summary>
/// Creates the prefab at the interacted entity, or replaces that entity with it.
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

    public void Interact(Bang.World world, Entity interactor, Entity? interacted)
    {
        if (Replace && interacted is not null)
        {
            Murder.Services.AssetServices.ReplaceEntity(world, interacted, Prefab.Guid);
            return;
        }

        if (Murder.Services.AssetServices.TryCreate(world, Prefab.Guid) is Entity created && interacted is not null)
        {
            created.SetGlobalPosition(interacted.GetGlobalPosition());
        }
    }
}
