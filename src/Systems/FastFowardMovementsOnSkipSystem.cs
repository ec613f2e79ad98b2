/*
 * Snaps scripted movement to its end state while the game skips delta time, but only while a
 * FreezeWorldComponent entity exists. MoveTo agents other than enemies are placed on their target
 * and lose MoveTo, velocity and impulse. MoveToPerfect entities jump to their target. MoveToTarget
 * entities jump next to the entity they follow.
 */
using Bang;
using Bang.Contexts;
using Bang.Components;
using Bang.Entities;
using Bang.Systems;
using System.Numerics;
using Murder;

using Murder.Components;
using Murder.Diagnostics;
using Murder.Services;
using Murder.Utilities;
using Murder.Core.Physics;
using Road.Services;

namespace Road.Systems
{
    [Filter(typeof(FreezeWorldComponent))]
    internal class FastFowardMovementsOnSkipSystem : IUpdateSystem
    {
        public void Update(Context context)
        {
            // No freeze entity means nothing is fast-forwarded.
            if (context.Entities.Length == 0)
            {
                return;
            }

            var entities = context.Entities;

            if (!Game.Instance.IsSkippingDeltaTimeOnUpdate)
            {
                return;
            }

            entities = context.World.GetEntitiesWith(typeof(Murder.Components.MoveToComponent));
            foreach (var entity in entities)
            {
                // Enemies keep their MoveTo and continue moving normally.
                if (entity.HasIsEnemy())
                {
                    continue;
                }
                var toPosition = entity.GetMoveTo().Target;
                entity.SetGlobalPosition(toPosition);
                entity.RemoveMoveTo();
                // Velocity and impulse are removed along with MoveTo so the entity does not drift
                // away from the target it was just placed on.
                entity.RemoveVelocity();
                entity.RemoveAgentImpulse();
            }


            entities = context.World.GetEntitiesWith(typeof(Murder.Components.MoveToPerfectComponent));
            foreach (var entity in entities)
            {
                var toPosition = entity.GetMoveToPerfect().Target;
                entity.SetGlobalPosition(toPosition);
                entity.RemoveMoveToPerfect();
            }

            entities = context.World.GetEntitiesWith(typeof(Murder.Components.MoveToTargetComponent));
            foreach (var entity in entities)
            {
                var moveTo = entity.GetMoveToTarget();

                Vector2 pos = entity.GetGlobalPosition();

                var target = context.World.TryGetEntity(moveTo.Target);
                if (target != null)
                {
                    Vector2 newPos = target.GetGlobalPosition() + moveTo.Offset;
                    Vector2 ahead = (newPos - pos);
                    // The follower stops MinDistance short of the goal, along the line from its
                    // current spot. For example, pos (0,0), goal (10,0), MinDistance 2 gives
                    // (8,0). MoveToTarget is kept so that following can continue.
                    newPos -= ahead.Normalized() * moveTo.MinDistance;

                    entity.SetGlobalPosition(newPos);
                }
                else
                {
                    // The followed entity no longer exists, so the follow request is dropped.
                    entity.RemoveMoveToTarget();
                }
            }
        }
    }

}
