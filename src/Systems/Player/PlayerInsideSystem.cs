/*
 * Marks whatever the player starts colliding with as having that player inside, and clears the
 * mark when that collision exits. It runs while paused and ignores collisions with entities that
 * no longer exist. NpcMoverSystem reads this mark through HasPlayerInside.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder.Messages.Physics;
using Road.Components;

namespace Road.Systems.Player;

[DoNotPause]
[Messager(typeof(OnCollisionMessage))]
[Filter(typeof(PlayerComponent))]
public class PlayerInsideSystem : IMessagerSystem
{
    public void OnMessage(World world, Entity entity, IMessage message)
    {
        var collision = (OnCollisionMessage)message;
        var collidedTo = world.TryGetEntity(collision.EntityId);
        if (collidedTo is null)
        {
            return;
        }
        if (collision.Movement == Murder.Utilities.CollisionDirection.Enter)
        {
            collidedTo.SetPlayerInside(entity.EntityId);
            return;
        }
        if (collision.Movement == Murder.Utilities.CollisionDirection.Exit)
        {
            collidedTo.RemovePlayerInside();
        }
    }
}
