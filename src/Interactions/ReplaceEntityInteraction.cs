/*
 * Replaces an entity with the configured prefab, chosen by Target: the interacted entity, the
 * entity named by the interactor's id target, or the interacted entity's parent. When the chosen
 * entity is not available, or Target has any other value, the prefab is created as a new entity
 * instead.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Murder.Assets;
using Murder.Attributes;
using Murder.Diagnostics;
using Murder.Utilities;
using Murder.Services;

namespace Road.Interactions;



public readonly struct ReplaceEntityInteraction : IInteraction
{
    [ShowInEditor]
    [GameAssetId<PrefabAsset>]
    public readonly Guid PrefabReplace = Guid.Empty;

    [Serialize]
    public readonly TargetEntity Target = TargetEntity.Interacted;

    public ReplaceEntityInteraction() { }

    public ReplaceEntityInteraction(Guid prefabReplace, TargetEntity target)
    {
        PrefabReplace = prefabReplace;
        Target = target;
    }

    public void Interact(World world, Entity interactor, Entity? interacted)
    {
        Entity entityToReplace;

        if (Target == TargetEntity.Interacted && interacted is not null)
        {
            entityToReplace = interacted;
        }
        else if (Target == TargetEntity.Target &&
            interactor.TryGetIdTarget()?.Target is int owningEntityId)
        {
            entityToReplace = world.GetEntity(owningEntityId);
        }
        else if (Target == TargetEntity.Parent &&
            interacted?.TryFetchParent() is Entity parent)
        {
            entityToReplace = parent;
        }
        else
        {
            // This fallback creates a fresh instance and returns, so it skips the asset lookup
            // below.
            AssetServices.Create(world, PrefabReplace);
            return;
        }

        // A missing or non-prefab asset logs an error and leaves the chosen entity as it was.
        if (AssetServices.TryGetAsset(PrefabReplace) is not PrefabAsset prefab)
        {
            GameLogger.Error("Unable to find asset for ReplaceEntityInteraction.");
            return;
        }

        prefab.Replace(world, entityToReplace);
    }
}
