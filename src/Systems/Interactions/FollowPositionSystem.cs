/*
 * Before each draw, shifts every FollowPosition entity by however far its target moved since the
 * last stored target position. It then stores the new target position and updates facing. If the
 * target entity is missing, it logs a warning and removes the component, so following stops for
 * good.
 */
using Murder.Diagnostics;
using Bang;
using Bang.Systems;
using Murder;
using Murder.Core.Graphics;
using Bang.Contexts;
using Bang.Entities;
using Murder.Components;
using Murder.Utilities;
using Murder.Helpers;
using Murder.Utilities.Attributes;
using System.Numerics;

namespace Road.Systems.Interactions
{
    [Filter(typeof(FollowPositionComponent))]
    public class FollowPositionSystem : IMonoPreRenderSystem
    {
        public void BeforeDraw(Context context)
        {
            foreach (var e in context.Entities)
            {
                var follow = e.GetFollowPosition();
                if (context.World.TryGetEntity(follow.EntityId) is not Entity target)
                {
                    GameLogger.Warning($"Entity {e.EntityId} lost track of followed entity {follow.EntityId}.");
                    e.RemoveFollowPosition();
                    continue;
                }

                Follow(e, target, follow);
            }
        }

        /// <summary>
        /// The target's position is rounded to a point and compared with the stored
        /// InitialPosition, and the difference is added to e's position. For example, stored
        /// (10,10) and target (13,9) give a diff of (3,-1), so e moves from (50,50) to (53,49) and
        /// (13,9) is stored. Follow facing copies the target's facing when it has one.
        /// InitialDifference faces along the diff.
        /// </summary>
        public static void Follow(Entity e, Entity target, FollowPositionComponent follow)
        {
            Vector2 shortTarget = target.GetGlobalPosition().ToPoint();
            var diff = shortTarget - follow.InitialPosition.Point();
            var shortPos = e.GetPosition().ToVector2();

            e.SetPosition(target.GetPosition().WithLocal(shortPos + diff.Point()));
            e.SetFollowPosition(follow.EntityId, shortTarget, follow.Facing);

            switch (follow.Facing)
            {
                case FollowPositionFacingProperties.Follow when target.TryGetFacing() is FacingComponent targetFacing:
                    e.SetFacing(targetFacing);
                    break;

                case FollowPositionFacingProperties.InitialDifference:
                    e.SetFacing(DirectionHelper.FromVector(diff));
                    break;
            }
        }
    }
}
