/*
 * Fades rain out while the player is inside any rain-blocking collider and back in once the player
 * is outside all of them. Collision messages keep a count of the colliders the player overlaps.
 * Draw eases the rain alpha toward the current goal over one second.
 */
using Bang;
using Bang.Components;
using Bang.Contexts;
using Bang.Entities;
using Bang.Systems;
using Murder;
using Murder.Core.Graphics;
using Murder.Messages;
using Murder.Messages.Physics;
using Murder.Utilities;
using Road.Components;
using Road.Components.Effects;
using Road.Core;

namespace Road.Systems.Effects;

[Filter(typeof(BlockRainComponent))]
[Messager(typeof(OnCollisionMessage))]
public class RainAreasSystem : IStartupSystem, IMessagerSystem, IMurderRenderSystem<RoadRenderContext>
{
    int _colliderCount;
    float _transitionStart;

    float _start = 1;
    float _goal = 1;
    float _current = 1;

    public void Draw(RoadRenderContext render, Context context)
    {
        float t = Calculator.ClampTime(Game.Now - _transitionStart, 1);
        _current = Calculator.Lerp(_start, _goal, t);
        render.RainAlpha = _current;
    }

    public void OnMessage(World world, Entity entity, IMessage message)
    {
        var player = world.TryGetUniqueEntityPlayer();
        if (player is null)
        {
            return;
        }
        var collisionMessage = (OnCollisionMessage)message;
        if (collisionMessage.EntityId != player.EntityId)
        {
            return;
        }
        if (collisionMessage.Movement == CollisionDirection.Enter)
        {
            _colliderCount++;
        }
        else if (collisionMessage.Movement == CollisionDirection.Exit)
        {
            _colliderCount--;
        }
        // Only arriving at a count of zero or one changes the goal. Each fade starts from the
        // current alpha, so reversing mid-fade does not jump. Leaving one of two overlapping areas
        // also lands here and restarts a fade to 0.
        if (_colliderCount == 0)
        {
            _transitionStart = Game.Now;
            _goal = 1;
            _start = _current;
        }
        else if (_colliderCount == 1)
        {
            _transitionStart = Game.Now;
            _goal = 0;
            _start = _current;
        }
    }

    public void Start(Context context)
    {
        _colliderCount = 0;
    }
}
