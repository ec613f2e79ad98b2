/*
 * Moves each arched projectile every fixed tick by elapsed time since creation. Its ground
 * position is interpolated in a straight line from StartPosition to Target, and a separate
 * vertical position follows a downward parabola. The projectile is destroyed once the elapsed time
 * passes Duration.
 */
using Bang;
using Bang.Contexts;
using Bang.Entities;
using Murder;
using Murder.Utilities;
using System;
using System.Numerics;
using Bang.Systems;

namespace Road.Systems
{
    [Filter(typeof(Road.Components.Skills.ArchedProjectileComponent), typeof(Murder.Components.CreatedAtComponent))]
    public class ArchedProjectileSystem : IFixedUpdateSystem
    {
        public void FixedUpdate(Context context)
        {

            foreach (var e in context.Entities)
            {
                var archedProjectile = e.GetArchedProjectile();
                var deltaTime = Game.Now - e.GetCreatedAt().When;
                float currentVerticalPosition = GetVerticalPosition(deltaTime, archedProjectile.Duration, archedProjectile.MaxHeight);
                e.SetVerticalPosition(currentVerticalPosition);
                // The fraction deltaTime / Duration runs from 0 at creation to 1 at Duration, so
                // the ground position moves at constant speed.
                var newDirection = Vector2.Lerp(archedProjectile.StartPosition, archedProjectile.Target, deltaTime / archedProjectile.Duration);
                e.SetGlobalPosition(newDirection);

                if (deltaTime > archedProjectile.Duration)
                {
                    e.Destroy();
                }
            }
        }

        private float GetVerticalPosition(float deltaTime, float jumpDuration, float maxHeight)
        {
            // Clamping keeps the height at zero outside 0..duration, so it never goes negative.
            // With duration 2 and maxHeight 10, t=1 gives -4*10/4*(1-2) = 10, the peak, and t=0 or
            // t=2 gives 0.
            var deltaTimeClamped = Math.Clamp(deltaTime, 0, jumpDuration);

            // Face down parabola
            return -4 * maxHeight / (jumpDuration * jumpDuration) * ((deltaTimeClamped * deltaTimeClamped) - (jumpDuration * deltaTimeClamped));

        }
    }
}
