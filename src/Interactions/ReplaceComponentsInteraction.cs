/*
 * Adds or replaces each configured component on the interactor, or on the entity named by the
 * interactor's id target when it has one.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.Interactions;
using Murder;
using Murder.Attributes;
using Murder.Serialization;
using Murder.Utilities;
using System.Collections.Immutable;

namespace Road.Interactions;


public readonly struct ReplaceComponentsInteraction : IInteraction
{
    [ShowInEditor]
    [GameAssetId(typeof(Murder.Assets.PrefabAsset), false)]
    private readonly ImmutableArray<IComponent> _components = ImmutableArray<IComponent>.Empty;

    public ReplaceComponentsInteraction() { }

    public void Interact(World world, Entity interactor, Entity? interacted)
    {
        Entity ownerEntity = interactor;
        if (interactor.TryGetIdTarget()?.Target is int replicatedOwnerId)
        {
            ownerEntity = world.GetEntity(replicatedOwnerId);
        }

        foreach (IComponent component in _components)
        {
            // Modifiable components are deep-copied, so each owner gets its own instance rather
            // than the one held by this interaction; other components are added as they are.
            IComponent componentCopy = component is IModifiableComponent ? component.DeepCopy() : component;
            ownerEntity.AddOrReplaceComponent(componentCopy, componentCopy.GetType());
        }
    }
}
