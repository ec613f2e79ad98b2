/*
 * Sets a ToggleDoor component with the configured Style on door entities found from the interacted
 * entity, in order of priority. A Target path that resolves wins outright. Otherwise, every entity
 * FindAllTargets returns for "door" is used. If there are none, the interacted entity's broadcast
 * settings choose its children or its parent, or the entity itself when it has no broadcast
 * component. ApplyToTarget handles resolved doors: it spreads the toggle by each door's own
 * broadcast settings, then toggles the door and sends it an interact message.
 */
using Bang.Entities;
using Bang.Interactions;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities.Attributes;
using Road.Components;
using Bang;
using System.Linq;

namespace Road.Interactions;

/// <summary>Toggles a door to open/close, by updating the selected target's <see cref="Components.ToggleDoorComponent"/> component.</summary>
/// <remarks>
/// This is an <em>interaction</em>, which means that it  will run in an entity interactions component. You can
/// attach it to an entity containing a <see cref="Bang.Interactions.InteractableComponent" />.
/// </remarks>
public readonly struct ToggleDoorInteraction : IInteraction
{
    /// <summary>
    /// The default is Toggle, and this value is written unchanged onto every affected entity.
    /// </summary>
    public readonly ToggleDoorStyle Style = ToggleDoorStyle.Toggle;

    /// <summary>A relative entity path with the name of another entity where the door entity will be fetched.</summary>
    [Target]
    public readonly string? Target = null;

    public ToggleDoorInteraction() { }

    public void Interact(Bang.World world, Entity interactor, Entity? interacted)
    {
        if (interacted is null)
        {
            GameLogger.Error("Toggled door without an interacted entity.");
            return;
        }

        Entity? target = null;

        if (Target is not null)
        {
            // Find the entity that has the path (childName)
            target = EntityServices.FetchTarget(interacted, world, Target);
            // A Target path that does not resolve falls through to the door search below instead
            // of ending the interaction.
            if (target is not null)
            {
                ApplyToTarget(world, target, interacted);
                return;
            }
        }

        var allDoorEntityIds = EntityServices.FindAllTargets(interacted, "door");
        if (!allDoorEntityIds.Any())
        {
            // Unlike ApplyToTarget, this path has no Target case, and with a broadcast component
            // it never toggles the interacted entity itself. Example: BroadcastTo.Children with
            // two children toggles both children only.
            if (interacted.TryGetBroadCastMessages() is BroadCastMessagesComponent cast)
            {
                switch (cast.BroadcastTo)
                {
                    case Components.BroadcastTo.None:
                        break;

                    case Components.BroadcastTo.Children:
                        foreach (var child in interacted.Children)
                        {
                            // Children whose ids no longer resolve in the world are skipped.
                            if (world.TryGetEntity(child) is Entity childEntity)
                            {
                                childEntity.SetToggleDoor(Style);
                            }
                        }
                        break;

                    case Components.BroadcastTo.Parent:
                        if (interacted.TryFetchParent() is Entity parent)
                        {
                            parent.SetToggleDoor(Style);
                        }
                        break;

                    default:
                        break;
                }
            }
            else
            {
                // Find specifically ourselves
                interacted.SetToggleDoor(Style);
            }

            return;
        }

        foreach (var id in allDoorEntityIds)
        {
            // Each door found gets the full ApplyToTarget handling, including its own broadcast.
            ApplyToTarget(world, world.GetEntity(id), interacted);
        }
    }

    private void ApplyToTarget(Bang.World world, Entity target, Entity interacted)
    {
        if (target.TryGetBroadCastMessages() is BroadCastMessagesComponent cast)
        {
            switch (cast.BroadcastTo)
            {
                case Components.BroadcastTo.None:
                    break;

                case Components.BroadcastTo.Children:
                    foreach (var child in target.Children)
                    {
                        if (world.TryGetEntity(child) is Entity childEntity)
                        {
                            childEntity.SetToggleDoor(Style);
                        }
                    }
                    break;

                case Components.BroadcastTo.Parent:
                    if (target.TryFetchParent() is Entity parent)
                    {
                        parent.SetToggleDoor(Style);
                    }
                    break;

                case Components.BroadcastTo.Target:
                    // A value of -1 is treated as no broadcast target, so only the door itself is
                    // toggled below.
                    if (cast.Target != -1)
                    {
                        if (world.TryGetEntity(cast.Target) is Entity targetEntity)
                        {
                            targetEntity.SetToggleDoor(Style);
                        }
                    }
                    break;

                default:
                    break;
            }
        }

        // This runs for every broadcast mode, so the door itself is always toggled and notified,
        // even after the toggle has spread to its parent or children.
        target.SetToggleDoor(Style);
        target.SendInteractMessage();
    }
}
