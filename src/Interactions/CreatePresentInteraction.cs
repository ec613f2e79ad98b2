/*
 * Spawns the library's generic present and gives it this interaction's situation. It is placed at
 * the interactor's spawn anchor if one exists, and otherwise at the interactor's global position.
 */
using Bang;
using Bang.Entities;
using Bang.Interactions;
using Murder.Attributes;
using Murder.Components;
using Murder.Utilities;
using Road.Services;
using Murder.Services;

namespace Road.Interactions;

public readonly struct CreatePresentInteraction : IInteraction
{
    public readonly SituationComponent Situation = new();

    public CreatePresentInteraction() { }

    public void Interact(World world, Entity interactor, Entity interacted)
    {
        var library = LibraryServices.GetRoadLibrary();
        // Returns silently when the present asset cannot be created in the world.
        if (AssetServices.TryCreate(world, library.Quests.GenericPresent) is not Entity entity)
        {
            return;
        }

        entity.SetSituation(Situation);
        if (CinematicServices.TryGetAnchorPosition(interactor, "spawn") is System.Numerics.Vector2 spawn)
        {
            entity.SetPosition(spawn);
        }
        else
        {
            entity.SetPosition(interactor.GetGlobalPosition());
        }
    }
}
