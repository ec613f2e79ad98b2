/*
 * Removes each configured component type from one entity chosen by the target setting. That entity
 * is the interacted entity, its parent, the interactor, a named target, the unique player, or a
 * named child of the interacted entity's root. Missing entities are skipped without error. An
 * unknown target logs a warning once for each component type in the list.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.Interactions;
using Murder;
using Murder.Attributes;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using System.Collections.Immutable;

namespace Road.Interactions;

public readonly struct RemoveComponentsInteraction : IInteraction
{
    [ShowInEditor]
    [TypeOf(typeof(IComponent))]
    private readonly ImmutableArray<Type> _components = ImmutableArray<Type>.Empty;

    [Serialize]
    private readonly TargetEntity _targetEntity = TargetEntity.Interacted;

    [Serialize]
    private readonly string? _target = null;

    public RemoveComponentsInteraction() { }

    public void Interact(World world, Entity interactor, Entity? interacted)
    {
        foreach (Type componentType in _components)
        {
            switch (_targetEntity)
            {
                case TargetEntity.Interacted:
                    interacted?.RemoveComponent(componentType);
                    break;
                case TargetEntity.Parent:
                    interacted?.TryFetchParent()?.RemoveComponent(componentType);
                    break;
                case TargetEntity.Interactor:
                    interactor?.RemoveComponent(componentType);
                    break;
                // Looks up the named target, defaulting to "Target", and falls back to the
                // parameterless target lookup when that name is not found.
                case TargetEntity.Target:
                    (interacted?.TryFindTarget(world, _target ?? "Target") ?? interacted?.TryFindTarget(world))?.
                        RemoveComponent(componentType);
                    break;                
                case TargetEntity.Player:
                    world.TryGetUniqueEntityPlayer()?.RemoveComponent(componentType);
                    break;
                case TargetEntity.Sibling:
                    {
                        // Without an interacted entity or a name, the whole method returns, so no
                        // later component type in the list is removed either.
                        if (interacted is null || _target is null)
                        {
                            return;
                        }

                        // The sibling is looked up by name among the children of the interacted
                        // entity's root, not its direct parent.
                        Entity? sibling = interacted.FindRootEntity().TryFetchChild(_target);
                        if (sibling is not null)
                        {
                            sibling.RemoveComponent(componentType);
                        }
                    }
                    break;

                default:
                    GameLogger.Warning($"Unknown interaction target of {_targetEntity}.");
                    break;
            }
        }
    }
}
