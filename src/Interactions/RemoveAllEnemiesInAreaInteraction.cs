/*
 * Destroys every enemy-tagged entity whose collision overlaps the interacted entity's collider,
 * using that entity's global position and scale.
 */
using Bang;
using Bang.Components;
using Bang.Entities;
using Bang.Interactions;

using Murder;
using Murder.Assets;
using Murder.Attributes;
using Murder.Components;
using Murder.Core.Geometry;
using Murder.Services;
using Murder.Utilities;

using System.Numerics;

namespace Road.Interactions;

public readonly struct RemoveAllEnemiesInAreaInteraction : IInteraction
{
    public void Interact(World world, Entity interactor, Entity? interacted)
    {
        if (interacted != null)
        {
            Point entityPosition = interacted.GetGlobalPosition().ToPoint();
            Vector2 entityScale = interacted.FetchScale();

            // Results are copied to an array before any entity is destroyed, so destroying does
            // not happen while the collision query is still being enumerated.
            Entity[] entities = PhysicsServices.GetAllCollisionsAt(world, entityPosition, entityScale, interacted.GetCollider(), interacted.EntityId).ToArray();

            foreach (Entity entity in entities)
            {
                if (entity.HasIsEnemy())
                {
                    // HasCorpse is removed before Destroy for each enemy.
                    entity.RemoveHasCorpse();
                    entity.Destroy();
                }
            }
        }
    }
}
