/*
 * Interaction that resolves a target entity, checks it for every listed component type, and then
 * runs one of two interaction collections depending on the result. Both collections receive the
 * original interactor and interacted entities, not the resolved target.
 */
using System.Collections.Immutable;
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.Interactions;
using Murder.Attributes;
using Murder.Interactions;
using Murder.Utilities;

namespace Road.Conditions;

/// <summary>
/// The component types are checked on Target, and the result runs OnSuccess or OnFail.
/// </summary>
public readonly struct InteractOnComponentPresent : IInteraction
{
    [TypeOf(typeof(IComponent))]
    public readonly ImmutableArray<Type> ComponentTypes = ImmutableArray<Type>.Empty;

    /// <summary>
    /// Entity to find the components on.
    /// </summary>
    public readonly TargetEntity Target = TargetEntity.Self;

    public readonly InteractionCollection OnSuccess = new();
    public readonly InteractionCollection OnFail = new();

    public InteractOnComponentPresent() { }

    public void Interact(World world, Entity interactor, Entity? interacted)
    {
        // Self and any unlisted value resolve to the interacted entity; Parent and Player can come
        // back null when no parent or player entity is found.
        Entity? target = Target switch
        {
            TargetEntity.Self => interacted,
            TargetEntity.Parent => interacted?.TryFetchParent(),
            TargetEntity.Interactor => interactor,
            TargetEntity.Player => world.TryGetUniqueEntityPlayer(),
            _ => interacted
        };

        // A null target runs OnFail. An empty ComponentTypes list makes All true, so then any
        // resolved target runs OnSuccess.
        bool present = target is not null && ComponentTypes.All(target.HasComponent);
        (present ? OnSuccess : OnFail).Interact(world, interactor, interacted);
    }
}
