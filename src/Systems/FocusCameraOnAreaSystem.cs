/*
 * Points the camera at a fixed spot while the player is inside an entity that has
 * FocusCameraOnAreaComponent. On the player's enter collision, the unique camera-follow entity is
 * set to follow that point. On exit, SetCameraFollow(true) restores normal following. Collisions
 * from non-player entities are ignored.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Core.Graphics;
using Murder.Messages.Physics;
using Murder.Services;
using Murder.Utilities;
using Road.Components;
using Road.Services;
using System.Collections.Immutable;
using System.Numerics;

namespace Road.Systems;

[Filter(typeof(FocusCameraOnAreaComponent))]
[Messager(typeof(OnCollisionMessage))]
public class FocusCameraOnAreaSystem : IMessagerSystem
{
    public void OnMessage(World world, Entity entity, IMessage message)
    {
        var collisionMessage = (OnCollisionMessage)message;
        Entity collidedEntity = world.GetEntity(collisionMessage.EntityId);
        bool isPlayer = collidedEntity.HasPlayer();
        if (!isPlayer) return;

        Entity camera = world.GetUniqueEntityCameraFollow();
        // The focus point is chosen in this order: an anchor named "Camera", then the center of
        // the collider's bounding box, then the entity's global position. It is worked out before
        // the switch, even on exit, where it is not used.
        Murder.Core.Geometry.Point position = CinematicServices.TryGetAnchorPosition(entity, "Camera")?.ToPoint()
            ?? (entity.HasCollider() ?
            PhysicsServices.GetColliderBoundingBox(entity).CenterPoint :
            entity.GetGlobalPosition().ToPoint());

        switch (collisionMessage.Movement)
        {
            case CollisionDirection.Enter:
                camera.SetCameraFollow(position);
                break;
            case CollisionDirection.Exit:
                camera.SetCameraFollow(true);
                break;
        }
    }
}
